using System.Collections.Generic;
using System.Net.Http;
using System.IO;
using System.Linq;
using Xunit;
using Zenlebex.Sqs.Common.AttributeDatas;
using Rule = Zenlebex.Sqs.Common.AttributeDatas.MissionAttributeData.MissionConditionData.ConditionType;

namespace Zenlebex.Tests
{
    public class SocialJobsTests
    {
        /// <summary>
        /// Path prefixes of the NGUI objects named in the screen text; each panel constant adds one
        /// level so an assertion can append a child path.
        /// </summary>
        const string C = "NGUIRoot/Camera1DesignerUIRootCenter/";
        const string Left = "NGUIRoot/Camera1DesignerUIRootBottomLeft/LobbyButtonLeftFunctionList_Panel/";
        const string Mail = C + "MailBox_Panel/", Mission = C + "Mission_Panel/", Friend = C + "FriendSystem_Panel/";
        const string Chat = C + "Chat_Panel/", Setting = C + "SystemSetting_Panel/", Account = C + "Account_Panel/";
        /// <summary>
        /// Ends with the label part, so appending a message matches the confirm window's content
        /// line exactly as printed.
        /// </summary>
        const string Confirm = C + "ConfirmWindows_Panel/ContentLabel: ";

        /// <summary>
        /// Every social test starts from here: a fresh run, optionally backed by the given prefs
        /// file, signed in as guest Alice.
        /// </summary>
        static GameRun Lobby(string prefs = null)
        {
            var run = new GameRun(prefs);
            run.GuestLogin("Alice");
            return run;
        }

        /// <summary>The server's account record by order of making: 0 the tester's, 1 Alice's.</summary>
        static dynamic Record(GameRun run, int i = 1)
        {
            return List((object)((dynamic)run.Get("Zenlebex.GameServer.ServerStandIns", "Game")).Players).ElementAt(i).Record;
        }

        static IEnumerable<dynamic> List(object list)
        {
            return ((System.Collections.IEnumerable)list).Cast<dynamic>();
        }

        /// <summary>
        /// UTF-8 bytes, then Base64; the marquee and chat HTTP calls send their text this way, e.g.
        /// "hi" becomes "aGk=".
        /// </summary>
        static string B64(string s)
        {
            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
        }

        [Fact]
        public void J17_MailboxListsMails_ReceivingOneAddsItsItem_ReceiveAllShowsTheTipsAndClearsTheBadge()
        {
            using (var run = Lobby())
            {
                // The badge shows before the mailbox is opened, so its absence at the end proves
                // Receive All cleared it.
                Assert.Contains(GameRun.Upper + "NewRewardGameObject", run.Screen());
                string screen = run.Do("click " + GameRun.Upper + "RewardButtonGameObject", "frames 20");
                Assert.Contains(Mail + "LoopSV/Grid/MailItem/ItemTypeLabel: Diamond", screen);
                Assert.Contains(Mail + "LoopSV/Grid/MailItem001/DataInfoLabel: 1000", screen);
                Assert.Contains(Mail + "LoopSV/Grid/MailItem001/SenderLabel: GM", screen);
                // Receiving the first mail (diamonds) raises gems from the 100 shown at sign-in to
                // 150 and shifts the remaining gold mail up into the first slot, leaving no second
                // item.
                screen = run.Do("click " + Mail + "LoopSV/Grid/MailItem/ItemCardHandle/OnClickCollider", "frames 20");
                Assert.Contains(GameRun.Upper + "GemValueLabel: 150", screen);
                Assert.Contains(Mail + "LoopSV/Grid/MailItem/ItemTypeLabel: Gold", screen);
                Assert.DoesNotContain("MailItem001/ItemTypeLabel", screen);
                // Receive All takes the 1000 gold shown in the tips: 5000 + 1000 = 6000 on the
                // upper bar.
                screen = run.Do("click " + Mail + "GetAllButtonHandle", "frames 20");
                Assert.Contains(C + "MailTips_Panel/GoldValueLabel: 1000", screen);
                Assert.Contains(GameRun.Upper + "GoldValueLabel: 6000", screen);
                Assert.DoesNotContain("NewRewardGameObject", screen);
                // The tips go away by themselves; then Close closes the mailbox.
                Assert.DoesNotContain("MailTips_Panel", run.Do("frames 120"));
                Assert.DoesNotContain("MailBox_Panel", run.Do("click " + Mail + "CloseButtonHandle"));
            }
        }

        [Fact]
        public void J18_CalendarButtonOpensTheNoticesOfTheScheduleTable()
        {
            using (var run = Lobby())
            {
                // The notice comes back as one label, with title, period and body joined by
                // newlines.
                string screen = run.Do("click " + GameRun.Upper + "CalendarBtn");
                Assert.Contains(C + "Post_Panel/LoopSV/Grid/Post/Text: Daily Gift\nEvery day\nLog in every day for a gift.", screen);
            }
        }

        [Fact]
        public void J19_ACompletedMissionsRewardIsTakenOnce()
        {
            using (var run = Lobby())
            {
                string item = Mission + "LoopSV/Grid/Mission";
                string screen = run.Do("click " + Left + "MissionButtonGameObject", "frames 20", "click " + Mission + "AchievementTab");
                Assert.Contains(item + "/Comment: Log in once.", screen);
                Assert.Contains(item + "/MisssionStatus: Completed", screen);
                Assert.Contains(item + "001/MisssionStatus: Not completed", screen);
                // Claiming the first mission adds 50 gems (100 to 150); the second slot then shows
                // Reward taken, and the grey Receive All button shows nothing is left to claim.
                screen = run.Do("click " + item + "/GetReward", "frames 20");
                Assert.Contains(GameRun.Upper + "GemValueLabel: 150", screen);
                Assert.Contains(item + "001/MisssionStatus: Reward taken", screen);
                Assert.Contains(Mission + "RecieveAll: Btn_Grey", screen);
                // The server refuses the reward a second time as already taken.
                run.Call("MissionSystem", "GetReward", 100000001, null);
                Assert.Contains(GameRun.Upper + "GemValueLabel: 150", run.Do("frames 20"));
                // MallPoint on Alice's server record must match the gem label, so the refusal is
                // checked on both the client and the server.
                Assert.Equal(150UL, (ulong)Record(run).MallPoint);
            }
        }

        [Fact]
        public void J20_J19_J22_PresentingPointsGivesHearts_CompletesTheGiftMissionWhoseTipAndMarqueeShow()
        {
            using (var run = Lobby())
            {
                using (var http = new HttpClient())
                    foreach (string value in new[] { "Bob,Potion,3,", "Cleo,Sword,1," })
                        http.GetStringAsync("http://127.0.0.1:5080/main/?class=marquee&op=publish&type=2&value=" + B64(value)).Wait();
                string screen = run.Do("click " + Left + "FriendButton", "frames 20");
                Assert.Contains(Friend + "LoopSV/Grid/Friend/NameLabel: Aria", screen);
                // Presenting points to Aria gives 30 hearts and completes the Friendly Gift
                // achievement, whose tip appears within the same 30 frames.
                screen = run.Do("click " + Friend + "LoopSV/Grid/Friend/Function2Button", "frames 30");
                Assert.Contains(GameRun.Upper + "HeartValueLabel: 30", screen);
                Assert.Contains(C + "MissionTip_Panel/MisstionTilte: Achievement mission Completed!", screen);
                Assert.Contains(C + "MissionTip_Panel/MissionComment: Friendly Gift", screen);
                // The marquee shows the two published ones and the game's own, one after another; the tip
                // and then the marquee go away by themselves.
                var shown = new List<string>();
                // Samples the screen every 30 frames, 900 frames in all, keeping each distinct
                // marquee text in first-seen order so the assertion checks both which messages
                // showed and their sequence.
                for (int i = 0; i < 30; i++)
                {
                    // Takes the first marquee line of each sample and the text after its
                    // 7-character "Label: " marker; a sample with no marquee yields null.
                    string text = run.Do("frames 30").Split('\n').Where(l => l.Contains("Marquee_Panel/Label: ")).Select(l => l.Substring(l.IndexOf("Label: ") + 7)).FirstOrDefault();
                    if (!string.IsNullOrEmpty(text) && !shown.Contains(text)) shown.Add(text);
                }
                Assert.Equal(new[] { "Bob got Potion x3!", "Cleo got Sword x1!", "Alice completed the mission Friendly Gift!" }, shown);
                // By the end of the 900 frames both the tip and the marquee must have closed
                // without any input.
                Assert.DoesNotContain("MissionTip_Panel", run.Screen());
                Assert.DoesNotContain("Marquee_Panel", run.Screen());
                // Once a day per friend.
                Assert.Contains(GameRun.Upper + "HeartValueLabel: 30", run.Do("click " + Friend + "LoopSV/Grid/Friend/Function2Button", "frames 30"));
            }
        }

        [Fact]
        public void J20_AcceptingDeletingAndInvitingChangeTheLists()
        {
            using (var run = Lobby())
            {
                string item = Friend + "LoopSV/Grid/Friend";
                // The apply tab lists Bram's request; Function2Button accepts it.
                string screen = run.Do("click " + Left + "FriendButton", "frames 20", "click " + Friend + "ApplyTab");
                Assert.Contains(item + "/NameLabel: Bram", screen);
                // After accepting, the friend tab lists Bram first and Aria second, with the count
                // at 2 / 50.
                screen = run.Do("click " + item + "/Function2Button", "frames 20", "click " + Friend + "FriendTab");
                Assert.Contains(Friend + "FriendCount: 2 / 50", screen);
                Assert.Contains(item + "001/NameLabel: Aria", screen);
                // Function1Button on the first slot deletes Bram, dropping the count back to 1 /
                // 50.
                screen = run.Do("click " + item + "/Function1Button", "frames 20");
                Assert.Contains(Friend + "FriendCount: 1 / 50", screen);
                Assert.DoesNotContain("NameLabel: Bram", screen);
                screen = run.Do("click " + Friend + "RecommendTab");
                Assert.Contains(item + "/NameLabel: Tester", screen);
                // On the recommend tab, Function1Button sends an invitation, which removes Tester
                // from the list.
                screen = run.Do("click " + item + "/Function1Button", "frames 20");
                Assert.DoesNotContain("NameLabel: Tester", screen);
                // The invitation lands as the last entry of the tester's own server-side friend
                // list, marked as coming from a friend and carrying Alice's nickname.
                dynamic asked = List((object)Record(run, 0).Friends).Last();
                Assert.True((bool)asked.IsFromFriend);
                Assert.Equal("Alice", (string)asked.Nickname);
            }
        }

        [Fact]
        public void J20_AFullFriendListRefusesAccepting()
        {
            using (var run = Lobby())
            {
                // Padding Alice's server record with 49 copies of its first entry makes the screen
                // count 50 / 50 before the apply tab is opened.
                dynamic friends = Record(run).Friends;
                for (int i = 0; i < 49; i++) friends.Add(friends[0]);
                string screen = run.Do("click " + Left + "FriendButton", "frames 20");
                Assert.Contains(Friend + "FriendCount: 50 / 50", screen);
                screen = run.Do("click " + Friend + "ApplyTab", "click " + Friend + "LoopSV/Grid/Friend/Function2Button", "frames 20");
                Assert.Contains(Confirm + "Your friend list is full.", screen);
                // The record's size is checked after the click, not only the screen, so an entry
                // added on the server despite the refusal would fail the test.
                Assert.Equal(51, (int)friends.Count);
            }
        }

        [Fact]
        public void J21_ChatRoomShowsMessagesFiltersForbiddenWordsAndWhispersToAnotherPlayer()
        {
            using (var run = Lobby())
            {
                // 100 frames give the chat panel time to enter room 1 and show the join line.
                string screen = run.Do("click " + GameRun.Upper + "ChatButtonGameObject", "frames 100");
                Assert.Contains(Chat + "RoomNumLabel: 1", screen);
                Assert.Contains(Chat + "LoopSV/Grid/Line/Content: Alice joined room 1.", screen);
                // The typed BadWord comes back as four asterisks in Alice's own line.
                screen = run.Do("type " + Chat + "MessageInput hello BadWord there", "click " + Chat + "SendButton", "frames 100");
                Assert.Contains("/Content: Alice: hello **** there", screen);
                // Tester (member 10001) talks in the room from another client.
                using (var http = new HttpClient())
                {
                    // Logs member 10001 into chat and posts a type-0 message with a Base64
                    // nickname and text, as a second client would.
                    http.GetStringAsync("http://127.0.0.1:5080/main/?class=chat&op=login&memberID=10001").Wait();
                    http.PostAsync("http://127.0.0.1:5080/main/?class=chat&op=set_message", new FormUrlEncodedContent(new Dictionary<string, string>
                        { { "memberID", "10001" }, { "type", "0" }, { "nickName", B64("Tester") }, { "value", B64("hi") } })).Wait();
                }
                screen = run.Do("frames 100");
                string line = screen.Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("/Content: Tester: hi"));
                // Cuts the first six characters and the 20-character "/Content: Tester: hi" suffix
                // off the trimmed line to get that chat line's object path, then clicks its
                // ClickArea to open the player panel.
                screen = run.Do("click " + line.Substring(6, line.Length - 6 - 20) + "/ClickArea", "frames 20");
                Assert.Contains(C + "ChatPlayer_Panel/NameLabel: Tester", screen);
                // A whisper sent from the player panel appears in the chat as a "To Tester" line.
                screen = run.Do("type " + C + "ChatPlayer_Panel/SecretInput psst", "click " + C + "ChatPlayer_Panel/SecretButton", "frames 100");
                Assert.Contains("/Content: To Tester: psst", screen);
            }
        }

        static bool Toggle(GameRun run, string name)
        {
            // Looks up the settings object by its full path through the engine loop and reads its
            // UIToggle value through dynamic binding, so the check sees the component's state
            // rather than the screen text.
            dynamic go = run.Call("UnityEngine.EngineLoop", "FindByPath", Setting + name);
            return ((dynamic)go.GetComponent(run.Type("UIToggle"))).value;
        }

        [Fact]
        public void J23_EachSettingTogglesIsKeptInPlayerPrefsAndSurvivesARestart()
        {
            // A temp file serves as the prefs storage shared by both runs; it is deleted only
            // after the second run.
            string prefs = Path.GetTempFileName();
            string[] toggles = { "BGMToggle", "SFXToggle", "LockSleepToggle", "VibrateToggle", "CounterattackToggle" };
            using (var run = Lobby(prefs))
            {
                run.Do("click " + GameRun.Upper + "OptionButtonGameObject");
                bool[] before = toggles.Select(t => Toggle(run, t)).ToArray();
                Assert.Equal(new[] { true, true, false, false, true }, before);
                // Clicks flip each of the five toggles once, then choose high quality, which turns
                // the medium quality toggle off.
                run.Do(toggles.Select(t => "click " + Setting + t).Concat(new[] { "click " + Setting + "HighQualityToggle" }).ToArray());
                Assert.False(Toggle(run, "MediumQualityToggle"));
            }
            // The file is read after the first run is disposed; it holds key, tab, value entries,
            // with BGM off stored as 0 and the high quality choice as 2.
            string kept = File.ReadAllText(prefs);
            Assert.Contains("IsPlayBGM\t0", kept);
            Assert.Contains("QulitySetting\t2", kept);
            using (var again = new GameRun(prefs))
            {
                // The second start signs in again by a tap, using the kept prefs, and every toggle
                // must read the inverse of its starting value.
                again.Do("tap NGUIRoot", "frames 300", "click " + GameRun.Upper + "OptionButtonGameObject");
                Assert.Equal(new[] { false, false, true, true, false }, toggles.Select(t => Toggle(again, t)).ToArray());
                Assert.True(Toggle(again, "HighQualityToggle"));
            }
            File.Delete(prefs);
        }

        [Fact]
        public void J24_AccountScreenShowsTheBoundAccountsAndBindsFacebook_AnAccountHeldElsewhereIsRefused()
        {
            using (var run = Lobby())
            {
                // With nothing bound, the Facebook entry is a button and no bound mark shows.
                string screen = run.Do("click " + GameRun.Upper + "PhotoBtn", "frames 20");
                Assert.Contains("button " + Account + "FacebookButton", screen);
                Assert.DoesNotContain("BoundMark", screen);
                // Binding Facebook swaps the button for its bound mark.
                screen = run.Do("click " + Account + "FacebookButton", "frames 30");
                Assert.Contains(Account + "FacebookBoundMark: Bound_Facebook", screen);
                Assert.DoesNotContain(Account + "FacebookButton", screen);
                // The Google user is the tester's already.
                Record(run, 0).Bound.Add("Google:g10000000000000000001");
                // Signing in to a Google user already on the tester's record fails with a message
                // and leaves the Google button in place.
                screen = run.Do("click " + Account + "GoogleButton", "frames 30");
                Assert.Contains(Confirm + "Sign-in failed.", screen);
                Assert.Contains("button " + Account + "GoogleButton", screen);
            }
        }

        [Fact]
        public void J25_AKnownCardUnlocksItsCharacterOnce_AnUnknownCardIsNotKnown()
        {
            using (var run = Lobby())
            {
                // The project keeps the lobby's NFC button hidden; the test shows it with the handle's own method.
                ((dynamic)run.Get("LobbyUpperFunctionListHandle", "Instance")).ShowNFCButton();
                string panel = C + "NFC_GetNewCard_Panel/";
                string screen = run.Do("click " + GameRun.Upper + "NFCButton", "frames 10");
                Assert.Contains(panel + "InfoLabel: Hold a card to the phone.", screen);
                // The known card unlocks the Swordsman and adds character type 50001013 to Alice's
                // server record.
                screen = run.Do("nfc 04A1B2C3", "frames 90");
                Assert.Contains(panel + "NameLabel: Unlocked: Swordsman", screen);
                Assert.Contains(50001013u, List((object)Record(run).Chars).Select(c => (uint)c.CharTypeID));
                // A second read of the same card is refused, and an unknown id gets its own
                // message; the final count confirms the character was added exactly once.
                screen = run.Do("nfc 04A1B2C3", "frames 10");
                Assert.Contains("This card was already used.", screen);
                Assert.Contains("This card is not known.", run.Do("nfc 0102", "frames 10"));
                Assert.Equal(1, List((object)Record(run).Chars).Count(c => (uint)c.CharTypeID == 50001013u));
            }
        }

        [Fact]
        public void MissionConditionsAreMetAtTheirCount_RanksAtOrBelowIt_AndNeverAtZero()
        {
            // The three arguments are a condition type, a current value and a target: a login
            // count of 2 meets a target of 1 while 1 misses 2, and a rank of 3 meets 10 while 12
            // does not. A rank of 0 never counts.
            Assert.True(SatisfyCondiCompRule.IsSatisfyCondition((int)Rule.A_Login, 2, 1));
            Assert.False(SatisfyCondiCompRule.IsSatisfyCondition((int)Rule.A_Login, 1, 2));
            Assert.True(SatisfyCondiCompRule.IsSatisfyCondition((int)Rule.M_PVPRank, 3, 10));
            Assert.False(SatisfyCondiCompRule.IsSatisfyCondition((int)Rule.A_PVPRank, 12, 10));
            Assert.False(SatisfyCondiCompRule.IsSatisfyCondition((int)Rule.M_PVPRank, 0, 10));
        }
    }
}
