/*
 * Drives a scripted client through the gold mall, the gacha mall, real-money goods, the VIP screen
 * and ad rewards. After each step it checks the screen text that comes back and the record the
 * server holds. GameRun takes commands such as "click <path>", "tap" and "frames N" and returns
 * the screen as lines of UI paths with their values, and the helpers build those paths from the
 * constants here. Server state is reached through reflection and dynamic on the Game object of
 * ServerStandIns. Each test starts its own run in a using block, so the run is disposed afterward.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Zenlebex.Tests
{
    public class MallJobsTests
    {
        const string Center = "NGUIRoot/Camera1DesignerUIRootCenter/";
        const string Confirm = Center + "ConfirmWindows_Panel/";
        const string Left = "NGUIRoot/Camera1DesignerUIRootBottomLeft/LobbyButtonLeftFunctionList_Panel/";

        /// <summary>
        /// Starts a fresh run and signs in as guest Alice; the screen that GuestLogin returns is
        /// discarded here.
        /// </summary>
        static GameRun Lobby()
        {
            var run = new GameRun();
            run.GuestLogin("Alice");
            return run;
        }

        /// <summary>Opens the shopping mall on the tab; returns the screen.</summary>
        static string Mall(GameRun run, int tab)
        {
            // The 60 frames let the mall panel open before its tab button is clicked; the tests
            // below use tab 1 for gold goods and tab 2 for real-money goods.
            return run.Do("click " + Left + "ShoppingMallButtonGameObject", "frames 60", "click " + Center + "ShoppingMall_Panel/MallsTabButton" + tab);
        }

        /// <summary>The list item showing the good.</summary>
        static string Item(string screen, string name)
        {
            // First throws when no line ends with the name, so a missing good fails the test at
            // this point.
            string line = screen.Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("/ItemName: " + name));
            // Drops the first six characters of the trimmed line and the trailing "ItemName: " (10
            // characters) plus the name, leaving the good's path with its closing slash. For
            // example, a six-character prefix followed by "G/MallItem/ItemName: Pass Ticket"
            // yields "G/MallItem/", and callers append child names to that.
            return line.Substring(6, line.Length - 6 - name.Length - 10);
        }

        static string Buy(GameRun run, string item, int frames = 60)
        {
            // Clicks Buy, accepts the confirm window, then waits the given frames (more for gacha
            // draws) so the server's reply reaches the screen.
            return run.Do("click " + item + "BuyItemButton", "click " + Confirm + "ConfirmButton", "frames " + frames);
        }

        static void SetGold(GameRun run, ulong gold)
        {
            // Sets gold directly on the server side, then runs 20 frames so the client shows the
            // new value.
            object game = run.Get("Zenlebex.GameServer.ServerStandIns", "Game");
            game.GetType().GetMethod("SetGamePoint").Invoke(game, new object[] { gold });
            run.Do("frames 20");
        }

        static dynamic Record(GameRun run)
        {
            // Returns the record of the first player that has an agent, which is the signed-in
            // guest, or null if no player has one.
            foreach (dynamic p in ((dynamic)run.Get("Zenlebex.GameServer.ServerStandIns", "Game")).Players)
                if (p.Agent != null) return p.Record;
            return null;
        }

        [Fact]
        public void J13_BuyingWithGoldAddsTheGoodLowersTheGoldAndCountsTheDayLimit()
        {
            using (var run = Lobby())
            {
                string screen = Mall(run, 1), pass = Item(screen, "Pass Ticket");
                Assert.Contains(pass + "LimitTimes: Bought today: 0/2", screen);
                screen = Buy(run, pass);
                // One Pass Ticket leaves 4900 gold, and the next test's 4800 after a refused third
                // buy shows that each ticket costs 100.
                Assert.Contains(GameRun.Upper + "GoldValueLabel: 4900", screen);
                Assert.Contains(pass + "LimitTimes: Bought today: 1/2", screen);
                // Item 20001000 now counts 2 in the client's ItemManager.
                Assert.Equal(2, run.Call("ItemManager", "CheckItemCount", 20001000u));
            }
        }

        [Fact]
        public void J13_BuyingOverTheDayLimitOrWithTooLittleGoldIsRefused()
        {
            using (var run = Lobby())
            {
                string screen = Mall(run, 1), pass = Item(screen, "Pass Ticket");
                Buy(run, pass);
                Buy(run, pass);
                // A third buy is over the limit of 2 per day, so gold stays at 4800 and the
                // counter stays at 2/2.
                screen = Buy(run, pass);
                Assert.Contains(GameRun.Upper + "GoldValueLabel: 4800", screen);
                Assert.Contains(pass + "LimitTimes: Bought today: 2/2", screen);
                // With 50 gold the Evolution Stone is refused at the Buy click, before any confirm
                // step.
                SetGold(run, 50);
                // The screen from the refused buy still lists the mall, so the stone's path can be
                // taken from it.
                screen = run.Do("click " + Item(screen, "Evolution Stone") + "BuyItemButton");
                Assert.Contains(Confirm + "ContentLabel: Not enough gold.", screen);
            }
        }

        [Fact]
        public void J13_MallManagerAsksTheDayPriceAndWithTooLittleGoldJumpsToTheGoodInTheMall()
        {
            using (var run = Lobby())
            {
                SetGold(run, 50);
                // Buying through MallManager, with null as the second argument, opens the confirm
                // window showing the day count and the price.
                run.Call("MallManager", "BuyVIPItem", 31000002u, null);
                string screen = run.Do("frames 20");
                Assert.Contains(Confirm + "TipsLabel: Bought today: 0/2", screen);
                Assert.Contains(Confirm + "ConsumeValueLabel: 100", screen);
                // With 50 gold against a price of 100, confirming offers a trip to the mall
                // instead of buying.
                Assert.Contains(Confirm + "ContentLabel: Not enough Gold. Go to the mall?", run.Do("click " + Confirm + "ConfirmButton"));
                screen = run.Do("click " + Confirm + "ConfirmButton", "frames 60");
                // Accepting opens the mall with Evolution Stone as the first list item and Pass
                // Ticket as the second.
                Assert.Contains("ShoppingMall_Panel/LoopSV/Grid/MallItem/ItemName: Evolution Stone", screen);
                Assert.Contains("ShoppingMall_Panel/LoopSV/Grid/MallItem001/ItemName: Pass Ticket", screen);
            }
        }

        [Fact]
        public void J14_BuyingAnEggPlaysTheDrawShowsTheNewCharacterAndItJoinsTheBook()
        {
            using (var run = Lobby())
            {
                string screen = run.Do("click " + Left + "GachaMallButtonGameObject", "frames 60");
                // The 100 frames leave time for the draw to play out.
                screen = Buy(run, Item(screen, "Star Egg"), 100);
                Assert.Contains(Center + "LotteryResult_Panel/SingleEggGroup/Egg/CardIcon: 50001013", screen);
                // Touching the result moves on to the new-character panel, which appears because
                // the drawn character is not yet owned.
                screen = run.Do("click " + Center + "LotteryResult_Panel/TouchArea", "frames 60");
                Assert.Contains(Center + "LotteryNewCharacter_Panel/CharName: Swordsman", screen);
                Assert.Contains(Center + "LotteryNewCharacter_Panel/Star2: ", screen);
                Assert.DoesNotContain(Center + "LotteryNewCharacter_Panel/Star3: ", screen);
                screen = run.Do("click " + Center + "LotteryNewCharacter_Panel/TouchArea", "frames 60");
                Assert.Contains("panel " + Center + "GachaMall_Panel", screen);
                // 50 gems remain, against the 100 that the J15 test finds untouched, so the egg
                // cost 50.
                Assert.Contains(GameRun.Upper + "GemValueLabel: 50", screen);
                object player = run.Get("GameNetwork", "LocalPlayer");
                // The drawn character's ID is now a key of the local player's CharBook.
                Assert.True(((IDictionary<uint, bool>)player.GetType().GetProperty("CharBook").GetValue(player)).ContainsKey(50001013));
            }
        }

        [Fact]
        public void J14_ADrawOfAnOwnedCharacterGoesBackToTheGachaMallWithoutTheNewCharacterPanel()
        {
            using (var run = Lobby())
            {
                string screen = run.Do("click " + Left + "GachaMallButtonGameObject", "frames 60");
                // This draw yields a character that is already owned, so touching the result goes
                // straight back to the gacha mall.
                Buy(run, Item(screen, "Character Egg"), 100);
                screen = run.Do("click " + Center + "LotteryResult_Panel/TouchArea", "frames 60");
                Assert.DoesNotContain("LotteryNewCharacter_Panel", screen);
                Assert.Contains("panel " + Center + "GachaMall_Panel", screen);
            }
        }

        [Fact]
        public void J15_ARealMoneyGoodEndsUnpaidWithTheClientsMessageAndAddsNothing()
        {
            using (var run = Lobby())
            {
                // Without GrantNextPurchase the store purchase ends unpaid: the client's message
                // shows, gems stay at 100, and the server holds no order.
                string screen = Buy(run, Item(Mall(run, 2), "60 Diamonds"));
                Assert.Contains(Confirm + "ContentLabel: The purchase was not completed.", screen);
                Assert.Contains(GameRun.Upper + "GemValueLabel: 100", screen);
                Assert.Equal(0, Record(run).Orders.Count);
            }
        }

        [Fact]
        public void J15_AnOrderLeftUnansweredIsSentAgainInTheLobby()
        {
            string prefs = Path.GetTempFileName();
            // Writes one order left unanswered, under the PendingBillingData key, into the prefs
            // file that the run is given.
            File.WriteAllText(prefs, "s\tPendingBillingData\t7 GPA.7 1 diamond_60 33000001 0 60 1 0 USD tok {}\n");
            using (var run = new GameRun(prefs))
            {
                // Signing in sends the stored order again and removes its entry from the prefs
                // file.
                Assert.Contains(Confirm + "ContentLabel: Sending an unfinished purchase again.", run.GuestLogin("Alice"));
                Assert.DoesNotContain("PendingBillingData", File.ReadAllText(prefs));
            }
            // The file is deleted after the using block has disposed the run.
            File.Delete(prefs);
        }

        [Fact]
        public void J16_VIPScreenShowsTheLevelAndTheNextLevelsNeeds_APaidPurchaseCountsTowardIt()
        {
            using (var run = Lobby())
            {
                // Makes the next store purchase succeed, so 100 gems become 160.
                run.Call("GoogleIAB", "GrantNextPurchase");
                string screen = Buy(run, Item(Mall(run, 2), "60 Diamonds"));
                Assert.Contains(Confirm + "ContentLabel: Purchase complete.", screen);
                Assert.Contains(GameRun.Upper + "GemValueLabel: 160", screen);
                // Closes the confirm window, leaves the mall and opens the VIP screen.
                screen = run.Do("click " + Confirm + "ConfirmButton", "click " + GameRun.Upper + "GobackButtonGameObject",
                    "click " + GameRun.Upper + "VIPBtn", "frames 60");
                const string Vip = Center + "VIPMainFunction_Panel/";
                Assert.Contains(Vip + "CurrentVIP: VIP 0", screen);
                // The 60 paid diamonds count toward VIP 1's 100, leaving NeedCash at 100 - 60 =
                // 40.
                Assert.Contains(Vip + "MoneyEXP/ValueLabel: 60 / 100", screen);
                Assert.Contains(Vip + "NeedCash: 40", screen);
                Assert.Contains(Vip + "NextVIP: VIP1", screen);
            }
        }

        [Fact]
        public void J26_WatchingAnAdMailsTheRewardAndStartsTheCooldown()
        {
            using (var run = Lobby())
            {
                // The ad button asks for confirmation, and the 30 frames let the reward and the
                // cooldown reach the screen.
                string screen = run.Do("click " + GameRun.Upper + "CM_SDKBtn", "click " + Confirm + "ConfirmButton", "frames 30");
                // The cooldown has only just started, so it reads 02:59 and some seconds.
                Assert.Matches("CMRecoverTime: 02:59:[0-9]{2}", screen);
                dynamic mail = Record(run).Mail;
                // The reward arrives as the newest mail in the server record.
                Assert.Equal("WatchCMReward", mail[mail.Count - 1].DescribeID.ToString());
            }
        }
    }
}
