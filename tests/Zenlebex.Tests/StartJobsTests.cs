using System.IO;
using System.Linq;
using Xunit;

namespace Zenlebex.Tests
{
    public class StartJobsTests
    {
        const string Website = "NGUIRoot/Camera1DesignerUIRootBottomRight/OfficialWebsite_Panel/OfficialWebsiteButton";
        const string Confirm = "NGUIRoot/Camera1DesignerUIRootCenter/ConfirmWindows_Panel/";

        static string Button(string screen, string name)
        {
            // Returns the path from the first button line that ends with the given name, dropping
            // the 7-character "button " prefix, so a test can click a button without spelling out
            // its full path; First throws if no such button is shown.
            return screen.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith("button ") && l.EndsWith(name)).Substring(7);
        }

        [Fact]
        public void J1_OlderVersionShowsTheUpdateWindowWhoseButtonOpensTheStore()
        {
            // The process-wide variable is in place while the run is built, and the hook clears it
            // before the first frame so later runs in the same process start without it.
            System.Environment.SetEnvironmentVariable("SERVER_VERSION", "2,0,0");
            using (var run = new GameRun(beforeFirstFrame: r => System.Environment.SetEnvironmentVariable("SERVER_VERSION", null)))
            {
                string screen = run.Screen();
                Assert.DoesNotContain("LoginCenter_Panel", screen);
                // The update window's confirm button must open the store address and also ask the
                // app to quit.
                run.Do("click " + Button(screen, "_confirmBtn"));
                Assert.Contains("https://play.google.com/store", (System.Collections.Generic.List<string>)run.Get("UnityEngine.EngineLoop", "OpenedUrls"));
                Assert.True((bool)run.Get("UnityEngine.EngineLoop", "IsQuitRequested"));
            }
        }

        [Fact]
        public void J2_J4_GuestSignInReachesTheLobbyWithNameAndPointsAndFollowsServerChanges()
        {
            using (var run = new GameRun())
            {
                string screen = run.GuestLogin("Alice");
                Assert.Contains(GameRun.Upper + "PlayerNameLabel: Alice", screen);
                Assert.Contains(GameRun.Upper + "GoldValueLabel: 5000", screen);
                Assert.Contains(GameRun.Upper + "GemValueLabel: 100", screen);
                Assert.Contains(GameRun.Upper + "ActionPointValueLabel: 20/20", screen);
                Assert.Contains(GameRun.Upper + "EngeryRecoverTime: MAX", screen);

                object game = run.Get("Zenlebex.GameServer.ServerStandIns", "Game");
                game.GetType().GetMethod("SetGamePoint").Invoke(game, new object[] { 4321UL });
                Assert.Contains(GameRun.Upper + "GoldValueLabel: 4321", run.Do("frames 30"));
            }
        }

        [Theory]
        [InlineData("FBBtn")]
        [InlineData("PlatformBtn")]
        public void J2_FacebookAndGooglePlaySignInTheirLocalUser(string button)
        {
            using (var run = new GameRun())
            {
                // Both buttons sign in the same local user, so they share one expected name.
                string screen = run.Do("tap NGUIRoot", "frames 40", "click " + GameRun.Login + button, "frames 300");
                Assert.Contains(GameRun.Upper + "PlayerNameLabel: Local Player", screen);
            }
        }

        [Fact]
        public void J2_AccountAndPasswordSignIn_AndTheNextStartSignsInAgainByTouch()
        {
            string prefs = Path.GetTempFileName();
            using (var run = new GameRun(prefs))
            {
                // The back door fields take an account and a password; this sign-in is what the
                // prefs file carries into the next start.
                string screen = run.Do("tap NGUIRoot", "frames 40", "click " + GameRun.Login + "BackDoorBtn", "frames 60",
                    "type " + GameRun.Login + "BDAccount tester", "type " + GameRun.Login + "BDPassword test1234",
                    "click " + GameRun.Login + "BackDoorSingInBtn", "frames 300");
                Assert.Contains(GameRun.Upper + "PlayerNameLabel: Tester", screen);
            }
            // The second run with the same prefs reaches the lobby by a tap alone.
            using (var again = new GameRun(prefs))
            {
                Assert.Contains(GameRun.Upper + "PlayerNameLabel: Tester", again.Do("tap NGUIRoot", "frames 300"));
            }
            File.Delete(prefs);
        }

        [Fact]
        public void J2_WrongPasswordShowsTheLoginFailedMessage_ThenTheRightOneSignsInOnce()
        {
            using (var run = new GameRun())
            {
                string screen = run.Do("tap NGUIRoot", "frames 40", "click " + GameRun.Login + "BackDoorBtn", "frames 60",
                    "type " + GameRun.Login + "BDAccount tester", "type " + GameRun.Login + "BDPassword wrong",
                    "click " + GameRun.Login + "BackDoorSingInBtn", "frames 200");
                Assert.Contains(Confirm + "ContentLabel: Login failed.", screen);
                Assert.DoesNotContain("LobbyUpperFunctionList_Panel", screen);

                // Only the password is retyped after dismissing the confirm window, so the account
                // field keeps its earlier text; no exception may be recorded across the failed
                // attempt and the successful one.
                screen = run.Do("click " + Confirm + "ConfirmButton", "type " + GameRun.Login + "BDPassword test1234",
                    "click " + GameRun.Login + "BackDoorSingInBtn", "frames 300");
                Assert.Contains(GameRun.Upper + "PlayerNameLabel: Tester", screen);
                Assert.Empty((System.Collections.IList)run.Get("UnityEngine.EngineLoop", "Exceptions"));
            }
        }

        [Fact]
        public void J3_WebsiteButtonOpensTheOfficialSite()
        {
            using (var run = new GameRun())
            {
                run.Do("click " + Website);
                // Assert.Single also proves that the button opens exactly one address.
                Assert.Equal("http://www.gamestudio.example/app/understory/", Assert.Single((System.Collections.Generic.List<string>)run.Get("UnityEngine.EngineLoop", "OpenedUrls")));
            }
        }

        [Fact]
        public void NoLoginServerListeningShowsTheConnectFailure()
        {
            using (var run = new GameRun(beforeFirstFrame: r => r.Call("Zenlebex.GameServer.ServerStandIns", "Stop")))
            {
                string screen = run.Screen();
                Assert.DoesNotContain("LoginCenter_Panel", screen);
                Assert.Contains("_description: ", screen);
            }
        }
    }
}
