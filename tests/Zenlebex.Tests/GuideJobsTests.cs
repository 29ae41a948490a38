/*
 * Two kinds of guide test. GuideJobsTests drive the whole program through GameRun: the first-login
 * lobby and stage guides, the debug menu and the IP setting. DebugRun turns debug on before the
 * first frame, and Record finds a server record either by account or for the signed-in player.
 * GuideEventRulesTests use EventSystem directly with an in-memory group G for player Owner. Their
 * Flags class reports each flag change to EventCenter so conditions that wait on flags are checked
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenlebex.Sqs.Common;

namespace Zenlebex.Tests
{
    public class GuideJobsTests
    {
        const string Conv = "NGUIRoot/Camera1FocusUIRootBottom/GuideConversation_Panel/";
        const string Adventure = "NGUIRoot/Camera1DesignerUIRootBottomRight/LobbyStageFunctionList_Panel/AdventureButtonGameObject";
        const string Center = "NGUIRoot/Camera1DesignerUIRootCenter/";
        const string Menu = "NGUIRoot/Camera1DesignerUIRootCenter/DebugMenu_Panel/";

        /// <summary>A run as `--debug` starts it (Debug.isDebugBuild, read by GameSystem.Awake).</summary>
        static GameRun DebugRun()
        {
            // beforeFirstFrame runs after the launcher has started but before EngineLoop runs the
            // first frames, so both debug settings are in place from the start.
            return new GameRun(beforeFirstFrame: r =>
            {
                r.Set("UnityEngine.EngineLoop", "DebugBuild", true);
                ((dynamic)r.Call("UnityEngine.GameObject", "Find", "GameSystem")).GetComponent("LMOGameSystem").IsDebug = true;
            });
        }

        /// <summary>The server's record of the account (null: the one signed in).</summary>
        static dynamic Record(GameRun run, string account = null)
        {
            foreach (dynamic p in ((dynamic)run.Get("Zenlebex.GameServer.ServerStandIns", "Game")).Players)
                if (account == null ? p.Agent != null : p.Account == account) return p.Record;
            return null;
        }

        [Fact]
        public void J40_FirstLoginRunsTheLobbyGuideThenTheStageGuide_AndTheNextLoginNot()
        {
            bool[] saved;
            using (var run = new GameRun())
            {
                // Right after a first guest login, the lobby guide shows its mask, the arrow, the
                // adventure button as the clickable one and its first conversation line.
                string s = run.GuestLogin("Alice");
                Assert.Contains("Mask_Panel/MaskSprite", s);
                Assert.Contains("GuideFocusHint_Panel/Arrow: Pic_Arrow_01", s);
                Assert.Contains("button " + Adventure, s);
                Assert.Contains(Conv + "ConversationLabel: Welcome, hero.", s);
                Assert.Contains(Conv + "ConversationLabel: Pick a stage to begin your adventure.", run.Do("click " + Conv + "NextStepButtonGameObject"));
                // The second Next ends the conversation, and clicking Adventure then clears every
                // guide element.
                s = run.Do("click " + Conv + "NextStepButtonGameObject", "click " + Adventure, "frames 30");
                Assert.Contains("StageSelect_Panel", s);
                Assert.DoesNotContain("Mask_Panel", s);
                Assert.DoesNotContain("Arrow:", s);
                Assert.DoesNotContain(Conv, s);
                // Stage 1-1's group (SceneData EVENT) runs its guide inside the stage.
                s = run.Do("click " + Center + "StageSelect_Panel/LoopSV/Grid/Stage/EnterButton", "frames 60",
                    "click " + Center + "StagePrepare_Panel/StartButton", "frames 60", "click " + Center + "PVEPartnerList_Panel/StartButton", "frames 150");
                Assert.Contains("SystemHint/InfoLabel: The boss waits at the end of this road.", s);
                // Both guides have run by now, so flags 1 and 2 are set in the saved record.
                saved = Record(run).EventFlags;
                Assert.True(saved[1] && saved[2]);
            }
            // The next login reads the saved flags back, and the finished guide does not run.
            using (var run = new GameRun(beforeFirstFrame: r => Record(r, "tester").EventFlags = saved))
            {
                // Signs in as tester through the back-door login fields.
                string s = run.Do("tap NGUIRoot", "frames 40", "click " + GameRun.Login + "BackDoorBtn", "frames 60",
                    "type " + GameRun.Login + "BDAccount tester", "type " + GameRun.Login + "BDPassword test1234",
                    "click " + GameRun.Login + "BackDoorSingInBtn", "frames 300");
                Assert.Contains(Adventure, s);
                Assert.DoesNotContain("Guide", s);
            }
        }

        [Fact]
        public void J41_DebugMenuButtonsDoWhatTheyAreNamedFor()
        {
            using (var run = DebugRun())
            {
                run.GuestLogin("Alice");
                // Flag 5 is typed in, the toggle is switched on and the flag is set, which reaches
                // the server record; Reset then clears every flag.
                run.Do("type " + Menu + "FlagIDInput 5", "click " + Menu + "FlagValueToggle", "click " + Menu + "SetFlagButtonGameObject");
                Assert.True(Record(run).EventFlags[5]);
                run.Do("click " + Menu + "ResetFlagButtonGameObject");
                Assert.DoesNotContain(true, (bool[])Record(run).EventFlags);
                // The speed typed in becomes Time.timeScale.
                run.Do("type " + Menu + "SpeedInput 2", "click " + Menu + "SetSpeedButtonGameObject");
                Assert.Equal(2f, run.Get("UnityEngine.Time", "timeScale"));

                // An unknown level ID, 999, is refused with a message, which must be confirmed
                // before level 1 is entered.
                string s = run.Do("type " + Menu + "LevelModeIDInput 999", "click " + Menu + "EnterGameButtonGameObject", "frames 30");
                Assert.Contains(Center + "ConfirmWindows_Panel/ContentLabel: cannot play the level = 999", s);
                run.Do("click " + Center + "ConfirmWindows_Panel/ConfirmButton");
                run.Do("type " + Menu + "LevelModeIDInput 1", "click " + Menu + "EnterGameButtonGameObject", "frames 300");
                Assert.Equal("Stage01", run.Get("UnityEngine.Application", "loadedLevelName"));
                dynamic player = run.Get("GameNetwork", "LocalPlayer");
                // Death drops HP to 0, and Revive restores it to MaxHP.
                run.Do("click " + Menu + "DeathButtonGameObject");
                Assert.Equal(0, (int)player.HP);
                run.Do("click " + Menu + "ReviveButtonGameObject");
                Assert.Equal((int)player.MaxHP, (int)player.HP);
                run.Do("type " + Menu + "CameraInput 1", "click " + Menu + "SetCameraButtonGameObject");
                Assert.Equal(1, (int)((dynamic)run.Get("GameNetwork", "LocalPlayerComponent")).GetComponent("CameraController").CameraSetNum);
                run.Do("click " + Menu + "NextGameButtonGameObject", "frames 60");
                Assert.Equal("Stage02", run.Get("UnityEngine.Application", "loadedLevelName"));
                // No exceptions were collected by the engine loop across the stage changes.
                Assert.Empty((System.Collections.IList)run.Get("UnityEngine.EngineLoop", "Exceptions"));
                Assert.Contains("PVEResult_Panel", run.Do("click " + Menu + "EndGameButtonGameObject", "frames 200"));
            }
        }

        [Fact]
        public void J41_IPSettingSendsTheLoginToTheServerTypedIn()
        {
            using (var run = DebugRun())
            {
                // Show is the inspector's tick; the mouse types the port and presses the button.
                ((dynamic)run.Call("UnityEngine.GameObject", "Find", "GameSystem")).GetComponent("IPSetting").Show = true;
                run.Call("UnityEngine.GUILayout", "Type", 1, "5061");
                run.Call("UnityEngine.GUILayout", "Press", "Set & Continue");
                string s = run.GuestLogin("Alice");
                // The login goes to the port typed in, and the screen reports a failed connection.
                Assert.Equal("127.0.0.1:5061", run.Get("Server", "LoginAddress"));
                Assert.Contains("ConfirmWindows_Panel/TitleLabel: Connection failed", s);
            }
        }
    }

    /// <summary>The event rules the guides rest on, on the shared library's EventSystem.</summary>
    [Collection("Tables")]
    public class GuideEventRulesTests
    {
        /// <summary>
        /// The player every group and flag change in these tests belongs to.
        /// </summary>
        const uint Owner = 40;

        /// <summary>One player's flags; a change is told to the conditions as ClientPlayer tells it.</summary>
        class Flags : EventSystemUtility
        {
            /// <summary>
            /// Sixteen flags; an index past 15 would throw.
            /// </summary>
            public readonly bool[] Set = new bool[16];

            public override bool[] GetPlayerEventFlag(uint id, int[] indexs) { return indexs.Select(i => Set[i]).ToArray(); }

            public override void SetPlayerEventFlag(int index, bool value)
            {
                Set[index] = value;
                // The whole array is passed, so the conditions see every flag's current value.
                EventCenter.InvokeEventFlagChangedEvent(Owner, Set);
            }
        }

        static Flags Load(string events, Dictionary<string, int> done)
        {
            var flags = new Flags();
            EventSystem.Init(new TestFileLoader().Add("T/Index", "<Events><Event File=\"T/G\" Type=\"Level\" Name=\"G\"/></Events>")
                .Add("T/G", "<Events>" + events + "</Events>"), "T/Index", flags);
            // Keys are copied first, and each callback increments the count for the name of the
            // event it reports.
            foreach (string name in done.Keys.ToArray())
                EventCenter.RegisterEventCompleteEvent(name, n => done[n]++);
            Assert.True(EventSystem.AddEventGroup(Owner, "G"));
            return flags;
        }

        static string Event(string name, int flag, string conditions, string actions, bool completeWhenSatisfied = false)
        {
            // The bool is concatenated as "True" or "False", and a flag of -1 is used for the
            // event that sets none.
            return "<LevelEvent Name=\"" + name + "\" FlagID=\"" + flag + "\" CompleteWhenSatisfied=\"" + completeWhenSatisfied
                + "\" EnableOnStart=\"true\"><Conditions>" + conditions + "</Conditions><Actions>" + actions + "</Actions></LevelEvent>";
        }

        /// <summary>The click, then frames enough for the executor to run three actions.</summary>
        static void Click(string button)
        {
            EventCenter.InvokeButtonClickEvent(button);
            // A single click may need several frames, so three updates run before the counts are
            // read.
            for (int i = 0; i < 3; i++) EventSystem.Update(0);
        }

        [Fact]
        public void AndOrNotPreConditionsGateTheEvent_AndAResetEventChecksThemAgain()
        {
            var done = new Dictionary<string, int> { { "Open", 0 }, { "Fresh", 0 } };
            // Open needs flag 3 and a click on A or B, and sets flag 5. Fresh needs flag 3 unset
            // and a click on C, and sets flag 6. Again, on R, resets Fresh and then itself.
            Flags flags = Load(Event("Open", 5, "<AndCondition><PreCondition FlagIDs=\"3\"/><OrCondition><ButtonClickCondition ButtonName=\"A\"/>"
                    + "<ButtonClickCondition ButtonName=\"B\"/></OrCondition></AndCondition>", "<LogAction Log=\"open\"/>")
                + Event("Fresh", 6, "<AndCondition><NotCondition><PreCondition FlagIDs=\"3\"/></NotCondition><ButtonClickCondition ButtonName=\"C\"/></AndCondition>",
                    "<LogAction Log=\"fresh\"/>")
                + Event("Again", -1, "<ButtonClickCondition ButtonName=\"R\"/>", "<ResetEventAction EventName=\"Fresh\"/><ResetEventAction EventName=\"Again\"/>"), done);

            // Flag 3 is unset, so C completes Fresh.
            Click("C");
            Assert.Equal(1, done["Fresh"]);
            // R runs ResetEventAction: Fresh checks its conditions again, and Not(flag 3) still holds.
            Click("R");
            Assert.Equal(2, done["Fresh"]);
            // Clicking A without flag 3 leaves Open waiting.
            Click("A");
            Assert.Equal(0, done["Open"]);
            // Setting flag 3 reports the change, and Open completes on this update without another
            // click, so the earlier A click was kept.
            flags.SetPlayerEventFlag(3, true);
            EventSystem.Update(0);
            Assert.Equal(1, done["Open"]);
            Assert.True(flags.Set[5] && flags.Set[6]);
            Click("R");
            // After the reset, C no longer completes Fresh, because flag 3 is now set and the Not
            // condition fails; the count stays at 2.
            Click("C");
            Assert.Equal(2, done["Fresh"]);
            EventSystem.RemoveEventGroup(Owner, "G");
        }

        [Fact]
        public void SkipEndsOnlySkippableActions_AndCompleteWhenSatisfiedSetsTheFlagFirst()
        {
            var done = new Dictionary<string, int> { { "Intro", 0 } };
            // Intro has no conditions and completes when satisfied, so its flag 7 is set as soon
            // as the group is added, before any action runs.
            Flags flags = Load(Event("Intro", 7, "", "<WaitAction Time=\"5\" CanSkip=\"true\"/><WaitButtonClickAction ButtonName=\"Go\" CanSkip=\"false\"/>", true), done);
            Assert.True(flags.Set[7]);

            EventSystem.Update(0);
            // Skip ends the skippable 5-second wait. The Go wait cannot be skipped, so Intro
            // completes only after Go is clicked.
            Assert.True(EventSystem.SkipActions(Owner));
            EventSystem.Update(0.1f);
            EventSystem.Update(0);
            Assert.Equal(0, done["Intro"]);
            Click("Go");
            Assert.Equal(1, done["Intro"]);
            EventSystem.RemoveEventGroup(Owner, "G");
        }
    }
}
