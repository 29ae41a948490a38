/*
 * Plays the adventure stages end to end through GameRun, checking the screen text and the server
 * record, then tests the underlying battle rules directly. PvEJobsTests signs a guest in,
 * optionally marks levels cleared on the server record, and opens the stage list. From there it
 * drives preparation, partner choice, battle, revival, sweep and pause through clicks, taps, NFC
 * commands and frame runs, with Until polling for expected text. Field state such as mob counts,
 * the boss and the stage follower is read through SpawnManager, StageManager and GameNetwork.
 * PvERulesTests builds bare Characters and BulletCommon shots to check damage, criticals and which
 * attacker AggroManager makes a mob target.
 */
using UnityEngine;
using Xunit;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

namespace Zenlebex.Tests
{
    public class PvEJobsTests
    {
        const string C = "NGUIRoot/Camera1DesignerUIRootCenter/";
        const string Stages = C + "StageSelect_Panel/LoopSV/Grid/";
        const string Prep = C + "StagePrepare_Panel/";
        const string Partner = C + "PVEPartnerList_Panel/";
        const string Confirm = C + "ConfirmWindows_Panel/";
        const string Result = C + "PVEResult_Panel/";
        const string Revive = C + "PVEResurrection_Panel/";
        /// <summary>
        /// The hero portrait bar; Battle treats its appearance on screen as the sign that the fight
        /// has begun.
        /// </summary>
        const string Heroes = "NGUIRoot/Camera1DesignerUIRootBottomRight/InGameTopLeft_Panel/";
        const string Upper = GameRun.Upper;

        /// <summary>The server's player signed in (its Record and Agent).</summary>
        static dynamic Player(GameRun run)
        {
            // Returns the first player that has an agent, which is the signed-in guest, or null.
            foreach (dynamic p in ((dynamic)run.Get("Zenlebex.GameServer.ServerStandIns", "Game")).Players)
                if (p.Agent != null) return p;
            return null;
        }

        static dynamic Record(GameRun run) { return Player(run).Record; }

        /// <summary>Signs a guest in and opens the stage list; cleared levels the record gets first.</summary>
        static string StageList(GameRun run, params int[] cleared)
        {
            run.GuestLogin("Alice");
            // Copies level 1's entry into each given key, so those levels count as cleared before
            // the list is built; StageList(run, 2) is what lets Stage002 be entered.
            foreach (int level in cleared) Record(run).Levels[level] = Record(run).Levels[1];
            return run.Do("click NGUIRoot/Camera1DesignerUIRootBottomRight/LobbyStageFunctionList_Panel/AdventureButtonGameObject", "frames 30");
        }

        /// <summary>Runs frames until the screen shows the text (or gives up).</summary>
        static string Until(GameRun run, string text)
        {
            string s = run.Screen();
            // Gives up after 60 rounds of 30 frames (1800 frames) and returns the last screen
            // either way, so callers must assert on what comes back.
            for (int i = 0; i < 60 && !s.Contains(text); i++) s = run.Do("frames 30");
            return s;
        }

        static int Mobs(GameRun run) { return (int)run.Get("SpawnManager", "CountMobs"); }

        /// <summary>Gives the second stage's boss more HP than the team can take, so that the team falls.</summary>
        static void UnbeatableBoss(GameRun run)
        {
            // Exactly one mob must be on the field when this is called.
            Assert.Equal(1, Mobs(run));
            dynamic boss = ((dynamic)run.Get("SpawnManager", "Instance")).Boss;
            // HP is a separate value from BaseMaxHP, so both are set to 100000.
            boss.BaseMaxHP = 100000;
            boss.HP = 100000;
        }

        /// <summary>The mobs on the field, by ID.</summary>
        static System.Collections.IDictionary SpawnedMobs(GameRun run)
        {
            // SpawnMobs is a private instance field, so it is read by reflection; its keys are the
            // mob IDs.
            var field = run.Type("SpawnManager").GetField("SpawnMobs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return (System.Collections.IDictionary)field.GetValue(run.Get("SpawnManager", "Instance"));
        }

        /// <summary>From the stage list into the battle of the entry (Stage, Stage001, ...), without a partner.</summary>
        static string Battle(GameRun run, string entry)
        {
            // Pressing StartButton on the partner list without choosing anyone starts the stage
            // alone.
            run.Do("click " + Stages + entry + "/EnterButton", "frames 30", "click " + Prep + "StartButton", "frames 30", "click " + Partner + "StartButton");
            return Until(run, Heroes);
        }

        [Fact]
        public void J27_TheStageListShowsTheClearedStageTheNextOneAndALockedOne()
        {
            using (var run = new GameRun())
            {
                string s = StageList(run);
                Assert.Contains(Stages + "Stage/LevelProgressLabel: 1-1", s);
                Assert.Contains(Stages + "Stage/BestTimeLabel: 00:01:35", s);
                Assert.DoesNotContain(Stages + "Stage/LockMask", s);
                Assert.Contains(Stages + "Stage001/NewMark: New", s);
                Assert.Contains(Stages + "Stage001/BestTimeLabel: 00:00:00", s);
                // Two entries past the cleared stage, the stage is locked and has no enter button.
                Assert.Contains(Stages + "Stage002/LockMask: Lock", s);
                Assert.DoesNotContain(Stages + "Stage002/EnterButton", s);
            }
        }

        [Fact]
        public void J28_ASweepOfAClearedStageSpendsATicketAndShowsItsLoot_WithoutTicketOrClearItIsRefused()
        {
            using (var run = new GameRun())
            {
                StageList(run);
                // The pass ticket button sweeps a cleared stage; the confirm window names the
                // stage and its cost of one ticket.
                string s = run.Do("click " + Stages + "Stage/PassTicketButton");
                Assert.Contains(Confirm + "ContentLabel: 1-1", s);
                Assert.Contains(Confirm + "ConsumeValueLabel: 1", s);
                s = run.Do("click " + Confirm + "ConfirmButton", "frames 20");
                Assert.Contains(Result + "RewardList/Grid/Row/rewardName_DynamicLabel: Gold", s);
                Assert.Contains(Result + "MedalSprite: Pic_Medal_Success", s);
                // The sweep also spends energy, from 20 down to 15.
                Assert.Contains(Upper + "ActionPointValueLabel: 15/20", s);

                // A second sweep of the same stage is refused for want of tickets.
                s = run.Do("click " + Result + "ConfirmButtonGameObject", "click " + Stages + "Stage/PassTicketButton", "click " + Confirm + "ConfirmButton", "frames 20");
                Assert.Contains(Confirm + "ContentLabel: Not enough pass tickets.", s);
                // Stage001 is not cleared, so it cannot be swept, and energy stays at 15 after
                // both refusals.
                s = run.Do("click " + Confirm + "ConfirmButton", "click " + Stages + "Stage001/PassTicketButton", "click " + Confirm + "ConfirmButton", "frames 20");
                Assert.Contains(Confirm + "ContentLabel: Clear the stage before sweeping it.", s);
                Assert.Contains(Upper + "ActionPointValueLabel: 15/20", s);
            }
        }

        [Fact]
        public void J29_APrepBuffIsBoughtTheRandomBuffRefreshesAndAPartnerIsChosen()
        {
            using (var run = new GameRun())
            {
                StageList(run);
                string s = run.Do("click " + Stages + "Stage001/EnterButton", "frames 30");
                Assert.Contains(Prep + "Buff0/Price: 500", s);
                Assert.Contains(Prep + "CostEnergyLabel: 5", s);
                Assert.DoesNotContain(Prep + "Buff0/Selected", s);
                // Selecting the 500-gold buff marks it Selected; the charge for it comes only when
                // the stage starts.
                Assert.Contains(Prep + "Buff0/Selected: Selected", run.Do("click " + Prep + "Buff0/OnClickCollider"));

                s = run.Do("click " + Prep + "RefreshRandomBuffButton");
                // Rerolling the random buff costs 1000 gold.
                Assert.Contains(Confirm + "ConsumeValueLabel: 1000", s);
                s = run.Do("click " + Confirm + "ConfirmButton", "frames 20");
                // The reroll puts one of two buffs into Buff3, and that buff is selected at once.
                Assert.Matches("Buff3/CardIcon: 2000100[12]", s);
                Assert.Contains(Prep + "Buff3/Selected: Selected", s);
                Assert.Contains(Upper + "GoldValueLabel: 4000", s);

                // Start on the prep panel first opens the partner list.
                s = run.Do("click " + Prep + "StartButton", "frames 30");
                Assert.Contains(Partner + "LoopSV/Grid/Partner/PlayerName: Aria", s);
                s = run.Do("click " + Partner + "LoopSV/Grid/Partner/ChoiceButton");
                // Choosing a partner turns its button into Leave, which drops the partner again.
                Assert.Contains(Partner + "LoopSV/Grid/Partner/ChoiceButton: Btn_Leave", s);
                Assert.Contains(Partner + "LoopSV/Grid/Partner/ChoiceTitle: Leave", s);
                // The stage starts with the partner at its side and the bought buff paid for.
                run.Do("click " + Partner + "StartButton");
                Until(run, Heroes);
                Assert.NotNull(((dynamic)run.Get("StageManager", "Instance")).ClientFollower);
                // 4000 after the reroll, less the 500 for Buff0, gives 3500, so the buff is
                // charged when the stage starts.
                Assert.Equal(3500UL, (ulong)Record(run).GamePoint);
            }
        }

        [Fact]
        public void ARandomBuffWithoutTheGoldAndAStageWithoutTheEnergyAreRefused()
        {
            using (var run = new GameRun())
            {
                StageList(run);
                // Gold 999 is one below the 1000 reroll and energy 4 is one below the stage's 5;
                // SendProps pushes the changed values to the client.
                Record(run).GamePoint = 999UL;
                Record(run).Energy = 4U;
                Player(run).Agent.SendProps();
                string s = run.Do("click " + Stages + "Stage001/EnterButton", "frames 30", "click " + Prep + "RefreshRandomBuffButton", "click " + Confirm + "ConfirmButton", "frames 20");
                Assert.Contains(Confirm + "ContentLabel: Not enough gold for the buff.", s);
                s = run.Do("click " + Confirm + "ConfirmButton", "click " + Prep + "StartButton", "frames 20");
                Assert.Contains(Confirm + "ContentLabel: Not enough energy. Buy some?", s);
                // The energy refusal keeps the partner list from opening.
                Assert.DoesNotContain("PVEPartnerList_Panel", s);
            }
        }

        [Fact]
        public void J30_TheTeamBeatsBothWavesReachesTheGoalBeatsTheBossAndTheStageIsCleared_AndFightsAgainInTheNextBattle()
        {
            using (var run = new GameRun())
            {
                StageList(run);
                string s = Battle(run, "Stage001");
                Assert.Contains(Heroes + "Char0/Card/CharacterPhotoSprite: 50001011", s);
                Assert.Contains(Heroes + "Char2/HP/ValueLabel: 472", s);
                // The first wave has two mobs.
                Assert.Equal(2, Mobs(run));
                // A tap on a mob makes it the team's target; the team fights on by itself.
                run.Do("tap Mob/60000001");
                dynamic tapped = ((dynamic)run.Call("UnityEngine.GameObject", "Find", "Mob/60000001")).GetComponent("MobComponent").Mob;
                // The team's target is the very mob object behind the tapped GameObject.
                Assert.Same(tapped, ((dynamic)run.Get("GameNetwork", "PVETeam")).TeamTarget);
                // The second wave's mob comes 2 s in; all three must fall.
                var seen = new System.Collections.Generic.HashSet<uint>();
                // Runs until three distinct mob IDs have been seen and none is left, for at most
                // 300 rounds of 10 frames. Counting mobs alone could reach zero after the first
                // wave, before the second wave's mob appears.
                for (int i = 0; i < 300 && (seen.Count < 3 || Mobs(run) > 0); i++)
                {
                    foreach (uint id in SpawnedMobs(run).Keys) seen.Add(id);
                    run.Do("frames 10");
                }
                Assert.Equal(3, seen.Count);
                Assert.Equal(0, Mobs(run));
                // The goal opens when the waves are gone: a tap walks the team there, on to the boss.
                run.Do("tap Default/Goal Point", "frames 90");
                // Reaching the goal brings out the boss as the only mob.
                Assert.Equal(1, Mobs(run));
                Until(run, "PVEDrawingBox_Panel");
                s = run.Do("click " + C + "PVEDrawingBox_Panel/TouchArea");
                Assert.Contains(Result + "MedalSprite: Pic_Medal_Success", s);
                Assert.Contains(Result + "ObtainGoldLabel: 45", s);
                Assert.Contains(Result + "C0/Exp: 80%", s);
                Assert.Contains(Result + "RewardItemNameLabel: Gold", s);
                run.Do("click " + Result + "ConfirmButtonGameObject");
                s = Until(run, "StageSelect_Panel");
                // Clearing Stage001 unlocks Stage002, and the server record gains level 2.
                Assert.DoesNotContain(Stages + "Stage002/LockMask", s);
                Assert.True(Record(run).Levels.ContainsKey(2));
                // The team fights again in the next battle after a won one.
                Battle(run, "Stage001");
                // A second battle again starts with two first-wave mobs, and all of them fall
                // within 300 rounds.
                Assert.Equal(2, Mobs(run));
                for (int i = 0; i < 300 && Mobs(run) > 0; i++) run.Do("frames 10");
                Assert.Equal(0, Mobs(run));
            }
        }

        [Fact]
        public void J31_AFallenTeamIsOfferedARevival_ConfirmingSpendsGemsAndGoesOn_DecliningEndsTheStageFailed()
        {
            using (var run = new GameRun())
            {
                // Marking level 2 cleared makes Stage002 playable; its boss is then made
                // unbeatable.
                StageList(run, 2);
                Battle(run, "Stage002");
                UnbeatableBoss(run);
                string s = Until(run, Revive);
                // The revival panel shows 100 gems held and 5 needed.
                Assert.Contains(Revive + "MallPoint_Label: 100", s);
                Assert.Contains(Revive + "NeedMallPoint_Label: 5", s);
                s = run.Do("click " + Revive + "ConfirmSuccess_JellyButton");
                Assert.DoesNotContain(Revive, s);
                // After the revival no hero's HP label reads 0.
                Assert.DoesNotMatch("HP/ValueLabel: 0\\n", s);
                // 100 - 5 = 95 gems remain on the server after the revival.
                Assert.Equal(95UL, (ulong)Record(run).MallPoint);
                // Falling again, the team declines: the stage ends failed and nothing is cleared.
                Assert.Contains(Revive, Until(run, Revive));
                s = run.Do("click " + Revive + "Cancel_JellyButton", "frames 30");
                Assert.Contains(Result + "MedalSprite: Pic_Medal_Failure", s);
                Assert.DoesNotContain(Result + "NextButtonGameObject", s);
                // Clearing Stage002 would add level 3, so its absence shows that nothing was
                // cleared.
                Assert.False(Record(run).Levels.ContainsKey(3));
            }
        }

        [Fact]
        public void ARevivalTheServerRefusesEndsTheStageFailed()
        {
            using (var run = new GameRun())
            {
                StageList(run, 2);
                Battle(run, "Stage002");
                UnbeatableBoss(run);
                Until(run, Revive);
                // The gems were spent elsewhere; the panel still shows the 100 it last heard of.
                Record(run).MallPoint = 0UL;
                // The server now refuses the revival, and the stage ends failed instead of going
                // on.
                string s = run.Do("click " + Revive + "ConfirmSuccess_JellyButton", "frames 30");
                Assert.Contains(Result + "MedalSprite: Pic_Medal_Failure", s);
                Assert.False(Record(run).Levels.ContainsKey(3));
            }
        }

        [Fact]
        public void AFullTeamBeatsTheBossOfTheSecondStage()
        {
            using (var run = new GameRun())
            {
                StageList(run, 2);
                Battle(run, "Stage002");
                // Without UnbeatableBoss the team wins and reaches the drawing box, with no
                // revival offered and no mob left.
                string s = Until(run, "PVEDrawingBox_Panel");
                Assert.DoesNotContain(Revive, s);
                Assert.Contains(C + "PVEDrawingBox_Panel", s);
                Assert.Equal(0, Mobs(run));
            }
        }

        [Fact]
        public void J25_TheGuardianCardCallsTheGuardianIntoTheStage_ItsSkillCardFires_TakenOffTheGuardianLeaves()
        {
            using (var run = new GameRun())
            {
                StageList(run);
                Battle(run, "Stage");
                dynamic stage = run.Get("StageManager", "Instance");
                // Each nfc command presents a tag ID, and this one opens the guardian panel.
                Assert.Contains("panel NGUIRoot/Camera1FocusUIRootCenter/NFCGuardian_Panel\n", run.Do("nfc 04A1B2C3", "frames 10"));
                run.Do("frames 40");
                // After 40 more frames the guardian is the stage's client follower, with character
                // UID 50001013.
                Assert.Equal(50001013u, (uint)stage.ClientFollower.CharacterAttribute.UID);
                run.Do("nfc 04D5E6F7", "frames 30");
                // A second tag fires the guardian's skill 1002, which then has a cooldown above
                // zero.
                Assert.True(stage.ClientFollower.GetSkillCDTime(1002).CD > 0f);
                // nfc without an ID takes the card away, and the follower is gone.
                run.Do("nfc", "frames 20");
                Assert.Null(stage.ClientFollower);
            }
        }

        /// <summary>The seconds of cool-down the first hero's portrait counts down.</summary>
        static int Cd(string screen)
        {
            // 15 is the length of "Char0/CDLabel: ", and the number runs to the next newline; for
            // example, "Char0/CDLabel: 7\n" gives 7.
            int i = screen.IndexOf("Char0/CDLabel: ") + 15;
            return int.Parse(screen.Substring(i, screen.IndexOf('\n', i) - i));
        }

        [Fact]
        public void J32_AHeroPortraitFiresItsSkillWithItsCooldown_AndPauseQuitsTheStage()
        {
            using (var run = new GameRun())
            {
                StageList(run, 2);
                Battle(run, "Stage002");
                // Lets the battle run, targets a mob, then clicks the first hero's portrait to
                // fire its skill.
                run.Do("frames 30", "tap Mob/60000004", "click " + Heroes + "Char0");
                string s = Until(run, Heroes + "Char0/CDLabel");
                // Only the first hero shows a cooldown, between 1 and 8 seconds.
                Assert.Matches("Char0/CDLabel: [1-8]\\n", s);
                Assert.DoesNotContain(Heroes + "Char1/CDLabel", s);
                // Clicked again within its cool-down, the skill does not start over.
                Assert.InRange(Cd(run.Do("click " + Heroes + "Char0")), 1, Cd(s));
                s = run.Do("click NGUIRoot/Camera1DesignerUIRootTopRight/InGameTopRight_Panel/PauseButtonGameObject");
                Assert.Contains(Confirm + "TitleLabel: Paused", s);
                // Pausing stops game time by setting timeScale to 0.
                Assert.Equal(0f, (float)run.Get("UnityEngine.Time", "timeScale"));
                // Confirming the pause dialog quits the stage, which then ends failed.
                s = run.Do("click " + Confirm + "ConfirmButton", "frames 30");
                Assert.Contains(Result + "MedalSprite: Pic_Medal_Failure", s);
            }
        }
    }

    /// <summary>The battle rules under the stage: damage with its critical roll, and whom a mob goes for.</summary>
    [Collection("Tables")]
    public class PvERulesTests
    {
        /// <summary>A normal attack (skill 1001, bullet 1) from the attacker.</summary>
        static BulletCommon Shot(Character from)
        {
            // The skill and bullet tables are loaded before each shot is built, so SetAttribute
            // can find bullet 1 for skill 1001.
            var loader = new TestFileLoader();
            SkillAttributeData.Load(loader.GetStream("TextAssets/Attribute/Skill"));
            BulletsAttributeData.Load(loader.GetStream("TextAssets/Attribute/Bullets"));
            var b = new BulletCommon { Spawner = from, SkillID = 1001 };
            b.SetAttribute(1);
            return b;
        }

        static Character At(int camp, int atk, float x)
        {
            // Every character has 1000 HP, DEF 20 and a sight of 10; only camp, ATK and x differ.
            var c = new Character { Camp = camp, BaseATK = atk, BaseMaxHP = 1000, BaseDEF = 20, VisualRange = 10, Position = new Vector3(x, 0, 0) };
            c.HP = 1000;
            return c;
        }

        [Fact]
        public void AHitDealsAtkTimesTheSkillRateLessDef_ACriticalAddsItsDamage_AndAtLeastOnePointGoesThrough()
        {
            EngineLoop.Reset();
            Character target = At(2, 0, 0), attacker = At(1, 100, 3);
            bool critical = true;
            // The handler records the critical flag of each hurt, and starting it at true shows
            // that the first hit really reported false.
            target.OnHurtHandler += (hp, effect, crit) => critical = crit;
            target.OnHit(Shot(attacker));
            // ATK 100 against DEF 20 takes 80 points.
            Assert.Equal(920, target.HP);
            Assert.False(critical);
            attacker.BaseCriRate = 1;
            attacker.BaseCriDamage = 0.5f;
            target.OnHit(Shot(attacker));
            // A certain critical with CriDamage 0.5 takes 130 points instead of 80 (920 - 790).
            Assert.Equal(790, target.HP);
            Assert.True(critical);
            target.OnHit(Shot(At(1, 5, 3)));
            // ATK 5 is below DEF 20, yet one point still goes through.
            Assert.Equal(789, target.HP);
        }

        [Fact]
        public void AMobGoesForWhoComesInSight_ThenForWhoHurtItMost_EvenFromOutOfSight()
        {
            EngineLoop.Reset();
            AggroManager.Instance.InitCampData();
            AggroManager.Instance.ClearAllAggro();
            // The mob (camp 2) stands at x 0; near at 3 and far at 8 are within its sight of 10,
            // while away at 20 is not.
            Character mob = At(2, 0, 0), near = At(1, 30, 3), far = At(1, 200, 8), away = At(1, 500, 20);
            foreach (Character c in new[] { mob, near, far, away }) AggroManager.Instance.AddActorInStage(c);
            AggroManager.Instance.Update(0.1f);
            // Both near and far are in sight, and the nearer one becomes the target.
            Assert.Same(near, mob.Target);
            mob.OnHit(Shot(far));
            AggroManager.Instance.Update(0.1f);
            // far's hit with ATK 200 outweighs near, which has not hurt the mob, so the target
            // switches.
            Assert.Same(far, mob.Target);
            mob.OnHit(Shot(away));
            mob.OnHit(Shot(near));
            AggroManager.Instance.Update(0.1f);
            // away's ATK 500 hit is the largest, so the mob turns to it even though it stands out
            // of sight.
            Assert.Same(away, mob.Target);
            // AggroManager.Instance is shared beyond this test, so its aggro is cleared at the
            // end.
            AggroManager.Instance.ClearAllAggro();
        }
    }
}
