/*
 * Checks how equipment and suit bonuses are summed from loaded attribute tables, using a test
 * subclass of ItemSystemManager that is installed once as the shared singleton. Each test first
 * replaces the equipment list through Set, then calls the static lookups, which work through
 * ItemSystemManager.Instance. RefreshEquips is overridden to count calls instead of refreshing.
 */
using System.IO;
using System.Text;
using Xunit;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

namespace Zenlebex.Tests
{
    /// <summary>
    /// xUnit does not run tests of the "Tables" collection in parallel with each other, which
    /// matters because they load shared static tables and singletons.
    /// </summary>
    [Collection("Tables")]
    public class ItemSystemTests
    {
        class Items : ItemSystemManager
        {
            public int Refreshes;

            /// <summary>
            /// Both collections are cleared before refilling, so no equipment from an earlier test
            /// remains; ready sets both init flags, and false leaves the items marked as not
            /// loaded.
            /// </summary>
            public void Set(bool ready, params EquipInfoData[] equips)
            {
                _equipItems.Clear();
                _equips.Clear();
                foreach (var e in equips)
                {
                    var item = new EquipItem(e);
                    _equipItems[e.EquipID] = item;
                    _equips.Add(item);
                }
                _isEquipInit = _isItemInit = ready;
            }

            /// <summary>
            /// Counting instead of refreshing lets the second test check that a lookup on unloaded
            /// items asked for exactly one refresh.
            /// </summary>
            protected override void RefreshEquips(System.Action callback)
            {
                Refreshes++;
            }
        }

        /// <summary>
        /// Static, so Init runs once for the class and every test shares this one instance.
        /// </summary>
        static readonly Items Sys = Install();

        static Items Install()
        {
            ItemSystemManager.Init(new Items());
            return (Items)ItemSystemManager.Instance;
        }

        static Stream Xml(string s)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(s));
        }

        static EquipInfoData Equip(ulong id, uint type)
        {
            return new EquipInfoData { EquipID = id, EquipTypeID = type };
        }

        [Fact]
        public void EquipAndSuitAbilitiesAddUp()
        {
            EquipAttributeData.Load(Xml("<E><R><UID>11</UID><HP>100</HP><ATK>10</ATK><SUIT_ID>1</SUIT_ID></R>"
                + "<R><UID>12</UID><HP>50</HP><SUIT_ID>1</SUIT_ID></R><R><UID>13</UID><DEF>7</DEF><SUIT_ID>2</SUIT_ID></R></E>"));
            SuitAttributeData.Load(Xml("<S><R><ID>1</ID><Suit2_buff>21</Suit2_buff><Suit3_buff>22</Suit3_buff><Suit4_buff>23</Suit4_buff></R>"
                + "<R><ID>2</ID><Suit2_buff>24</Suit2_buff></R></S>"));
            BuffsAttributeData.Load(Xml("<B><R><UID>21</UID><HPAdd>300</HPAdd></R><R><UID>22</UID><ATKPlus>500</ATKPlus><SPDPlus>0.5</SPDPlus></R>"
                + "<R><UID>23</UID><HPAdd>9999</HPAdd></R><R><UID>24</UID><DEFAdd>9999</DEFAdd></R></B>"));
            // Equip IDs map to type IDs: 1 to 11, 2 and 3 to 12, and 4 to 13.
            Sys.Set(true, Equip(1, 11), Equip(2, 12), Equip(3, 12), Equip(4, 13));
            // The trailing 0 matches no equip and must add nothing.
            ulong[] worn = { 1, 2, 3, 4, 0 };

            var equip = ItemSystemManager.GetEquipAbilitys(worn);
            // HP is 100 + 50 + 50 = 200 from the one type-11 and two type-12 pieces; ATK 10 comes
            // from type 11 and DEF 7 from type 13.
            Assert.Equal(new[] { 200, 10, 7 }, new[] { equip.HPEnhancedCon, equip.ATKEnhancedCon, equip.DEFEnhancedCon });
            // Three pieces of suit 1 grant its 2- and 3-piece buffs; one piece of suit 2 grants none.
            var suit = ItemSystemManager.GetSuitAbilitys(worn);
            // Buffs 21 and 22 give HP 300, ATK 500 and speed 0.5, while buff 23 (four pieces) and
            // buff 24 (suit 2's two pieces) stay out, so neither 9999 may appear.
            Assert.Equal(new[] { 300, 500, 0 }, new[] { suit.HPEnhancedCon, suit.ATKEnhancedPer, suit.DEFEnhancedCon });
            Assert.Equal(0.5f, suit.Speed);
        }

        [Fact]
        public void ItemsNotLoadedGiveNothingAndAskForARefresh()
        {
            Sys.Set(false, Equip(1, 11));
            int before = Sys.Refreshes;
            // With ready false the lookup returns zero bonuses and also triggers a refresh.
            Assert.Equal(0, ItemSystemManager.GetEquipAbilitys(new ulong[] { 1 }).HPEnhancedCon);
            Assert.Equal(before + 1, Sys.Refreshes);
        }
    }
}
