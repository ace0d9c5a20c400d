/*
 * Checks start-up timing, the default consent, saving and reloading progress, upgrading an old
 * star string, the reset and override commands, and the back key. Some tests run GameRun twice and
 * pass the first run's prefs file to the second, to check what a new start reads back.
 */
using System.Linq;
using System.IO;
using UnityEngine;
using Xunit;

// Start-up, progress and the Android back key (jobs 1, 14, 15).
public class StartTests
{
    [Fact]
    public void SplashWaitsThenTitleOutsideTheEuRecordsNoConsent()
    {
        // Starting 2.9 seconds in, the splash is still up; 0.2 seconds later the title shows, so
        // the splash lasts about 3 seconds.
        using (var run = new GameRun(wait: 2.9))
        {
            Assert.StartsWith("scene Splash", run.Screen);
            run.Do("wait 0.2");
            Assert.Contains("game Title | gui Title", run.Screen);
            Assert.Contains("consent no", run.Screen);
            // Ending the host writes the prefs file, which must hold the consent value set without
            // asking.
            run.Host.End();
            Assert.Contains("Consent\ti1", File.ReadAllText(run.Prefs));
        }
    }

    [Fact]
    public void AndroidSplashWaitsSevenSeconds()
    {
        // The Android splash lasts about 7 seconds: it is still up at 6.9 and the title shows at
        // 7.1.
        using (var run = new GameRun(scene: "SplashAndroid", wait: 6.9))
        {
            Assert.StartsWith("scene Splash", run.Screen);
            run.Do("wait 0.2");
            Assert.Contains("gui Title", run.Screen);
        }
    }

    [Fact]
    public void ProgressIsReadBackOnTheNextStart()
    {
        string prefs;
        using (var run = new GameRun())
        {
            prefs = run.Prefs;
            // Toggle_Easy sets difficulty 0 before level 0 is won.
            run.Do("click Btn_Play", "click Toggle_Easy", "click Btn_Next", "click Btn_Level0", "wait 1", "click Btn_Start", "tilt 0.3 0", "wait 5.5");
            Assert.Contains("gui Level_Win", run.Screen);
        }
        using (var run = new GameRun(prefs: prefs))
        {
            string screen = run.Screen;
            // The second start reads coins, consent, difficulty and ads back from the prefs file.
            Assert.Contains("coins 6 | consent no | unlimited 0 | difficulty 0 | ads on | rate -8", screen);
            Assert.Contains("stars 3 0 0 0 0 0 -1", screen);
            Assert.Contains("best times 1 0", screen);
            // PlayCounter counts both starts.
            Assert.Equal(2, PlayerPrefs.GetInt("PlayCounter"));
            Assert.StartsWith("1x0x", PlayerPrefs.GetString("AllPlayedLevel"));
        }
    }

    [Fact]
    public void AnOldVersionsStarsAreUpgraded()
    {
        // A six-entry star string with no stored release version is upgraded: the first 25 levels
        // get 2 stars, the last five stay at -1, and the version is stored as 33.
        using (var run = new GameRun(seed: () => PlayerPrefs.SetString("Stars", "3x3x3x-1x-1x-1")))
        {
            Assert.Contains("stars 2 2 2 2 2 2 2 2 2 2 2 2 2 2 2 2 2 2 2 2 2 2 2 2 2 -1 -1 -1 -1 -1 |", run.Screen);
            Assert.Equal(33, PlayerPrefs.GetInt("ReleaseVersion"));
        }
    }

    [Fact]
    public void ClearScoresStartsOver()
    {
        using (var run = new GameRun(seed: () => { GameRun.SeedStars(3, 3, 1); PlayerPrefs.SetInt("Coins", 9); }))
        {
            Assert.Contains("coins 9", run.Screen);
            // ClearScores returns coins to 5 and the first group to open levels with 0 stars.
            run.Do("send GameData ClearScores");
            Assert.Contains("coins 5", run.Screen);
            Assert.Contains("stars 0 0 0 0 0 0 -1", run.Screen);
        }
    }

    [Fact]
    public void OverrideStarsTakesAStarsStringWithItsEndingDelimiter()
    {
        using (var run = new GameRun())
        {
            // The override string ends with an x after its last value, and the stored Stars string
            // keeps that form.
            run.Do("send GameData OverrideStars 3x2x1x" + string.Concat(Enumerable.Repeat("0x", 30)));
            Assert.Contains("stars 3 2 1 0 0 0 0 0", run.Screen);
            Assert.StartsWith("3x2x1x0x0x0x0x", PlayerPrefs.GetString("Stars"));
        }
    }

    [Fact]
    public void AndroidBackKeyGoesUpAndQuitsFromTitle()
    {
        // On Android, escape steps back one screen at a time, from level info to select to title,
        // and on the title it quits and sends a quit hit.
        using (var run = new GameRun(android: true))
        {
            run.OpenLevel(0);
            run.Do("key escape");
            Assert.Contains("gui Level_Select", run.Screen);
            run.Do("key escape");
            Assert.Contains("gui Title", run.Screen);
            Assert.Contains("the game quit", run.Do("key escape"));
            Assert.Contains("Behavior/Quit/rewards/0", GoogleUniversalAnalytics.Instance.hits);
        }
    }

    [Fact]
    public void BackKeyDoesNothingOffAndroid()
    {
        using (var run = new GameRun())
        {
            // Off Android, escape on the title does nothing.
            run.Do("key escape");
            Assert.Contains("gui Title", run.Screen);
        }
    }
}
