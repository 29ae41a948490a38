/*
 * Tests for the arena, rank board, reward tables, infinite challenge and world boss screens. Each
 * test drives a fresh GameRun with text commands such as "click path", "type path text", "frames
 * n" and "tap path". It then checks the returned screen text, which holds lines of the form "path:
 * value". Through Get, Set and dynamic access, tests also reach server-side objects to change a
 * player's record or the boss before checking what the client shows. The helpers below build on
 * each other: Open signs in and navigates, Edit changes the record and resends it, Confirm answers
 * a dialog, and Until waits for text to appear.
 */
using System;
using System.Collections;
using System.Linq;
using Xunit;

namespace Zenlebex.Tests
{
    /// <summary>
    /// Every test creates and disposes its own GameRun, so record and boss edits made in one test
    /// do not carry into the next.
    /// </summary>
    public class ArenaJobsTests
    {
        /// <summary>
        /// Path prefixes are joined by plain string concatenation, so each constant must end with a
        /// slash before a child name is appended.
        /// </summary>
        const string Center = "NGUIRoot/Camera1DesignerUIRootCenter/";
        const string Main = Center + "PVPMainFunction_Panel/", Prepare = Center + "PVPBattlePrepare_Panel/";
        const string Board = Center + "RankBoard_Panel/", Rows = Board + "LoopSV/Grid/", Rewards = Center + "RewardList_Panel/";
        const string IC = Center + "ICStageSelect_Panel/", Stage = IC + "List/Grid/Stage/StageInfoBG_Sprite/";
        const string WB = Center + "WorldBossMainFunction_Panel/", Result = Center + "InfiniteChallengeResult_Panel/";
        /// <summary>
        /// Back and Start hold whole commands, not paths, so they are passed to Do as they are.
        /// </summary>
        const string Back = "click NGUIRoot/Camera1DesignerUIRootTop/LobbyUpperFunctionList_Panel/GobackButtonGameObject";
        const string Start = "click " + Center + "StagePrepare_Panel/StartButton";

        /// <summary>Signs a guest in (unless signed in) and opens the challenge menu's entry; returns the screen.</summary>
        static string Open(GameRun run, string entry, bool login = true)
        {
            // Pass login false when the test has already signed in, or when it signed in another
            // way, as the ticket test does with the tester account.
            if (login) run.GuestLogin("Alice");
            // The 20 frames after the first click let the challenge menu appear before its entry
            // is clicked; the final 60 frames let the chosen screen load before its text is
            // returned.
            return run.Do("click NGUIRoot/Camera1DesignerUIRootBottomRight/LobbyStageFunctionList_Panel/ChallengeButtonGameObject",
                "frames 20", "click " + Center + "ChallengeStage_Panel/" + entry, "frames 60");
        }

        /// <summary>Clicks the confirm window's button (its panel may sit under another root after a battle).</summary>
        static string Confirm(GameRun run, string screen, params string[] then)
        {
            // Takes the first screen line that, once trimmed, ends with the confirm button's path,
            // so it works under whichever root the window sits. First throws if no such line
            // exists, which fails the test.
            string line = screen.Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("ConfirmWindows_Panel/ConfirmButton"));
            // Substring(7) drops the first seven characters of that line to leave the path, which
            // then gets "click " in front. The caller's further steps run in the same Do call
            // after the click.
            return run.Do(new[] { "click " + line.Substring(7) }.Concat(then).ToArray());
        }

        static dynamic Game(GameRun run)
        {
            return run.Get("Zenlebex.GameServer.ServerStandIns", "Game");
        }

        static dynamic Record(GameRun run)
        {
            // The signed-in player is taken to be the first one with a non-null Agent; the method
            // returns null when nobody is signed in, so Edit must only run after a sign-in.
            foreach (dynamic p in Game(run).Players)
                if (p.Agent != null) return p.Record;
            return null;
        }

        /// <summary>Edits the signed-in player's record on the server and sends the props again.</summary>
        static void Edit(GameRun run, Action<dynamic> edit)
        {
            // The edit changes the server-side record directly; the client sees nothing until the
            // props are sent in the next step.
            edit(Record(run));
            // Every player with an agent resends its props, so the client gets the edited values;
            // the 20 frames that follow let it redraw before the test reads the screen.
            foreach (dynamic p in Game(run).Players)
                if (p.Agent != null) p.Agent.SendProps();
            run.Do("frames 20");
        }

        /// <summary>Runs frames until the screen shows the text (at most max frames), then two more so what appeared has started.</summary>
        static string Until(GameRun run, string text, int max)
        {
            // The screen is checked before each 10-frame step, so at most max frames run, rounded
            // up to a multiple of ten: max 600 means up to 60 steps. If the text never appears,
            // nothing fails here; the caller's assertion does.
            for (int n = 0; n < max && !run.Screen().Contains(text); n += 10) run.Do("frames 10");
            return run.Do("frames 2");
        }

        static string Quit(GameRun run)
        {
            // Pauses and confirms leaving the fight; the 60 frames let the result panel appear in
            // the returned screen.
            return run.Do("click NGUIRoot/Camera1DesignerUIRootTopRight/InGameTopRight_Panel/PauseButtonGameObject",
                "click " + Center + "ConfirmWindows_Panel/ConfirmButton", "frames 60");
        }

        /// <summary>Opens the prepare screen, runs the given step there (e.g. choosing a boost) and starts the fight.</summary>
        static string FightBoss(GameRun run, int frames, string prepare = "frames 0")
        {
            // The default "frames 0" step runs no frames, so the command list keeps the same shape
            // whether or not a boost is chosen.
            return run.Do("click " + WB + "FightingButton", "frames 40", prepare, Start, "frames " + frames);
        }

        static int BossDamage(GameRun run)
        {
            // Damage is measured against 50000: a boss at CurrentHP 43750 counts as 6250 damage,
            // and the HP label shows 87.50% for that same value.
            return 50000 - (int)((dynamic)run.Get("Zenlebex.GameServer.ServerLobbyAgent", "Boss")).CurrentHP;
        }

        [Fact]
        public void J33_ArenaShowsRankFightsAndOpponents_ReSearchGivesOthers_EnemyInfoOpens()
        {
            using (var run = new GameRun())
            {
                string screen = Open(run, "PVPButton");
                // A new guest starts at rank 5 with five fights left; the battle test below
                // expects four after one fight.
                Assert.Contains(Main + "RankValueLabel: 5", screen);
                Assert.Contains(Main + "PredayJoinCountValueLabel: 5", screen);
                Assert.Contains(Main + "Opponent0/NameLabel: Brutus", screen);
                // Re-search runs only after 200 frames have passed; the opponent shown in the
                // second slot must then be Elza.
                screen = run.Do("frames 200", "click " + Main + "ReSearchButtonGameObject", "frames 20");
                Assert.Contains(Main + "Opponent1/NameLabel: Elza", screen);
                screen = run.Do("click " + Main + "Opponent1/PhotoSpriteGameObject");
                Assert.Contains(Center + "PVPEnemyInfo_Panel/EnemyNameLabel: Elza", screen);
                Assert.Contains(Center + "PVPEnemyInfo_Panel/WinRateValueLable: 8.33%", screen);
            }
        }

        [Fact]
        public void J33_WithNoFightsLeftTheChallengeIsRefusedAndAFightIsBought_ACoolDownResetNeedsVipOrTicket()
        {
            using (var run = new GameRun())
            {
                Open(run, "PVPButton");
                // The record is edited after the arena opens, so the challenge click already sees
                // zero fights left.
                Edit(run, r => r.PvPRemainCount = 0u);
                string screen = run.Do("click " + Main + "Opponent0/ChallengeButtonGameObject");
                Assert.Contains("ContentLabel: No fights left today.", screen);
                // Confirm closes the "no fights" dialog, then the buy button opens a purchase
                // dialog whose cost is checked next.
                screen = Confirm(run, screen, "click " + Main + "RecoverJoinCountButtonGameObject", "frames 20");
                Assert.Contains("ConsumeValueLabel: 10", screen);
                screen = Confirm(run, screen, "frames 20");
                // Buying a fight costs 10 gems: the starting 100 gems drop to 90 and one fight
                // becomes available.
                Assert.Contains(Main + "PredayJoinCountValueLabel: 1", screen);
                Assert.Contains(GameRun.Upper + "GemValueLabel: 90", screen);
                // Both the end time and the length of the cool-down are set, so the screen treats
                // the arena as cooling down for five minutes. Without a ticket or VIP purchases
                // left, the reset is refused.
                Edit(run, r => { r.PvPCDEnd = DateTime.Now.AddMinutes(5); r.PvPCDTime = TimeSpan.FromMinutes(5); });
                screen = run.Do("click " + Main + "ResetButtonGameObject", "frames 20");
                Assert.Contains("ContentLabel: No purchases left today. A higher VIP level allows more.", screen);
            }
        }

        [Fact]
        public void J33_ACoolDownTicketEndsTheCoolDown()
        {
            // The tester account's record exists before its login: it gets a cool-down ticket.
            using (var run = new GameRun(beforeFirstFrame: r => { foreach (dynamic p in Game(r).Players) p.Record.Give(20000002u, 1UL); }))
            {
                // Signs in through the back-door login as the tester account, whose record was
                // given the ticket before the first frame. Open is then called without a guest
                // login.
                run.Do("tap NGUIRoot", "frames 40", "click " + GameRun.Login + "BackDoorBtn", "frames 60", "type " + GameRun.Login + "BDAccount tester",
                    "type " + GameRun.Login + "BDPassword test1234", "click " + GameRun.Login + "BackDoorSingInBtn", "frames 300");
                Open(run, "PVPButton", false);
                Edit(run, r => { r.PvPCDEnd = DateTime.Now.AddMinutes(5); r.PvPCDTime = TimeSpan.FromMinutes(5); });
                string screen = run.Do("click " + Main + "ResetButtonGameObject", "frames 20");
                // While cooling down, the opponents show no challenge button; the confirm dialog
                // offers the ticket instead of gems.
                Assert.DoesNotContain(Main + "Opponent0/ChallengeButtonGameObject", screen);
                Assert.Contains("ConsumeValueLabel: PvP Cooldown Reset Ticket", screen);
                screen = Confirm(run, screen, "frames 20");
                Assert.Contains(Main + "Opponent0/ChallengeButtonGameObject", screen);
                // Gems stay at 100 because the ticket, not gems, paid for the reset.
                Assert.Contains(GameRun.Upper + "GemValueLabel: 100", screen);
            }
        }

        [Fact]
        public void J34_J35_AiBattleRunsToItsEnd_ResultShowsTheNewRating_RecordListsTheFight()
        {
            using (var run = new GameRun())
            {
                Open(run, "PVPButton");
                // Opponent2 is fought with the first own character switched to AI1, whose hint is
                // checked on the prepare screen.
                string screen = run.Do("click " + Main + "Opponent2/ChallengeButtonGameObject", "frames 30", "click " + Prepare + "Self0/AI1");
                Assert.Contains(Prepare + "Enemy0/CharName: Swordsman", screen);
                Assert.Contains(Prepare + "Self0/AIHint: Stays back and keeps its skills for danger.", screen);
                string result = Center + "PVPBattleResult_Panel/";
                run.Do("click " + Prepare + "SartChallengeButtonHandle");
                // Waits up to 6000 frames for the AI battle to end by itself and the result panel
                // to show the new rating.
                screen = Until(run, result + "NewRankPointValueLabel", 6000);
                bool win = screen.Contains(result + "MedalSrpite: Pic_Medal_Success");
                // Either outcome is accepted. Both start from 1000: a win adds 20 to reach 1020,
                // and a loss takes 10 to reach 990. The record entry below shows the same change,
                // "20" or "-10".
                Assert.Contains(result + "NewRankPointValueLabel: " + (win ? 1020 : 990), screen);
                // Confirming the result returns to the arena, where the fights left drop from 5 to
                // 4.
                Assert.Contains(Main + "PredayJoinCountValueLabel: 4", run.Do("click " + result + "ConfirmButttonHandle", "frames 300"));
                screen = run.Do("click " + Main + "BattleRecordButtonGameObject", "frames 20");
                string record = Center + "PVPBattleRecord_Panel/List/Grid/Record/RecordBG_Sprite/";
                Assert.Contains(record + "opponentNameValue_DynamicLabel: Dorian", screen);
                Assert.Contains(record + "changeScoreValue_StaticLabel: " + (win ? "20" : "-10"), screen);
            }
        }

        [Fact]
        public void PvPAiTargetsTheHighestAtkInAttackModeAndTheLowestMaxHpInDefence_TimeOutGoesToMoreHealthLeft()
        {
            using (var run = new GameRun())
            {
                Open(run, "PVPButton");
                run.Do("click " + Main + "Opponent2/ChallengeButtonGameObject", "frames 30", "click " + Prepare + "Self0/AI1",
                    "click " + Prepare + "SartChallengeButtonHandle");
                // Waiting for the timer to read 02:59 ensures the fight has started and the AI has
                // already chosen its targets.
                Until(run, "PVPBattleTopInfo_Panel/BattleTimeLabel: 02:59", 600);
                dynamic stage = run.Get("StageManager", "Instance");
                dynamic[] enemies = ((IEnumerable)stage.PVPEnemyPlayers).Cast<dynamic>().ToArray();
                // Local player 0, set to AI1, must target the enemy with the lowest MaxHP, and
                // player 1 the one with the highest ATK. OrderBy is stable, so on a tie the first
                // such enemy in the list is expected.
                Assert.Same(enemies.OrderBy(e => (int)e.MaxHP).First(), stage.PVPLocalPlayers[0].Target);
                Assert.Same(enemies.OrderBy(e => (int)e.ATK).Last(), stage.PVPLocalPlayers[1].Target);
                // With every enemy at 1 HP, forcing the time-out must give the win to the side
                // with more health left. That win adds 20 to reach 1020.
                foreach (dynamic e in enemies) e.HP = 1;
                stage.OnPVPTimeOut(null);
                string screen = run.Do("frames 100");
                Assert.Contains(Center + "PVPBattleResult_Panel/MedalSrpite: Pic_Medal_Success", screen);
                Assert.Contains(Center + "PVPBattleResult_Panel/NewRankPointValueLabel: 1020", screen);
            }
        }

        [Fact]
        public void J36_RankBoardListsTheSeasonAndSortsByEachButton_WorldBossBoardByDamage()
        {
            using (var run = new GameRun())
            {
                Open(run, "PVPButton");
                string screen = run.Do("click " + Main + "RankBillboardButtonGameObject", "frames 20");
                // By score, Alice appears in Row004, in line with the rank 5 shown on the arena
                // screen.
                Assert.Contains(Board + "LatestTopName: Brutus", screen);
                Assert.Contains(Rows + "Row004/NameLabel: Alice", screen);
                // Each sort button reorders the rows: by wins Dorian comes second, by plays Elza
                // leads, and by battle points the top value is 1500.
                Assert.Contains(Rows + "Row001/NameLabel: Dorian", run.Do("click " + Board + "WinRoundTypeButton", "frames 20"));
                Assert.Contains(Rows + "Row/NameLabel: Elza", run.Do("click " + Board + "PlayRoundTypeButton", "frames 20"));
                Assert.Contains(Rows + "Row/InfoValueLabel: 1500", run.Do("click " + Board + "BattlePointTypeButton", "frames 20"));
                // Reopened, the board sorts by score again, and the sort chosen before works once more.
                run.Do("click " + Board + "CloseButton", "click " + Main + "RankBillboardButtonGameObject", "frames 20");
                // After closing and reopening, the battle-point sort must again put 1500 at the
                // top.
                Assert.Contains(Rows + "Row/InfoValueLabel: 1500", run.Do("click " + Board + "BattlePointTypeButton", "frames 20"));
                // Back leaves the arena so the world boss entry can be opened from the challenge
                // menu; its board sorts by damage, with 9000 first and Celia second.
                screen = run.Do("click " + Board + "CloseButton", Back, "click " + Center + "ChallengeStage_Panel/WorldBossButton", "frames 40",
                    "click " + WB + "RankBillboardButton", "frames 20");
                Assert.Contains(Rows + "Row/InfoValueLabel: 9000", screen);
                Assert.Contains(Rows + "Row001/NameLabel: Celia", screen);
            }
        }

        [Fact]
        public void J37_RewardTablesListThePvPAndWorldBossRewards()
        {
            using (var run = new GameRun())
            {
                Open(run, "PVPButton");
                string screen = run.Do("click " + Main + "RankRewardButtonGameObject", "frames 20");
                // The first PvP reward row describes reaching rank 1.
                Assert.Contains(Rewards + "LoopSV/Grid/Row/RankInfoValue1: Reach rank 1 in the arena.", screen);
                screen = run.Do("click " + Rewards + "CloseButton", Back, "click " + Center + "ChallengeStage_Panel/WorldBossButton", "frames 40",
                    "click " + WB + "RewardButton", "frames 20");
                // The second world boss reward row covers rank 10 and pays 5000 gold.
                Assert.Contains(Rewards + "LoopSV/Grid/Row001/RankInfoValue3: Rank 10", screen);
                Assert.Contains(Rewards + "LoopSV/Grid/Row001/RewardTips: Gold x5000", screen);
            }
        }

        [Fact]
        public void J38_ChallengeScreenShowsTheRecordAndPlaysLeft_ResetClearsTheRecord_WithNoPlaysATicketIsBought()
        {
            using (var run = new GameRun())
            {
                run.GuestLogin("Alice");
                // The record is set before the screen opens: wave 4 cleared in stage 3001. The
                // screen then shows that record and names wave 5 as the next reward step.
                Edit(run, r => r.InfChlWaves[3001] = 4);
                string screen = Open(run, "ICButton", false);
                Assert.Contains(IC + "ChallengeCountValueLabel: 3/3", screen);
                Assert.Contains(Stage + "LastRecordBG_Sprite/lastRecordValue_DynamicLabel: Wave 4 cleared", screen);
                Assert.Contains(Stage + "1PhasePassContentBG_Sprite/1phasePass_DynamicLabel: Wave 5 cleared: reward", screen);
                screen = run.Do("click " + Stage + "ResetRecord_JellyButton", "frames 20");
                // Resetting the record shows the dash placeholder in place of a wave.
                Assert.Contains(Stage + "LastRecordBG_Sprite/lastRecordValue_DynamicLabel: -------------", screen);
                Edit(run, r => r.InfChlRemainCount = 0u);
                screen = run.Do("click " + Stage + "Challenge_JellyButton");
                Assert.Contains("ContentLabel: No plays left today.", screen);
                // After the "no plays" dialog is closed, the reset button offers to buy an entry
                // for 20 gems.
                screen = Confirm(run, screen, "click " + IC + "ResetBtn", "frames 20");
                Assert.Contains("ContentLabel: Buy Infinite Challenge Entry?", screen);
                Assert.Contains("ConsumeValueLabel: 20", screen);
                screen = Confirm(run, screen, "frames 30");
                Assert.Contains(IC + "ChallengeCountValueLabel: 1/3", screen);
                // After the purchase, one play of three is available and gems fall from 100 to 80.
                Assert.Contains(GameRun.Upper + "GemValueLabel: 80", screen);
            }
        }

        [Fact]
        public void J38_AChallengeRunsWaveAfterWave_TheSceneEndsWaveGivesItsReward_QuittingShowsTheWavesCleared()
        {
            using (var run = new GameRun())
            {
                Open(run, "ICButton");
                string screen = run.Do("click " + Stage + "Challenge_JellyButton", "frames 40");
                Assert.Contains(Center + "StagePrepare_Panel/BossNameLabel: Swordsman", screen);
                screen = run.Do(Start, "frames 20");
                Assert.Contains(Center + "InfiniteChallengePreview_Panel/ChallengeWave: Wave 1", screen);
                // Waits up to 3000 frames for the wave reward item to show. At that moment the
                // title must read Wave 5, so the reward comes with wave 5.
                screen = Until(run, "InfiniteChallengeReward_Panel/Item0/ItemIconSprite: 20000000", 3000);
                Assert.Contains("InGameTopRight_Panel/LevelTitleLabel: Wave 5", screen);
                // Waiting for Wave 6 ensures wave 5 has been counted as cleared before the test
                // quits.
                Until(run, "InGameTopRight_Panel/LevelTitleLabel: Wave 6", 600);
                Assert.Contains(Result + "ThisChallengeRoundValueLabel: 5", Quit(run));
                screen = run.Do("click " + Result + "ConfirmButtonGameObject", "frames 300");
                Assert.Contains(Stage + "LastRecordBG_Sprite/lastRecordValue_DynamicLabel: Wave 5 cleared", screen);
                // The run used one of three plays, and the stage record now reads wave 5.
                Assert.Contains(IC + "ChallengeCountValueLabel: 2/3", screen);
                Assert.Contains(GameRun.Upper + "GoldValueLabel: 5100", screen);
            }
        }

        [Fact]
        public void ChallengeEndsWhenTheTeamFalls_RecordingTheWaveBefore_AndTheNextPlayResumesAfterIt()
        {
            using (var run = new GameRun())
            {
                Open(run, "ICButton");
                run.Do("click " + Stage + "Challenge_JellyButton", "frames 40", Start);
                Until(run, "InGameTopRight_Panel/LevelTitleLabel: Wave 3", 2000);
                // Every client player that exists is set to 1 HP during wave 3, so the team falls
                // in that wave.
                foreach (dynamic p in ((dynamic)run.Get("GameNetwork", "PVETeam")).ClientPlayers) if (p != null) p.HP = 1;
                // Falling in wave 3 records 2 waves, the last one fully cleared.
                Assert.Contains(Result + "ThisChallengeRoundValueLabel: 2", Until(run, Result + "ThisChallengeRoundValueLabel", 1000));
                string screen = run.Do("click " + Result + "ConfirmButtonGameObject", "frames 300", "click " + Stage + "Challenge_JellyButton", "frames 40", Start, "frames 20");
                // The next play starts at wave 3, right after the recorded wave.
                Assert.Contains(Center + "InfiniteChallengePreview_Panel/ChallengeWave: Wave 3", screen);
            }
        }

        [Fact]
        public void J39_BossScreenShowsTheBossAndTheStanding_WithNoPlaysATicketIsBought()
        {
            using (var run = new GameRun())
            {
                string screen = Open(run, "WorldBossButton");
                // A fresh boss is at full HP, and a player who has not fought shows "-" as their
                // rank.
                Assert.Contains(WB + "BossHP/ValueLabel: 100.00%", screen);
                Assert.Contains(WB + "RankingValue: Rank -", screen);
                Assert.Contains(WB + "FightingCountValue: 3 / 3", screen);
                Edit(run, r => r.WBRemainCount = 0u);
                screen = run.Do("click " + WB + "FightingButton");
                Assert.Contains("ContentLabel: No plays left today.", screen);
                screen = Confirm(run, screen, "click " + WB + "AddFightingCount", "frames 20");
                Assert.Contains("ContentLabel: Buy World Boss Entry?", screen);
                // Buying an entry after reaching zero plays leaves one of three.
                Assert.Contains(WB + "FightingCountValue: 1 / 3", Confirm(run, screen, "frames 30"));
            }
        }

        [Fact]
        public void J39_TheBossHPShowsTwoDecimalsWhereTheDecimalSeparatorIsAComma()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // German culture uses a comma as the decimal separator; the label must still read with
            // a dot. The finally block restores the culture so other tests are not affected.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                using (var run = new GameRun())
                {
                    Open(run, "WorldBossButton");
                    dynamic boss = run.Get("Zenlebex.GameServer.ServerLobbyAgent", "Boss");
                    boss.CurrentHP = 43750;
                    // The edited boss is written back through Set before the screen is reopened.
                    run.Set("Zenlebex.GameServer.ServerLobbyAgent", "Boss", boss);
                    // The screen is left and opened again so that it reads the new HP: 43750 of
                    // 50000 gives 87.50%.
                    run.Do(Back, "frames 60");
                    Assert.Contains(WB + "BossHP/ValueLabel: 87.50%", Open(run, "WorldBossButton", false));
                }
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void J39_TheFightReportsItsDamageEachMinute_QuittingShowsTheDamage_TheScreenShowsTheNewStanding()
        {
            using (var run = new GameRun())
            {
                Open(run, "WorldBossButton");
                // Fights for 2000 frames after choosing the first boost. The boss HP on the server
                // has already dropped before quitting, which shows that damage is reported during
                // the fight.
                FightBoss(run, 2000, "click " + Center + "StagePrepare_Panel/Buff0/OnClickCollider");
                int reported = BossDamage(run);
                Assert.True(reported > 0);
                string screen = Quit(run);
                // Quitting may report the damage dealt since the last report, so the total can
                // only match or exceed what was seen during the fight.
                int total = BossDamage(run);
                Assert.True(total >= reported);
                Assert.Contains(Result + "ThisChallengeRoundValueLabel: " + total, screen);
                screen = run.Do("click " + Result + "ConfirmButtonGameObject", "frames 300");
                // The boss screen's rating equals the damage of this single fight, and one of
                // three plays is used.
                Assert.Contains(WB + "RatingValue: " + total, screen);
                Assert.Contains(WB + "FightingCountValue: 2 / 3", screen);
                Assert.Contains(GameRun.Upper + "GoldValueLabel: 4500", screen);
            }
        }

        [Fact]
        public void TheLastHitOnTheWorldBossEndsTheFightAndIsAnnounced_ADeadBossCannotBeFought()
        {
            using (var run = new GameRun())
            {
                Open(run, "WorldBossButton");
                dynamic boss = run.Get("Zenlebex.GameServer.ServerLobbyAgent", "Boss");
                // With 300 HP left, any fight that deals at least 300 damage kills the boss. The
                // result must show exactly 300, so damage is capped at the HP that was left.
                boss.CurrentHP = 300;
                run.Set("Zenlebex.GameServer.ServerLobbyAgent", "Boss", boss);
                FightBoss(run, 20);
                Assert.Contains(Result + "ThisChallengeRoundValueLabel: 300", Until(run, Result + "ThisChallengeRoundValueLabel", 1500));
                int clear = (int)Enum.Parse(run.Type("Zenlebex.Sqs.Common.MarqueeTypes"), "ClearWorldBoss");
                Assert.Contains(((IEnumerable)((dynamic)run.Get("Zenlebex.GameServer.ServerStandIns", "Web")).Marquees).Cast<dynamic>(), m => (int)m["Type"] == clear);
                Assert.Contains(WB + "BossHP/ValueLabel: 0.00%", run.Do("click " + Result + "ConfirmButtonGameObject", "frames 300"));
                // A dead boss gives no in-game HUD when fought again, and the play count stays at
                // 2, one below the starting 3 for the fight that killed it.
                Assert.DoesNotContain("InGameTopCenter_Panel", FightBoss(run, 300));
                Assert.Equal(2u, (uint)Record(run).WBRemainCount);
            }
        }
    }
}
