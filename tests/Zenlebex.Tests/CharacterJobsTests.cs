using System.Collections.Generic;
using Xunit;

namespace Zenlebex.Tests
{
    /// <summary>
    /// The character jobs from the lobby's party button: the record's characters 1-5 are the bag's
    /// entries "", 001 ... 004; 1, 2 and 3 are the troop, 4 and 5 level-5 one-stars outside it.
    /// </summary>
    public class CharacterJobsTests
    {
        /// <summary>
        /// Bag, Info and Ok already begin with "click " and serve as commands. Char3D, Message,
        /// Gold and the panel prefixes are bare paths, either matched against screen lines or
        /// prefixed by the caller.
        /// </summary>
        const string C = "NGUIRoot/Camera1DesignerUIRootCenter/";
        const string Bag = "click " + C + "CommonBag_Panel/";
        const string Info = "click " + C + "CharacterInfo_Panel/";
        const string Char3D = C + "Simple3DCharacterInfo_Panel/";
        const string Ok = "click " + C + "ConfirmWindows_Panel/ConfirmButton";
        const string Message = C + "ConfirmWindows_Panel/ContentLabel: ";
        /// <summary>
        /// The trailing ": " makes Gold plus an amount match the label's screen line exactly.
        /// </summary>
        const string Gold = GameRun.Upper + "GoldValueLabel: ";
        const string Enhance = C + "CharacterEnhance_Panel/";
        const string Evolve = C + "CharacterEvolution_Panel/";
        const string Compose = C + "CharacterCompose_Panel/";

        /// <summary>Signs in, opens the party screen and, given an entry, that character's info.</summary>
        static string Party(GameRun run, string entry = null)
        {
            run.GuestLogin("Alice");
            string s = run.Do("click NGUIRoot/Camera1DesignerUIRootBottomLeft/LobbyButtonLeftFunctionList_Panel/PartyButtonGameObject");
            // The entry is appended to "Item", so the empty string picks the plain first entry;
            // null skips opening any info.
            return entry == null ? s : run.Do(Bag + "LoopSV/Grid/Item" + entry + "/Char/OnClickCollider");
        }

        static dynamic Record(GameRun run)
        {
            dynamic game = run.Get("Zenlebex.GameServer.ServerStandIns", "Game");
            // The signed-in player is the first with a non-null Agent; with none, null is returned
            // and the caller fails when it dereferences the result.
            foreach (dynamic p in game.Players) if (p.Agent != null) return p.Record;
            return null;
        }

        static List<uint> CharTypes(GameRun run)
        {
            var types = new List<uint>();
            foreach (dynamic c in Record(run).Chars) types.Add(c.CharTypeID);
            return types;
        }

        [Fact]
        public void J5_ACharacterJoinsTheTroopAndTheTeamAndLobbyShowIt()
        {
            using (var run = new GameRun())
            {
                Party(run);
                // Both team-bonus tips show a title, and the buff list shows the troop's buff
                // icon.
                Assert.Contains(C + "CommonTips_Panel/TopTitle: Fresh Pair", run.Do("click " + C + "TeamInfo_Panel/StarIncreaseTip"));
                Assert.Contains(C + "CommonTips_Panel/TopTitle: Shield Wall", run.Do("click " + C + "TeamInfo_Panel/AbilityIncreaseTip"));
                string s = run.Do("click " + C + "TeamInfo_Panel/TeamBuffListButton");
                Assert.Contains(C + "BuffList_Panel/LoopSV/Grid/Item/Icon1/Icon: 51001011", s);
                // Entry 003 is character 4. Its Team button followed by the second troop icon puts
                // it in that slot, so troop 0 goes from 1, 2, 3 to 1, 4, 3.
                s = run.Do(Bag + "LoopSV/Grid/Item003/Char/OnClickCollider", Info + "TeamButton", "click " + C + "TeamInfo_Panel/Icon1/OnClickCollider");
                Assert.Equal(new ulong[] { 1, 4, 3 }, (ulong[])Record(run).Troops[(byte)0]);
                Assert.Contains(C + "TeamInfo_Panel/Icon1/LevelValue: LV5", s);
                // Thirty frames give the lobby time to draw its character label after going back.
                s = run.Do("click " + GameRun.Upper + "GobackButtonGameObject", "frames 30");
                Assert.Contains("LobbyCharacterInfo_Panel/LVLabel: LV 5", s);
            }
        }

        [Fact]
        public void J6_CharacterInfoShowsStatsAndSkillsAndASkillTip()
        {
            using (var run = new GameRun())
            {
                string s = Party(run, "");
                // Character 1 wears equipment 30000001 and shows ATK 40.
                Assert.Contains(Char3D + "AtkValue: 40", s);
                Assert.Contains(Char3D + "Equip0: 30000001", s);
                s = run.Do("click " + Char3D + "Skill0");
                Assert.Contains(C + "CommonTips_Panel/TopTitle: Whirlwind", s);
            }
        }

        [Fact]
        public void J7_TheBookMasksOnlyTheCharactersNeverOwned()
        {
            using (var run = new GameRun())
            {
                run.GuestLogin("Alice");
                string s = run.Do("click NGUIRoot/Camera1DesignerUIRootBottomLeft/LobbyButtonLeftFunctionList_Panel/BookButtonGameObject");
                string grid = C + "CharacterBook_Panel/LoopSV/Grid/Item";
                Assert.Contains(grid + "002/Icon: 50001013", s);
                Assert.Contains(grid + "002/Mask", s);
                // No plain "Item/Mask" means the first book entry is not masked.
                Assert.DoesNotContain(grid + "/Mask", s);
            }
        }

        [Fact]
        public void J8_EnhanceSpendsTheMaterialAndGoldAndShowsTheSuccess()
        {
            using (var run = new GameRun())
            {
                Party(run, "");
                // Entry 003 is the material for slot Place0. The confirm dialog is accepted, and
                // 400 frames let the request reach the server and come back.
                run.Do(Info + "EnhanceButton", "click " + Enhance + "Place0", Bag + "LoopSV/Grid/Item003/Char/OnClickCollider",
                    "click " + C + "EnhanceMaterial_Panel/CharacterChoiceButtonHandle", "click " + Enhance + "Info/StartIncreaseButtonHandle", Ok, "frames 400");
                string s = run.Do("click " + C + "CharUpgrade_Panel", "frames 100");
                // The character ends at level 1 and gold drops from the starting 5000 to 4900.
                Assert.Contains(C + "EnhanceSuccess_Panel/AfterEnhanceLevelValue: 1", s);
                Assert.Contains(C + "EnhanceSuccess_Panel/AfterHPValue: 315", s);
                Assert.Contains(Gold + "4900", s);
                // The material character is consumed, leaving four of the five.
                Assert.Equal(4, CharTypes(run).Count);
            }
        }

        [Fact]
        public void J9_EvolveMakesTheNextStarCharacterForGoldAndStone()
        {
            using (var run = new GameRun())
            {
                Party(run, "003");
                // Evolving entry 003 costs 1000 gold: 5000 becomes 4000.
                run.Do(Info + "EvolutionButton", "click " + Evolve + "Info/StartIncreaseButtonHandle", Ok, "frames 400");
                string s = run.Do("click " + C + "CharUpgrade_Panel", "frames 100");
                Assert.Contains(C + "EvolutionSuccess_Panel/Star1", s);
                Assert.Contains(Gold + "4000", s);
                // Five characters remain, so evolving changes a character's type rather than
                // consuming one.
                Assert.Equal(new uint[] { 50001011, 51001011, 50001012, 51001011, 50001012 }, CharTypes(run));
                // The record holds exactly one item afterwards.
                Assert.Equal(1, (int)Record(run).Items.Count);
            }
        }

        [Fact]
        public void J10_ComposeTurnsTwoCharactersIntoANewOne()
        {
            using (var run = new GameRun())
            {
                Party(run, "003");
                // The first card in the compose list is taken as the material.
                run.Do(Info + "ComposeButton", "click " + Compose + "LoopSV/Grid/Item/Card/OnClickCollider", "click " + Compose + "StartCompose", Ok, "frames 300");
                // The cutscene is read with Screen alone, without issuing another command.
                Assert.Contains(C + "ComposeCutscene_Panel/Comment: A 2-star Swordsman was born!", run.Screen());
                Assert.Contains(Gold + "4500", run.Do("click " + C + "ComposeCutscene_Panel"));
                // Composing costs 500 gold and turns the five characters into four.
                Assert.Equal(new uint[] { 50001011, 51001011, 50001012, 50001012 }, CharTypes(run));
            }
        }

        [Fact]
        public void J11_EquippingShowsTheEquipmentAndTheNewStats()
        {
            using (var run = new GameRun())
            {
                Party(run, "");
                // In the equip view, entry 001 is the second piece of equipment.
                string s = run.Do(Info + "EquipButton", Bag + "LoopSV/Grid/Item001/Card/OnClickCollider");
                Assert.Contains(C + "EquipPreview_Panel/AddEquipComment: Suit: HP +300, ATK +5%.", s);
                s = run.Do("click " + C + "EquipPreview_Panel/ConfirmButton");
                Assert.Contains(Char3D + "Equip1: 30000002", s);
                // With both pieces worn, HP reaches 650 and ATK goes from 40 to 42.
                Assert.Contains(Char3D + "HpValue: 650", s);
                Assert.Contains(Char3D + "AtkValue: 42", s);
            }
        }

        [Fact]
        public void J12_SellingEquipmentAndAnItemRemovesThemForTheirPrice()
        {
            using (var run = new GameRun())
            {
                Party(run);
                // The worn sword is not offered.
                Assert.DoesNotContain("ConfirmWindows_Panel", run.Do(Bag + "EquipTab", Bag + "LoopSV/Grid/Item/Card/OnClickCollider"));
                string s = run.Do(Bag + "LoopSV/Grid/Item001/Card/OnClickCollider");
                // The equipment sells for 50.
                Assert.Contains(C + "ConfirmWindows_Panel/ConsumeValueLabel: 50", s);
                // Confirms the equipment sale, then sells the first item in the item tab and
                // confirms again.
                s = run.Do(Ok, Bag + "ItemTab", Bag + "LoopSV/Grid/Item/Card/OnClickCollider", Ok);
                // 5000 plus 50 for the equipment plus 100 for the item gives 5150.
                Assert.Contains(Gold + "5150", s);
                Assert.Contains(C + "CommonBag_Panel/LoopSV/Grid/Item/Card/Icon: 20001000", s);
                // One equipment remains: the worn sword, which could not be sold.
                Assert.Equal(1, (int)Record(run).Equips.Count);
            }
        }
        /// <summary>
        /// Each row gives the bag entry, the panel button, that panel's start button and the
        /// refusal text the client shows.
        /// </summary>
        [Theory]
        [InlineData("", "EnhanceButton", "CharacterEnhance_Panel/Info/StartIncreaseButtonHandle", "Choose a material character first.")]
        [InlineData("003", "ComposeButton", "CharacterCompose_Panel/StartCompose", "Choose a material character first.")]
        [InlineData("", "EvolutionButton", "CharacterEvolution_Panel/Info/StartIncreaseButtonHandle", "The character must reach LV 5.")]
        public void StartingWithoutMaterialOrLevelIsRefusedByTheClient(string entry, string button, string start, string message)
        {
            using (var run = new GameRun())
            {
                Party(run, entry);
                string s = run.Do(Info + button, "click " + C + start);
                Assert.Contains(Message + message, s);
                // Unchanged gold and all five characters show the refusal never reached the
                // server.
                Assert.Contains(Gold + "5000", s);
                Assert.Equal(5, CharTypes(run).Count);
            }
        }

        [Fact]
        public void EnhanceCostsTheLevelsMoneyPerMaterialAndIsRefusedWithoutTheGold()
        {
            using (var run = new GameRun())
            {
                Party(run, "");
                // Entries 003 and 004 are both chosen as materials, so the gold shown is 200: the
                // level's 100 for each material.
                string s = run.Do(Info + "EnhanceButton", "click " + Enhance + "Place0", Bag + "LoopSV/Grid/Item003/Char/OnClickCollider",
                    Bag + "LoopSV/Grid/Item004/Char/OnClickCollider", "click " + C + "EnhanceMaterial_Panel/CharacterChoiceButtonHandle");
                // The same card gives double PlusEXP: 100 + 50 passes level 1 (100) toward level 2 (300).
                Assert.Contains(Enhance + "Info/GoldValue: 200", s);
                Assert.Contains(Enhance + "Exp/ValueLabel: [00FF00]50[-] / 200", s);
                object game = run.Get("Zenlebex.GameServer.ServerStandIns", "Game");
                game.GetType().GetMethod("SetGamePoint").Invoke(game, new object[] { 150UL });
                // Ten frames let the new gold reach the client before the start is pressed.
                s = run.Do("frames 10", "click " + Enhance + "Info/StartIncreaseButtonHandle");
                Assert.Contains(Message + "Not enough gold.", s);
                // The refusal leaves all five characters in place.
                Assert.Equal(5, CharTypes(run).Count);
            }
        }

        [Fact]
        public void TheEquipmentTipTakesTheEquipmentOff()
        {
            using (var run = new GameRun())
            {
                Party(run, "");
                // The tip's unarm button removes the sword; ten frames let the change show.
                string s = run.Do("click " + Char3D + "Equip0", "click " + C + "EquipTips_Panel/UnArmButton", "frames 10");
                // Without the sword, ATK falls from 40 to 30.
                Assert.Contains(Char3D + "AtkValue: 30", s);
                Assert.DoesNotContain(Char3D + "Equip0: 30000001", s);
            }
        }

        [Fact]
        public void ATeamBonusRaisesTheStatsOnTopOfEquipmentAndSuit()
        {
            using (var run = new GameRun())
            {
                run.GuestLogin("Alice");
                dynamic c = run.Call("CharacterManager", "GetLocalPlayerCharacter", 1UL);
                // Equipping 1 and 2 matches the stats J11 shows for both pieces.
                c.EquipIDs = new ulong[] { 1, 2 };
                // The seeded troop's stars bonus gives HP +5%, its type bonus DEF +10%.
                Assert.Equal(new[] { 682, 42, 22 }, new int[] { c.MaxHP, c.ATK, c.DEF });
                dynamic bonus = ((dynamic)run.Get("GameNetwork", "LocalPlayer")).NormalBonusAttribute;
                // Adding the bonus again leaves DEF at 22, so it is not counted twice; removing it
                // leaves 20, and 22 is that 20 plus 10%.
                c.AddTeamBonus(bonus);
                Assert.Equal(22, (int)c.DEF);
                c.RemoveTeamBonus(bonus);
                Assert.Equal(20, (int)c.DEF);
            }
        }

        [Fact]
        public void ABenchedCharacterRecoversTwoPercentATickUpToItsFullHP()
        {
            using (var run = new GameRun())
            {
                run.GuestLogin("Alice");
                dynamic c = run.Call("CharacterManager", "GetLocalPlayerCharacter", 1UL);
                // The enhancements are zeroed so that max HP is exactly BaseMaxHP, 1000.
                c.HPEnhancedCon = 0;
                c.HPEnhancedPer = 0;
                c.BaseMaxHP = 1000;
                c.HP = 960;
                // Two percent of 1000 is 20: 960 becomes 980, then 1000, which is full and the
                // cap.
                c.Recover();
                Assert.Equal(980, (int)c.HP);
                c.Recover();
                Assert.Equal(1000, (int)c.HP);
            }
        }
    }
}
