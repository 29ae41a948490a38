using System;
using System.Linq;
using Xunit;

namespace Zenlebex.Tests
{
    public class ArenaJobsTests
    {
        const string Center = "NGUIRoot/Camera1DesignerUIRootCenter/";
        const string Main = Center + "PVPMainFunction_Panel/";
        const string Board = Center + "RankBoard_Panel/";
        const string Rows = Board + "LoopSV/Grid/";
        const string Prepare = Center + "PVPBattlePrepare_Panel/";

        /// <summary>Signs a guest in and opens the challenge menu's entry; returns the screen.</summary>
        static string Open(GameRun run, string entry)
        {
            run.GuestLogin("Alice");
            return run.Do("click NGUIRoot/Camera1DesignerUIRootBottomRight/LobbyStageFunctionList_Panel/ChallengeButtonGameObject",
                "frames 20", "click " + Center + "ChallengeStage_Panel/" + entry, "frames 60");
        }

        /// <summary>The path of the line ending so (a panel may sit under another root after a battle).</summary>
        static string Find(string screen, string end)
        {
            string line = screen.Split('\n').Select(l => l.Trim()).First(l => l.EndsWith(end) || l.Contains(end + ": "));
            return line.Substring(line.IndexOf(' ') + 1).Split(':')[0];
        }

        /// <summary>Edits the signed-in player's record on the server and sends the props again.</summary>
        static void Edit(GameRun run, Action<dynamic> edit)
        {
            foreach (dynamic p in ((dynamic)run.Get("Zenlebex.GameServer.ServerStandIns", "Game")).Players)
                if (p.Agent != null) { edit(p.Record); p.Agent.SendProps(); }
            run.Do("frames 20");
        }

        [Fact]
        public void J33_ArenaShowsRankFightsAndOpponents_ReSearchGivesOthers_EnemyInfoOpens()
        {
            using (var run = new GameRun())
            {
                string screen = Open(run, "PVPButton");
                Assert.Contains(Main + "RankValueLabel: 5", screen);
                Assert.Contains(Main + "PredayJoinCountValueLabel: 5", screen);
                Assert.Contains(Main + "Opponent0/NameLabel: Brutus", screen);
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
                Edit(run, r => r.PvPRemainCount = 0u);
                string screen = run.Do("click " + Main + "Opponent0/ChallengeButtonGameObject");
                Assert.Contains("ContentLabel: No fights left today.", screen);
                screen = run.Do("click " + Find(screen, "ConfirmWindows_Panel/ConfirmButton"), "click " + Main + "RecoverJoinCountButtonGameObject", "frames 20");
                Assert.Contains("ConsumeValueLabel: 10", screen);
                screen = run.Do("click " + Find(screen, "ConfirmWindows_Panel/ConfirmButton"), "frames 20");
                Assert.Contains(Main + "PredayJoinCountValueLabel: 1", screen);
                Assert.Contains(GameRun.Upper + "GemValueLabel: 90", screen);
                Edit(run, r => { r.PvPCDEnd = DateTime.Now.AddMinutes(5); r.PvPCDTime = TimeSpan.FromMinutes(5); });
                screen = run.Do("click " + Main + "ResetButtonGameObject", "frames 20");
                Assert.Contains("ContentLabel: No purchases left today. A higher VIP level allows more.", screen);
            }
        }

        [Fact]
        public void J33_ACoolDownTicketEndsTheCoolDown()
        {
            // The tester account's record exists before its login: it gets a cool-down ticket.
            using (var run = new GameRun(beforeFirstFrame: r => { foreach (dynamic p in ((dynamic)r.Get("Zenlebex.GameServer.ServerStandIns", "Game")).Players) p.Record.Give(20000002u, 1UL); }))
            {
                run.Do("tap NGUIRoot", "frames 40", "click " + GameRun.Login + "BackDoorBtn", "frames 60", "type " + GameRun.Login + "BDAccount tester",
                    "type " + GameRun.Login + "BDPassword test1234", "click " + GameRun.Login + "BackDoorSingInBtn", "frames 300",
                    "click NGUIRoot/Camera1DesignerUIRootBottomRight/LobbyStageFunctionList_Panel/ChallengeButtonGameObject",
                    "frames 20", "click " + Center + "ChallengeStage_Panel/PVPButton", "frames 60");
                Edit(run, r => { r.PvPCDEnd = DateTime.Now.AddMinutes(5); r.PvPCDTime = TimeSpan.FromMinutes(5); });
                string screen = run.Do("click " + Main + "ResetButtonGameObject", "frames 20");
                Assert.DoesNotContain(Main + "Opponent0/ChallengeButtonGameObject", screen);
                Assert.Contains("ConsumeValueLabel: PvP Cooldown Reset Ticket", screen);
                screen = run.Do("click " + Find(screen, "ConfirmWindows_Panel/ConfirmButton"), "frames 20");
                Assert.Contains(Main + "Opponent0/ChallengeButtonGameObject", screen);
                Assert.Contains(GameRun.Upper + "GemValueLabel: 100", screen);
            }
        }

        [Fact]
        public void J34_J35_AiBattleRunsToTheTimeOut_ResultShowsTheNewRating_RecordListsTheFight()
        {
            using (var run = new GameRun())
            {
                Open(run, "PVPButton");
                string screen = run.Do("click " + Main + "Opponent2/ChallengeButtonGameObject", "frames 30", "click " + Prepare + "Self0/AI1");
                Assert.Contains(Prepare + "Enemy0/CharName: Swordsman", screen);
                Assert.Contains(Prepare + "Self0/AIHint: Stays back and keeps its skills for danger.", screen);
                screen = run.Do("click " + Prepare + "SartChallengeButtonHandle", "frames 5800");
                string result = Center + "PVPBattleResult_Panel/";
                Assert.Contains(result + "MedalSrpite: Pic_Medal_Fail", screen);
                Assert.Contains(result + "NewRankPointValueLabel: 990", screen);
                screen = run.Do("click " + result + "ConfirmButttonHandle", "frames 300");
                Assert.Contains(Main + "PredayJoinCountValueLabel: 4", screen);
                screen = run.Do("click " + Main + "BattleRecordButtonGameObject", "frames 20");
                string record = Center + "PVPBattleRecord_Panel/List/Grid/Record/RecordBG_Sprite/";
                Assert.Contains(record + "opponentNameValue_DynamicLabel: Dorian", screen);
                Assert.Contains(record + "changeScoreValue_StaticLabel: -10", screen);
            }
        }

        [Fact]
        public void PvPAiTargetsTheHighestAtkInAttackModeAndTheLowestMaxHpInDefence_TimeOutGoesToMoreHealthLeft()
        {
            using (var run = new GameRun())
            {
                Open(run, "PVPButton");
                run.Do("click " + Main + "Opponent2/ChallengeButtonGameObject", "frames 30", "click " + Prepare + "Self0/AI1",
                    "click " + Prepare + "SartChallengeButtonHandle", "frames 300");
                dynamic stage = run.Get("StageManager", "Instance");
                dynamic[] enemies = ((System.Collections.IEnumerable)stage.PVPEnemyPlayers).Cast<dynamic>().ToArray();
                Assert.Same(enemies.OrderBy(e => (int)e.MaxHP).First(), stage.PVPLocalPlayers[0].Target);
                Assert.Same(enemies.OrderBy(e => (int)e.ATK).Last(), stage.PVPLocalPlayers[1].Target);
                foreach (dynamic e in enemies) e.HP = e.MaxHP / 2;
                stage.OnPVPTimeOut(null);
                string screen = run.Do("frames 100");
                System.IO.File.WriteAllText("/tmp/arena/dbg.txt", screen + run.Output);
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
                Assert.Contains(Board + "LatestTopName: Brutus", screen);
                Assert.Contains(Rows + "Row004/NameLabel: Alice", screen);
                Assert.Contains(Rows + "Row001/NameLabel: Dorian", run.Do("click " + Board + "WinRoundTypeButton", "frames 20"));
                Assert.Contains(Rows + "Row/NameLabel: Elza", run.Do("click " + Board + "PlayRoundTypeButton", "frames 20"));
                Assert.Contains(Rows + "Row/InfoValueLabel: 1500", run.Do("click " + Board + "BattlePointTypeButton", "frames 20"));
                screen = run.Do("click " + Board + "CloseButton", "click NGUIRoot/Camera1DesignerUIRootTop/LobbyUpperFunctionList_Panel/GobackButtonGameObject",
                    "click " + Center + "ChallengeStage_Panel/WorldBossButton", "frames 40",
                    "click " + Center + "WorldBossMainFunction_Panel/RankBillboardButton", "frames 20");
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
                string rows = Center + "RewardList_Panel/LoopSV/Grid/";
                string screen = run.Do("click " + Main + "RankRewardButtonGameObject", "frames 20");
                Assert.Contains(rows + "Row/RankInfoValue1: Reach rank 1 in the arena.", screen);
                screen = run.Do("click " + Center + "RewardList_Panel/CloseButton", "click NGUIRoot/Camera1DesignerUIRootTop/LobbyUpperFunctionList_Panel/GobackButtonGameObject",
                    "click " + Center + "ChallengeStage_Panel/WorldBossButton", "frames 40",
                    "click " + Center + "WorldBossMainFunction_Panel/RewardButton", "frames 20");
                Assert.Contains(rows + "Row001/RankInfoValue3: Rank 10", screen);
                Assert.Contains(rows + "Row001/RewardTips: Gold x5000", screen);
            }
        }
    }
}
