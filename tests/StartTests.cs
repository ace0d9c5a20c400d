using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashWaitsThenTitleOutsideTheEuRecordsNoConsent()
    {
        using (var run = new GameRun(wait: 2.9))
        {
            Assert.StartsWith("scene Splash", run.Screen);
            run.Do("wait 0.2");
            Assert.Contains("game Title | gui Title", run.Screen);
            Assert.Contains("consent no", run.Screen);
            run.Host.End();
            Assert.Contains("Consent\ti1", File.ReadAllText(run.Prefs));
        }
    }
}
