/*
 * Plays single levels through GameRun and checks how their pieces behave: bolts, keys and locks,
 * ice, arrow gates, two-ball targets, teleports, gems and the flash light. Each test builds a
 * fresh run, drives it with host commands (click, tilt, wait) and reads the outcome from the text
 * of the screen command, from scene objects found by name, or from a ball's Rigidbody. The tests
 * of levels 6 and 7 first seed saved stars through OpenGroupOne, which GameRun runs while the
 * run's PlayerPrefs file is loaded.
 */
using UnityEngine;
using Xunit;

// Level mechanics (job 12).
public class MechanicsTests
{
    /// <summary>
    /// Levels 0 to 4 get 3 stars, level 5 gets 0, and levels 6 to 29 stay at -1. SeedStars also
    /// writes ReleaseVersion 33 with them.
    /// </summary>
    private static void OpenGroupOne() { GameRun.SeedStars(3, 3, 3, 3, 3, 0); }

    private static Collider ColliderOf(string name) { return GameObject.Find(name).GetComponent<Collider>(); }

    /// <summary>
    /// Moves the ball at this index of LevelMain.kugelGOs onto the named object through the level's
    /// own Teleport. It then lets 0.1 s of game time pass before the caller reads the screen.
    /// </summary>
    private static void Teleport(GameRun run, string to, int ball = 0)
    {
        LevelMain.Instance.Teleport(run.Ball(ball).GetComponent<Collider>(), GameObject.Find(to).transform);
        run.Do("wait 0.1");
    }

    [Fact]
    public void BoltsBlinkAHitFailsTheLevelLaterAndARestartResetsThem()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(1);
            var bolt = GameObject.Find("Bolt").GetComponent<Bolt>();
            // The bolt starts live. The checks at 1.1 s and at 2.1 s expect its collider off and
            // then on again.
            Assert.True(bolt.collider.enabled);
            run.Do("wait 1.1");
            Assert.False(bolt.collider.enabled);
            run.Do("wait 1");
            Assert.True(bolt.collider.enabled);
            // Tilting toward the bolt must leave the ball with no velocity and the brizzle sound
            // playing. Level_Run is still shown 1 s later, and ingameFail only after 0.8 s more.
            run.Do("tilt 0.3 0", "wait 0.5");
            // Assert.Equal goes through Vector3.Equals, an exact component match, not the tolerant
            // ==, so the velocity must be exactly zero.
            Assert.Equal(Vector3.zero, run.Ball().velocity);
            Assert.Contains("sounds playing: boltBrizzle", run.Screen);
            run.Do("wait 1");
            Assert.Contains("gui Level_Run", run.Screen);
            run.Do("wait 0.8");
            Assert.Contains("gui ingameFail", run.Screen);
            Assert.False(bolt.active);
            // The tilt is set back to 0 before Btn_Play. After the restart, the bolt must be
            // active again with its collider on.
            run.Do("tilt 0 0", "click Btn_Play");
            Assert.True(bolt.active && bolt.collider.enabled);
        }
    }

    [Fact]
    public void BoltsAndLocksRemoveThemselvesOnLevelsWithoutThem()
    {
        using (var run = new GameRun())
        {
            run.OpenLevel(0);
            // A bolt root and a lock are added at run time under the root of level 0. After 0.1 s,
            // both must compare == null as destroyed engine objects.
            var boltRoot = new GameObject("BoltRoot");
            boltRoot.transform.parent = LevelMain.Instance.transform;
            boltRoot.AddComponent<BoltRoot>();
            var theLock = new GameObject("Lock");
            theLock.transform.parent = LevelMain.Instance.transform;
            theLock.AddComponent<Lock>();
            run.Do("wait 0.1");
            Assert.True(boltRoot == null);
            Assert.True(theLock == null);
        }
    }

    [Fact]
    public void KeysCountOnceOpenTheLockAndAFullRestartClosesIt()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(2);
            // Key1 plays keypick. Going to the checkpoint and back onto Key1 must not count it
            // again, so the lock stays closed until Key2 is taken.
            Teleport(run, "Key1");
            Assert.Contains("sounds playing: keypick", run.Screen);
            Teleport(run, "Checkpoint");
            Teleport(run, "Key1");
            Assert.Contains("level Lock Lock: closed", run.Screen);
            Teleport(run, "Key2");
            Assert.Contains("level Lock Lock: open", run.Screen);
            Assert.Contains("unlock", run.Screen);
            // Checks the stub's record of played clips as well as the screen line.
            Assert.Contains(AudioSource.Played, name => name == "unlock");
            // Tilting for 2 s ends the run before Btn_Play restarts it. Afterwards the lock is
            // closed again and Key1 is a trigger again. The trailing \n makes trigger the whole
            // state word.
            run.Do("tilt 0 -0.3", "wait 2", "tilt 0 0", "click Btn_Play");
            Assert.Contains("level Lock Lock: closed", run.Screen);
            Assert.Contains("level KeyCollision Key1: trigger\n", run.Screen);
        }
    }

    [Fact]
    public void IceKeepsTheBallsSpeedWhateverTheTilt()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(3);
            // The ball is tilted one way for 0.3 s and then the other. After 0.1 s of opposite
            // tilt, its z velocity must still be above 3.
            run.Do("tilt 0.3 0", "wait 0.3", "tilt -0.3 0", "wait 0.1");
            Assert.True(run.Ball().velocity.z > 3f);
            run.Do("wait 1");
            // Only after a further second must the z velocity have turned below zero.
            Assert.True(run.Ball().velocity.z < 0f);
        }
    }

    [Fact]
    public void AnArrowGateOpensFromItsInSideAndClosesBehindTheBall()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(4);
            // The gate's collider reads solid at the start and trigger 0.2 s into the tilt, as the
            // ball passes. It reads solid again 0.5 s later.
            Assert.Contains("level ArrowOut ArrowOut: solid", run.Screen);
            run.Do("tilt 0.3 0", "wait 0.2");
            Assert.Contains("level ArrowOut ArrowOut: trigger", run.Screen);
            run.Do("wait 0.5");
            Assert.Contains("level ArrowOut ArrowOut: solid", run.Screen);
        }
    }

    [Fact]
    public void BothBallsRestingInTheirHolesWin()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(5);
            // The level's flash light flag, which makes no glow with two balls, does not stop the win.
            LevelMain.Instance.flashLight = true;
            // The counter reads 0/2 before the tilt. After 1 s both balls rest in their holes, and
            // the game state is WaitToShowResult.
            Assert.Contains("TargetsToWin \"0/2\"", run.Screen);
            run.Do("tilt 0.3 0", "wait 1");
            Assert.Contains("game WaitToShowResult", run.Screen);
            Assert.Contains("TargetsToWin \"2/2\"", run.Screen);
            // Two seconds on, the count must not have dropped. Level_Win is expected 4 s after the
            // balls came to rest.
            run.Do("wait 2");
            Assert.Contains("TargetsToWin \"2/2\"", run.Screen);
            run.Do("wait 2");
            Assert.Contains("gui Level_Win", run.Screen);
        }
    }

    [Fact]
    public void TeleportMovesABallAndAnEarlyBallOnTheTargetPlaysWinTarget()
    {
        using (var run = new GameRun())
        {
            run.StartLevel(5);
            // Ball 1 is put onto WinHole by hand. The counter reads 1/2 at once, and winTarget
            // sounds within 0.6 s.
            Teleport(run, "WinHole", 1);
            Assert.Contains("TargetsToWin \"1/2\"", run.Screen);
            run.Do("wait 0.6");
            Assert.Contains("sounds playing: winTarget", run.Screen);
            // This is an exact Vector3.Equals match, and the game must still be in the Ingame
            // state.
            Assert.Equal(new Vector3(0, -10, 0), run.Ball(1).position);
            Assert.Contains("game Ingame", run.Screen);
        }
    }

    [Fact]
    public void GemsShowAgainOnAFullRestartNotOnACheckpointRun()
    {
        using (var run = new GameRun(seed: OpenGroupOne))
        {
            run.StartLevel(6);
            // Gem1 is hidden by hand as if taken. A left tilt of 1.5 s ends the run, and
            // Btn_Continue then Btn_From_CheckPoint restart from the checkpoint, where the gem
            // must stay taken.
            GameObject.Find("Gem1").SetActive(false);
            run.Do("tilt -0.3 0", "wait 1.5", "tilt 0 0", "click Btn_Continue", "click Btn_From_CheckPoint");
            Assert.Contains("level gem Gem1: taken", run.Screen);
            // A second ending, followed by Btn_Play, restarts the whole level, which must show the
            // gem again.
            run.Do("tilt -0.3 0", "wait 1", "tilt 0 0", "click Btn_Play");
            Assert.Contains("level gem Gem1: shown", run.Screen);
        }
    }

    [Fact]
    public void TheFlashLightFollowsTheBallAndGrowsOnAWin()
    {
        using (var run = new GameRun(seed: OpenGroupOne))
        {
            run.StartLevel(7);
            run.Do("tilt 0.3 0", "wait 0.3");
            // The glow is the spawned circle clone. It must sit exactly over the ball's x and z at
            // a height of 1.4. One second later, its x scale must be above 1.5.
            var glow = GameObject.Find("circle(Clone)").transform;
            var ball = run.Ball().position;
            Assert.Equal(new Vector3(ball.x, 1.4f, ball.z), glow.position);
            run.Do("wait 1");
            Assert.True(glow.localScale.x > 1.5f);
        }
    }
}
