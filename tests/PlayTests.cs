/*
 * Drives the game through GameRun: Do takes text commands such as clicks, waits, tilts, keys and
 * mouse buttons, and Screen returns one text of the scene, GUI hierarchy, saved progress and
 * counters that each test searches. Seed delegates write PlayerPrefs before the game starts, so a
 * test can begin from given star counts or rate state. StartLevel and OpenLevel reach a level
 * without clicking through the menus. Ball gives the ball transform for exact position checks.
 * Commands and Screen reads alternate, so each assertion sees the state after the batch just run.
 */
using UnityEngine;
using Xunit;

// Level select, play, win, fail, restart and pause (jobs 4 to 9).
public class PlayTests
{
    [Fact]
    public void LevelSelectShowsStarsLockedLevelsAndWrapsGroups()
    {
        // Seeding 3 and 2 stars for the first two levels gives 5 stars in all, and the select
        // screen then asks for 8 more to open the next stage.
        using (var run = new GameRun(seed: () => GameRun.SeedStars(3, 2, 0, 0, 0, 0)))
        {
            run.Do("click Btn_Play", "click Btn_Next", "wait 0.1");
            string screen = run.Screen;
            // The indented lines are the hierarchy as Screen prints it; a fully starred open level
            // keeps its locked label hidden.
            Assert.Contains("Btn_Level0\n        Stars\n          Star1\n          Star2\n          Star3\n        Info(Clone) \"locked\" (hidden)", screen);
            // Two stored stars hide only Star3.
            Assert.Contains("Btn_Level1\n        Stars\n          Star1\n          Star2\n          Star3 (hidden)", screen);
            Assert.Contains("Txt_Stars_Needed \"Collect 8 more stars to open the next stage\"", screen);
            // Group 1 starts at Btn_Level6, and its locked label is shown because that group is
            // not open yet.
            run.Do("click Btn_GroupNext", "wait 0.1");
            Assert.Contains("Btns1\n      Btn_Level6", run.Screen);
            Assert.Contains("Info(Clone) \"locked\"\n", run.Screen);
            Assert.Contains("Collect 13 more stars", run.Screen);
            // Stepping back from group 1 reaches group 0 and then wraps to the last group, Btns4
            // starting at Btn_Level24, where the stars-needed text is empty.
            run.Do("click Btn_GroupPrev", "click Btn_GroupPrev");
            Assert.Contains("Btns4\n      Btn_Level24", run.Screen);
            Assert.Contains("Txt_Stars_Needed \"\"", run.Screen);
        }
    }

    [Fact]
    public void LockedLevelOpensItsPreviewAndClosePreviewGoesBack()
    {
        using (var run = new GameRun())
        {
            // Level 7 lies in the still locked group 1, so clicking it opens the preview instead
            // of the level.
            run.Do("click Btn_Play", "click Btn_Next", "click Btn_GroupNext", "wait 0.1", "click Btn_Level7");
            string screen = run.Screen;
            Assert.Contains("gui Level_Preview", screen);
            Assert.Contains("Preview texture previews/Level7", screen);
            Assert.Contains("Txt_OpenOtherStages", screen);
            // This locked preview offers no rewarded video, unlike the level 25 preview in the
            // store tests.
            Assert.DoesNotContain("Btn_Rewarded_VideoPreview", screen);
            // Closing the preview returns to the select screen on the same group.
            run.Do("click Btn_Close");
            Assert.Contains("gui Level_Select", run.Screen);
            Assert.Contains("Btn_Level7", run.Screen);
        }
    }

    [Fact]
    public void WinningShowsStarsPaysACoinSavesAndContinues()
    {
        using (var run = new GameRun())
        {
            // OpenLevel stops at the level info, where the label counts from 1 while the level
            // index counts from 0.
            run.OpenLevel(0);
            Assert.Contains("LevelInfo \"Level 1\"\n    Preview texture previews/Level0", run.Screen);
            // Tilting for one second finishes level 0, and the result waits a few seconds before
            // the win screen appears.
            run.Do("click Btn_Start", "tilt 0.3 0", "wait 1");
            Assert.Contains("game WaitToShowResult", run.Screen);
            run.Do("wait 4");
            string screen = run.Screen;
            Assert.Contains("gui Level_Win", screen);
            // A one-second run earns all three stars and the Golds entry that goes with the coin
            // reward.
            Assert.Contains("Txt_Win \"You made it in 00:01\"\n    Starholder\n      Star1\n      Star2\n      Star3\n    Golds", screen);
            // Starting from 5 coins, the three-star finish adds one, giving 6.
            Assert.Contains("coins 6", screen);
            Assert.Contains("stars 3 0 0", screen);
            // The best time of level 0 is stored as 1 second.
            Assert.Contains("best times 1 0", screen);
            Assert.Contains("Txt_Preview \"Level ", screen);
            // Continue loads level index 1, labelled Level 2.
            run.Do("click Btn_Continue", "wait 1");
            Assert.Contains("gui ingame | level 1", run.Screen);
            Assert.Contains("LevelInfo \"Level 2\"", run.Screen);
        }
    }

    [Fact]
    public void StarsFollowTheBordersAndOnlyAFirstThreeStarFinishPaysACoin()
    {
        // Level 0 already holds 3 stars, so the later finishes test the star borders without a
        // first-time reward.
        using (var run = new GameRun(seed: () => GameRun.SeedStars(3, 0, 0, 0, 0, 0)))
        {
            run.StartLevel(0);
            // Waiting 6 seconds before tilting slows the finish enough to lose the third star and
            // the Golds entry.
            run.Do("wait 6", "tilt 0.3 0", "wait 5");
            string screen = run.Screen;
            Assert.Contains("Star2\n      Star3 (hidden)", screen);
            Assert.DoesNotContain("Golds", screen);
            // The trailing space keeps "coins 5" from matching a larger count such as 55.
            Assert.Contains("coins 5 ", screen);
            // The saved stars stay at 3, the better earlier result.
            Assert.Contains("stars 3 0 0", screen);
            // A fast replay shows three stars again, yet coins stay at 5 because level 0 already
            // had three stars.
            run.Do("tilt 0 0", "click Btn_Restart", "wait 1", "click Btn_Start", "tilt 0.3 0", "wait 5");
            Assert.Contains("Star3\n    Btn_Continue", run.Screen);
            Assert.Contains("coins 5 ", run.Screen);
            // Waiting 11 seconds before tilting drops the result to a single star.
            run.Do("tilt 0 0", "click Btn_Restart", "wait 1", "click Btn_Start", "wait 11", "tilt 0.3 0", "wait 5");
            Assert.Contains("Star1\n      Star2 (hidden)", run.Screen);
        }
    }

    [Fact]
    public void EnoughStarsOpenTheNextGroupAndContinueIntoAClosedGroupShowsIt()
    {
        // Levels 1 to 4 hold 3 stars each, so a three-star win on level 0 brings the total to 15.
        using (var run = new GameRun(seed: () => GameRun.SeedStars(0, 3, 3, 3, 3, 0)))
        {
            run.StartLevel(0);
            run.Do("tilt 0.3 0", "wait 5");
            // After that win levels 6 to 11 turn from -1 to 0, which opens group 1, while level 12
            // stays at -1, locked.
            Assert.Contains("stars 3 3 3 3 3 0 0 0 0 0 0 0 -1", run.Screen);
        }
        // With no stars, winning level 5, the last of group 0, and pressing Continue leads to the
        // select screen on the closed group 1 instead of loading level 6.
        using (var run = new GameRun(seed: () => GameRun.SeedStars(0, 0, 0, 0, 0, 0)))
        {
            run.StartLevel(5);
            run.Do("tilt 0.3 0", "wait 5", "click Btn_Continue");
            string screen = run.Screen;
            Assert.Contains("gui Level_Select", screen);
            Assert.Contains("Btns1\n      Btn_Level6", screen);
        }
    }

    [Fact]
    public void RatePopUpShowsAtRateStateOneAndRatingStopsIt()
    {
        // Rate state 1 is seeded so the rate pop-up appears after the first win.
        using (var run = new GameRun(seed: () => PlayerPrefs.SetInt("Rate", 1)))
        {
            run.StartLevel(0);
            run.Do("tilt 0.3 0", "wait 5");
            Assert.Contains("PopUp\n", run.Screen);
            // Rating closes the pop-up, stores rate state 99 and opens the store page.
            run.Do("click Btn_Rate");
            Assert.DoesNotContain("PopUp\n", run.Screen);
            Assert.Contains("rate 99", run.Screen);
            Assert.Contains("opened: market://details?id=de.raltenex.labyrinthtwo", run.Screen);
        }
        using (var run = new GameRun(seed: () => PlayerPrefs.SetInt("Rate", 1)))
        {
            run.StartLevel(0);
            // Declining instead stores rate state 2 and also closes the pop-up.
            run.Do("tilt 0.3 0", "wait 5", "click Btn_NoRate");
            Assert.DoesNotContain("PopUp\n", run.Screen);
            Assert.Contains("rate 2", run.Screen);
        }
    }

    [Fact]
    public void FailingRestartsFromTheStartOrFromTheCheckpointForACoin()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(0);
            // The first fall leads to the fail screen, and Continue restarts level 0 with the ball
            // back at its start (0, 0.25, 0).
            run.Do("tilt 0 -0.3", "wait 1.5");
            Assert.Contains("gui ingameFail", run.Screen);
            run.Do("tilt 0 0", "click Btn_Continue");
            Assert.Contains("gui Level_Run", run.Screen);
            Assert.Equal(new Vector3(0, 0.25f, 0), run.Ball().position);

            // A second fall brings up the restart choice; with coins in hand the checkpoint button
            // is offered and the video is not.
            run.Do("tilt -0.3 0", "wait 1.5", "tilt 0 0", "click Btn_Continue");
            string screen = run.Screen;
            Assert.Contains("RestartMethod\n    Btn_From_CheckPoint", screen);
            Assert.DoesNotContain("WatchMovie", screen);
            // Restarting from the checkpoint costs one coin, 5 to 4, and puts the ball at (0,
            // 0.25, -1.5).
            run.Do("click Btn_From_CheckPoint");
            Assert.Contains("coins 4", run.Screen);
            Assert.Equal(new Vector3(0, 0.25f, -1.5f), run.Ball().position);

            // Choosing Btn_Restart instead reloads level 0 from its start position.
            run.Do("tilt -0.3 0", "wait 1", "tilt 0 0", "click Btn_Continue", "click Btn_Restart", "wait 1");
            Assert.Contains("gui ingame | level 0", run.Screen);
            Assert.Equal(new Vector3(0, 0.25f, 0), run.Ball().position);
        }
    }

    [Fact]
    public void PauseStopsTheBallAndGoSelectUnloadsTheLevel()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(0);
            // The position is read right after pausing and must not change during the following
            // second.
            run.Do("tilt 0.1 0", "wait 0.2", "click Btn_Pause");
            var at = run.Ball().position;
            run.Do("wait 1");
            Assert.Contains("game Paused | gui ingamepause", run.Screen);
            Assert.Equal(at, run.Ball().position);
            // Opening and closing the store from the pause screen returns to it with time still
            // stopped.
            run.Do("click Btn_Shop", "click Btn_Close", "wait 1");
            Assert.Contains("time paused", run.Screen);
            Assert.Contains("game Paused | gui ingamepause", run.Screen);
            Assert.Equal(at, run.Ball().position);
            // Play resumes, and 0.1 seconds of motion is enough to move the ball away from the
            // paused position.
            run.Do("click Btn_Play", "wait 0.1");
            Assert.Contains("game Ingame | gui Level_Run", run.Screen);
            Assert.NotEqual(at, run.Ball().position);
            run.Do("key escape");
            Assert.Contains("gui ingamepause", run.Screen);
            // With the joystick off, a left mouse button press pauses again right after resuming.
            run.Do("click Btn_Play", "mouse 0");
            Assert.Contains("gui ingamepause", run.Screen);
            // ContinueLevel sent to GUIRoot resumes the same way the Play button does.
            run.Do("send GUIRoot ContinueLevel");
            Assert.Contains("game Ingame | gui Level_Run", run.Screen);
            Assert.Contains("Btn_Pause", run.Screen);
            // Going to level select unloads the level, so LevelMain.Instance is null.
            run.Do("key escape", "click Btn_Select");
            Assert.Contains("gui Level_Select", run.Screen);
            Assert.Null(LevelMain.Instance);
        }
    }

    [Fact]
    public void ALeftClickDoesNotPauseWhileTheJoystickIsOn()
    {
        using (var run = new GameRun())
        {
            run.OpenLevel(0);
            // With the joystick toggled on, the left button does not pause and only the right
            // button does.
            run.Do("click Toggle_Joystick", "click Btn_Start", "mouse 0");
            Assert.Contains("gui Level_Run", run.Screen);
            run.Do("mouse 1");
            Assert.Contains("gui ingamepause", run.Screen);
        }
    }

    [Fact]
    public void BackgroundKeepsAPausedGamePausedAndResumesARunningOne()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(0);
            // Sending a running game to the background stops time, and coming back starts it
            // again.
            run.Do("apppause");
            Assert.Contains("time paused", run.Screen);
            run.Do("appresume");
            Assert.Contains("time running", run.Screen);
            // A game paused by the player, or sitting in the store, stays paused after a
            // background round trip.
            run.Do("click Btn_Pause", "apppause", "appresume");
            Assert.Contains("time paused", run.Screen);
            run.Do("click Btn_Shop", "apppause", "appresume");
            Assert.Contains("gui OpenStore", run.Screen);
            Assert.Contains("time paused", run.Screen);
        }
    }
}
