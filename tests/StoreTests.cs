/*
 * Covers the consent window, the store, in-app purchases, ads and rewarded videos. The de-DE
 * culture makes the game ask for consent at start, while runs in the default culture go straight
 * on. Purchases are answered unpaid unless AndroidInAppPurchaseManager.AnswerNextPurchasePaid is
 * called just before the buy click, and the tests call it again before each paid buy.
 */
using UnityEngine;
using Xunit;

// Consent, store, purchases, ads and rewarded videos (jobs 2, 5 and 10).
public class StoreTests
{
    [Fact]
    public void EuConsentChoicesGoToTitleAndAreSaved()
    {
        // Ads stay uninitialized until a consent choice is made.
        using (var run = new GameRun("de-DE"))
        {
            Assert.Contains("gui Consent", run.Screen);
            Assert.False(Advertisements.Instance.initialized);
            run.Do("click Btn_Personalized");
            Assert.Contains("gui Title", run.Screen);
            Assert.True(Advertisements.Instance.initialized);
            Assert.Equal((int)GameData.Consent.personalized, PlayerPrefs.GetInt("Consent"));
            // Reopening consent marks the saved choice as Selected.
            run.Do("click Btn_Consent");
            Assert.Contains("Btn_Personalized\n      Selected\n", run.Screen);
            run.Do("click Btn_Unpersonalized");
            Assert.Contains("consent unpersonalized", run.Screen);
            // Choosing Btn_Unlimited from the consent window returns to the title with consent no.
            run.Do("click Btn_Consent", "click Btn_Unlimited");
            Assert.Contains("gui Title", run.Screen);
            Assert.Contains("consent no", run.Screen);
        }
    }

    [Fact]
    public void BuyFullIsAnsweredUnpaidAndTheNextStartAsksAgain()
    {
        string prefs;
        using (var run = new GameRun("de-DE"))
        {
            prefs = run.Prefs;
            // An unpaid full-game purchase leaves the consent window up, with the choice buyFull
            // and unlimited still 0.
            run.Do("click Btn_BuyFull");
            string screen = run.Screen;
            Assert.Contains("gui Consent | level -1 | locked no", screen);
            Assert.Contains("consent buyFull | unlimited 0", screen);
            Assert.Contains("purchases asked: coins_unlimited", screen);
        }
        // The next start from the same prefs asks for consent again.
        using (var run = new GameRun("de-DE", prefs))
            Assert.Contains("gui Consent", run.Screen);
    }

    [Fact]
    public void ExitInTheConsentWindowSendsItsHitAndQuits()
    {
        using (var run = new GameRun("de-DE"))
        {
            // Do returns the run's output, which here holds the quit notice.
            Assert.Contains("the game quit", run.Do("click Btn_Exit"));
            Assert.Contains("Behavior/ExitInConsentWindow", GoogleUniversalAnalytics.Instance.hits);
        }
    }

    [Fact]
    public void StoreOpensPausedDisablesPacksAboveTheCapAndClosesBack()
    {
        // 21 coins is above the cap of the two smaller packs, so both are disabled.
        using (var run = new GameRun(seed: () => PlayerPrefs.SetInt("Coins", 21)))
        {
            run.StartLevel(0);
            // The ball falls off first, so the store opens over the fail screen, and closing it
            // returns there with time running again.
            run.Do("tilt 0 0.3", "wait 3", "click Btn_Shop");
            string screen = run.Screen;
            Assert.Contains("gui OpenStore", screen);
            Assert.Contains("time paused", screen);
            Assert.Contains("Coins \"21\"", screen);
            Assert.Contains("Btn_Buy_Coins_1 (disabled)\n    Btn_Buy_Coins_2 (disabled)", screen);
            run.Do("click Btn_Close");
            Assert.Contains("gui ingameFail", run.Screen);
            Assert.Contains("time running", run.Screen);
        }
    }

    [Fact]
    public void PurchasesAreAnsweredUnpaid()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(0);
            // Both buys are asked for by product id, but the unpaid answers change neither coins,
            // unlimited nor ads.
            run.Do("click Btn_Pause", "click Btn_Shop", "click Btn_Buy_Coins_2", "click Btn_Buy_Unlimited");
            string screen = run.Screen;
            Assert.Contains("purchases asked: coins_pack02, coins_unlimited", screen);
            Assert.Contains("locked no", screen);
            Assert.Contains("coins 5 | consent no | unlimited 0 | difficulty 1 | ads on", screen);
        }
    }

    [Fact]
    public void APaidPackAddsCoinsAndTurnsAdsOff()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(0);
            run.Do("click Btn_Pause", "click Btn_Shop");
            AndroidInAppPurchaseManager.AnswerNextPurchasePaid();
            run.Do("click Btn_Buy_Coins_1");
            // Pack 1 adds 50 coins, 5 to 55, and switches ads off.
            Assert.Contains("coins 55 | consent no | unlimited 0 | difficulty 1 | ads off", run.Screen);
            AndroidInAppPurchaseManager.AnswerNextPurchasePaid();
            // Pack 2 adds 100, 55 to 155.
            run.Do("click Btn_Buy_Coins_2");
            Assert.Contains("Coins \"155\"", run.Screen);
        }
    }

    [Fact]
    public void PaidUnlimitedOpensEveryLevelAndShowsInfiniteCoins()
    {
        string prefs;
        using (var run = new GameRun())
        {
            prefs = run.Prefs;
            run.Do("click Btn_Play", "click Btn_Next", "click Btn_Shop");
            AndroidInAppPurchaseManager.AnswerNextPurchasePaid();
            // Unlimited sets coins to 999 and rate state 99, besides switching ads off.
            run.Do("click Btn_Buy_Unlimited");
            Assert.Contains("coins 999 | consent no | unlimited 1 | difficulty 1 | ads off | rate 99", run.Screen);
            // Level 7, locked in the other tests, now loads directly, and the coin label shows ∞.
            run.Do("click Btn_Close", "click Btn_GroupNext", "wait 0.1", "click Btn_Level7", "wait 1");
            Assert.Contains("gui ingame | level 7", run.Screen);
            Assert.Contains("Coins \"∞\"", run.Screen);
        }
        // A new start reads unlimited and the 999 coins back.
        using (var run = new GameRun(prefs: prefs))
        {
            Assert.Contains("gui Title", run.Screen);
            Assert.Contains("coins 999 ", run.Screen);
            Assert.Contains("unlimited 1", run.Screen);
        }
    }

    [Fact]
    public void RewardedVideoInTheStoreGivesOneCoinAndClosesIt()
    {
        using (var run = new GameRun())
        {
            // A store video pays one coin and closes the store back to the select screen.
            run.Do("click Btn_Play", "click Btn_Next", "click Btn_Shop", "click Btn_Rewarded_Video");
            string screen = run.Screen;
            Assert.Contains("coins 6", screen);
            Assert.Contains("gui Level_Select", screen);
            Assert.Contains("rewarded videos 1", screen);
        }
    }

    [Fact]
    public void RewardedVideoOnALockedLevelsPreviewOpensIt()
    {
        // Groups 0 to 3 are seeded with 15 stars each; the preview of level 25, in the locked last
        // group, then offers the rewarded video.
        using (var run = new GameRun(seed: () => GameRun.SeedStars(3, 3, 3, 3, 3, 0, 3, 3, 3, 3, 3, 0, 3, 3, 3, 3, 3, 0, 3, 3, 3, 3, 3, 0)))
        {
            // GroupPrev from group 0 wraps to the last group.
            run.Do("click Btn_Play", "click Btn_Next", "click Btn_GroupPrev", "wait 0.1", "click Btn_Level25");
            Assert.Contains("Btn_Rewarded_VideoPreview", run.Screen);
            run.Do("click Btn_Rewarded_VideoPreview", "wait 0.1");
            Assert.Contains("gui Level_Select", run.Screen);
            // The replace folds the seeded tail "3 0" and level 24's -1 into x, so the match needs
            // level 25 at 0 followed by four locked levels, while level 24 stays locked.
            Assert.Contains("0 -1 -1 -1 -1 | best", run.Screen.Replace("3 0 -1", "x"));
            run.Do("click Btn_Level25", "wait 1");
            Assert.Contains("gui ingame | level 25", run.Screen);
        }
    }

    [Fact]
    public void OutOfCoinsTheVideoContinuesFromTheCheckpoint()
    {
        // With no coins, the restart choice offers the video instead of the checkpoint button.
        using (var run = new GameRun(seed: () => PlayerPrefs.SetInt("Coins", 0)))
        {
            run.StartLevel(0);
            run.Do("tilt -0.3 0", "wait 1.5", "tilt 0 0", "click Btn_Continue");
            string screen = run.Screen;
            Assert.DoesNotContain("Btn_From_CheckPoint", screen);
            Assert.Contains("WatchMovie", screen);
            // The video restarts the ball at the checkpoint (0, 0.25, -1.5) and takes no coin.
            run.Do("click WatchMovie");
            Assert.Contains("gui Level_Run", run.Screen);
            Assert.Contains("coins 0", run.Screen);
            Assert.Equal(new Vector3(0, 0.25f, -1.5f), run.Ball().position);
        }
    }

    [Fact]
    public void AnInterstitialShowsOnEveryThirdResultCheck()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(0);
            // The first win shows no interstitial.
            run.Do("tilt 0.3 0", "wait 5");
            Assert.Contains("interstitials 0", run.Screen);
            // Four more restarts and wins, five results in all, give two interstitials.
            for (int win = 2; win <= 5; win++)
                run.Do("tilt 0 0", "click Btn_Restart", "wait 1", "click Btn_Start", "tilt 0.3 0", "wait 5");
            Assert.Contains("interstitials 2", run.Screen);
        }
    }
}
