/*
 * Checks mode select, in-level options, the privacy and legal windows, and sound through GameRun.
 * Toggles are clicked by name. Each test reads back either the saved PlayerPrefs value, the
 * toggle's effect on the ball or the joystick, or the screen text that lists window contents and
 * the sounds that are playing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Mode select and options, privacy and legal, sound (jobs 3, 11 and 16).
public class OptionsTests
{
    /// <summary>
    /// Difficulty shows up as the dynamic friction of the ball collider's physic material. These
    /// tests expect 0.5 for Easy and 0.1 for difficulty 2.
    /// </summary>
    private static float Friction(GameRun run) { return run.Ball().GetComponent<Collider>().material.dynamicFriction; }

    [Fact]
    public void DifficultyTogglesAreExclusiveSavedAndTakenByTheLevel()
    {
        using (var run = new GameRun())
        {
            run.Do("click Btn_Play");
            // Normal is on at first. Clicking Easy turns the other toggles of its group off
            // through UIToggle's group rule, and saves 0 as Difficulty.
            Assert.Contains("Level_ModeSelect\n    Checkboxes\n      Toggle_Easy [off]\n      Toggle_Normal [on]\n      Toggle_Hard [off]", run.Screen);
            run.Do("click Toggle_Easy");
            Assert.Contains("Toggle_Easy [on]\n      Toggle_Normal [off]\n      Toggle_Hard [off]", run.Screen);
            Assert.Equal(0, PlayerPrefs.GetInt("Difficulty"));
            run.Do("click Btn_Next");
            Assert.Contains("gui Level_Select", run.Screen);
            run.Do("click Btn_Level0", "wait 1");
            Assert.Equal(0.5f, Friction(run));
            // Changing the difficulty during the level must change the friction at once.
            GUIRoot.Instance.SetDifficulty(2);
            Assert.Equal(0.1f, Friction(run));
        }
    }

    [Fact]
    public void TheJoystickMovesTheBallAndItsAnchorSwitchesSides()
    {
        using (var run = new GameRun())
        {
            run.OpenLevel(0);
            run.Do("click Btn_Start");
            // Before the option is turned on, the joy command answers that the joystick is hidden.
            Assert.Contains("the joystick is hidden", run.Do("joy 0 0.5"));
            // From the pause menu the joystick is turned on and anchored lower left. Then joy 0
            // 0.5 must drive the ball in -x faster than 1, and 2 s after joyend it must have
            // slowed to above -0.5.
            run.Do("click Btn_Pause", "click Toggle_Joystick", "click Toggle_JoyLeft", "click Btn_Play");
            Assert.Contains("joystick shown LowerLeft", run.Screen);
            run.Do("joy 0 0.5", "wait 0.5");
            Assert.True(run.Ball().velocity.x < -1f);
            run.Do("joyend", "wait 2");
            Assert.True(run.Ball().velocity.x > -0.5f);
            // Clicking JoyLeft again turns it off, which moves the anchor to LowerRight.
            run.Do("click Btn_Pause", "click Toggle_JoyLeft", "click Btn_Play");
            Assert.Contains("joystick shown LowerRight", run.Screen);
        }
    }

    [Fact]
    public void PrivacyShowsThePolicyAndTheAnalyticsChoiceStopsHits()
    {
        // Starts in Main instead of Splash and waits 0.1 s instead of 4.
        using (var run = new GameRun(scene: "Main", wait: 0.1))
        {
            run.Do("click Btn_Privacy");
            Assert.Contains("PolicyText \"Privacy policy: this game stores", run.Screen);
            Assert.Contains("Toggle_Analytics [on]", run.Screen);
            // Analytics starts on. Turning it off saves 0, and after 5 s the analytics hit list
            // must be empty. Reopening privacy must show the toggle still off.
            run.Do("click Toggle_Analytics", "wait 5");
            Assert.Equal(0, PlayerPrefs.GetInt("Analytics"));
            Assert.Empty(GoogleUniversalAnalytics.Instance.hits);
            run.Do("click Btn_Back");
            Assert.Contains("gui Title", run.Screen);
            run.Do("click Btn_Privacy");
            Assert.Contains("Toggle_Analytics [off]", run.Screen);
        }
    }

    [Fact]
    public void LegalShowsTheLegalTextInTheMachinesLanguage()
    {
        // Under de-DE the legal window must open with the German text. GameRun sets both
        // CurrentCulture and CurrentUICulture, and the GeoCountry stub reads the culture too.
        using (var run = new GameRun("de-DE"))
        {
            run.Do("click Btn_Personalized", "click Btn_Legal");
            Assert.Contains("Legal_Window\n    LegalText \"Impressum: Das Spiel", run.Screen);
            run.Do("click Btn_Back");
            Assert.Contains("gui Title", run.Screen);
        }
    }

    [Fact]
    public void SoundsPlayAtTheirEventsTheRollFollowsTheBallAndMuteSilences()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(0);
            run.Do("tilt 0.1 0", "wait 0.3");
            // The roll source is found among SoundManager's children by its clip name. Its volume
            // must equal the ball's speed divided by 5, clamped to 0 to 1, to one decimal place.
            var roll = SoundManager.Instance.GetComponentsInChildren<AudioSource>().Single(s => s.clip.name == "roll");
            Assert.True(roll.isPlaying);
            Assert.Equal(Mathf.Clamp(run.Ball().velocity.magnitude / 5f, 0, 1), roll.volume, 1);
            run.Do("click Btn_Pause");
            // Pausing must stop the roll sound.
            Assert.False(roll.isPlaying);
            run.Do("click Btn_Play", "tilt 0.3 0", "wait 1");
            Assert.Contains("sounds playing: winResult", run.Screen);
            // After the win, Btn_Restart and a second of waiting, Toggle_Mute must mute every
            // source under SoundManager.
            run.Do("wait 4", "click Btn_Restart", "wait 1", "click Toggle_Mute");
            Assert.All(SoundManager.Instance.GetComponentsInChildren<AudioSource>(), s => Assert.True(s.mute));
        }
    }

    [Fact]
    public void UnloadingALevelStopsItsSoundsAndForgetsPausedOnes()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(1);
            // The bolt sound is playing here. Pausing, leaving for level select, and then starting
            // level 0 must each leave no sound playing, so the paused bolt sound is not resumed.
            run.Do("tilt 0.3 0", "wait 0.5");
            Assert.Contains("sounds playing: boltBrizzle", run.Screen);
            run.Do("click Btn_Pause", "wait 0.1");
            Assert.Contains("sounds playing: none", run.Screen);
            run.Do("click Btn_Select", "wait 0.1");
            Assert.Contains("sounds playing: none", run.Screen);
            run.Do("click Btn_Level0", "wait 1", "click Btn_Start");
            Assert.Contains("sounds playing: none", run.Screen);
        }
    }
}
