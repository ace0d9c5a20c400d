/*
 * Runs the title screen against a local HTTP proxy that answers the game's web requests with
 * canned text, then checks the new-games button, the store badges and where their links lead.
 * Application.OpenedUrls and EvaluatedScripts record what the links would open, and the analytics
 * hit list records events. The last tests check the physics test board and which scenes a level
 * scene brings up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Web links, store badges and new games; developer aids (jobs 13 and 17).
public class WebTests
{
    /// <summary>A proxy on 127.0.0.1 that serves files by the end of the path, 404 else.</summary>
    private sealed class Proxy : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which the constructor reads back for the proxy
        /// variable.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public Proxy(Dictionary<string, string> files)
        {
            _listener.Start();
            // Setting http_proxy sends the game's HTTP requests to this listener.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port);
            // Connections are served one at a time on a background task, each closed after one
            // answer.
            Task.Run(() =>
            {
                while (true)
                {
                    using (var client = _listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream);
                        // A proxied request line carries the full address as its second token, and
                        // the files are matched against its end.
                        string path = reader.ReadLine().Split(' ')[1];
                        // Headers are skipped up to the blank line that ends them.
                        while (reader.ReadLine() != string.Empty) { }
                        string body = null;
                        // Every key is checked, so when several keys match, the last one wins; no
                        // match leaves body null and gives an empty 404.
                        foreach (var file in files) if (path.EndsWith(file.Key)) body = file.Value;
                        var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                        // Content-Length and Connection: close let the client read exactly one
                        // body per connection.
                        var head = Encoding.ASCII.GetBytes((body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            });
        }

        public void Dispose() { _listener.Stop(); }
    }

    [Fact]
    public void NewGamesButtonBadgesAndLinksOpenTheirAddresses()
    {
        using (var run = new GameRun(wait: 0))
        using (new Proxy(new Dictionary<string, string>
        {
            { "newgames_ltwo.txt", "http://games.example/new,http://img.example/new.png" },
            { "new.png", "PNG" },
            { "labyrinthtwo.txt", "apple|http://apple.example/app,google|http://play.example/it's,win|none,amazon|http://amazon.example/a\\b" },
        }))
        {
            // Four seconds cover the splash and the web requests before the title is read.
            run.Do("wait 4");
            string screen = run.Screen;
            // The win entry points to none and gets no badge, leaving three badges in order.
            Assert.EndsWith("Badges\n    Btn_Appstore\n    Btn_Playstore\n    Btn_Amazon", screen);
            Assert.DoesNotContain("Btn_Win", screen);
            run.Do("click Btn_Play", "click Btn_Back");
            // The new-games button is cloned from a template and shows the image fetched from the
            // listed address.
            Assert.Contains("Btn_NewGames(Clone)\n      Image texture http://img.example/new.png", run.Screen);
            run.Do("click Btn_NewGames(Clone)", "click Btn_Playstore", "click Btn_Amazon", "click Btn_MoreGames", "click Btn_MoreLevels");
            // Only the new-games link and Btn_MoreGames open a URL; Btn_Playstore, Btn_Amazon and
            // Btn_MoreLevels go through evaluated scripts.
            Assert.Equal(new[] { "http://games.example/new", "market://search?q=pub:Meltano" }, Application.OpenedUrls);
            Assert.Contains("Advertising/New Games/http://games.example/new", GoogleUniversalAnalytics.Instance.hits);
            // Inside the single-quoted script, the quote in it's and the backslash in a\b are each
            // escaped with a backslash.
            Assert.Equal("top.location.href='http://play.example/it\\'s'", Application.EvaluatedScripts[0]);
            Assert.Equal("top.location.href='http://amazon.example/a\\\\b'", Application.EvaluatedScripts[1]);
            // Btn_MoreLevels passes the saved stars string in its address.
            Assert.StartsWith("top.location.href='http://www.meltano.example/classic-labyrinth/?stars=0x0x0x0x0x0x-1x", Application.EvaluatedScripts[2]);
        }
    }

    [Fact]
    public void AllFourStoreLinksGiveFourBadgesInARow()
    {
        using (var run = new GameRun(wait: 0))
        using (new Proxy(new Dictionary<string, string> { { "labyrinthtwo.txt", "apple|a,google|g,win|w,amazon|z" } }))
        {
            run.Do("wait 4");
            Assert.EndsWith("Badges\n    Btn_Appstore\n    Btn_Playstore\n    Btn_Win\n    Btn_Amazon", run.Screen);
            // Btn_Amazon sits 1.8 units right of Btn_Appstore, checked to three decimals.
            Assert.Equal(1.8, GameObject.Find("Btn_Amazon").transform.position.x - GameObject.Find("Btn_Appstore").transform.position.x, 3);
        }
    }

    [Fact]
    public void FailedRequestsShowNothing()
    {
        // The listed image is missing, so its request gets a 404, and no store list is served at
        // all.
        using (var run = new GameRun(wait: 0))
        using (new Proxy(new Dictionary<string, string> { { "newgames_ltwo.txt", "http://games.example/new,http://img.example/missing.png" } }))
        {
            run.Do("wait 4", "click Btn_Play", "click Btn_Back");
            string screen = run.Screen;
            Assert.EndsWith("Badges", screen);
            Assert.DoesNotContain("Btn_NewGames", screen);
            Assert.DoesNotContain("Btn_Appstore", screen);
            // After the failed image load, NewGamesPath is set to none and no new-games button is
            // made.
            Assert.Equal("none", Main.Instance.NewGamesPath);
        }
    }

    [Fact]
    public void ThePhysicTestBoardTiltsWithTheMouseAndTheBallRollsDownhill()
    {
        using (var run = new GameRun(scene: "PhysicTest", wait: 1))
        {
            // The board starts from gravity (0, -19.62, 0).
            Assert.Equal(new Vector3(0, -19.62f, 0), Physics.gravity);
            Assert.Contains("ball Ball at (0.00, 0.25, 0.00) moving (0.00, 0.00, 0.00)", run.Screen);
            // Clicking and moving the mouse to (100, 100) tilts gravity toward positive x and
            // negative z, and within a second the ball's velocity follows.
            run.Do("gui Click", "mousepos 100 100", "wait 1");
            var gravity = Physics.gravity;
            var velocity = GameObject.Find("Ball").GetComponent<Rigidbody>().velocity;
            Assert.True(gravity.x > 1 && velocity.x > 1, gravity + " " + velocity);
            Assert.True(gravity.z < -1 && velocity.z < -1, gravity + " " + velocity);
            // A reloaded board starts again from the base gravity, not from the tilted one.
            Application.LoadLevel("PhysicTest");
            run.Do("wait 1");
            Assert.Equal(new Vector3(0, -19.62f, 0), Physics.gravity);
        }
    }

    [Theory]
    [InlineData("StartFullGame", "scene Main |")]
    [InlineData("FullGuiJumpToLevel", "scene Main |")]
    [InlineData("LevelTestNoGui", "scene Level0 + Main |")]
    public void ALevelSceneBringsUpMainAsItsTestModeSays(string mode, string scenes)
    {
        // Level0 is loaded alone, and its test mode then decides which scenes come up.
        using (var run = new GameRun(scene: "Level0", wait: 0.1))
        {
            run.Do("send SceneManager LoadFromLevel " + mode, "wait 0.1");
            // LevelTestNoGui keeps Level0 and adds Main, while the other two modes replace it with
            // Main.
            Assert.StartsWith(scenes, run.Screen);
            Assert.Contains("gui Title", run.Screen);
        }
    }

    [Fact]
    public void LoadFromGuiLoadsMainAndTheBackgroundSceneLoadsBesideALevel()
    {
        using (var run = new GameRun(scene: "Level0", wait: 0.1))
        {
            run.Do("send SceneManager LoadFromGui", "wait 0.1");
            Assert.StartsWith("scene Main |", run.Screen);
            run.OpenLevel(0);
            // LoadLevelBackground adds LevelEnvironment beside the loaded Level0.
            run.Do("send GameManager LoadLevelBackground", "wait 0.1");
            Assert.StartsWith("scene Level0 + LevelEnvironment |", run.Screen);
        }
    }
}
