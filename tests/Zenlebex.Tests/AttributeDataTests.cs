/*
 * Checks that the attribute tables load cleanly and agree with one another. The first test loads
 * every table through DataUtility with an ErrorLog installed as the logger. It then finds each
 * table's Data property by reflection and checks the IDs one table names against the tables that
 * should hold them. The second test loads only the ServerError and SystemMessage tables and checks
 * which lookup supplies each error text. The third feeds an inline table with a repeated key and
 * checks what is kept, what a miss returns and how many errors are logged.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.AttributeDatas;

namespace Zenlebex.Tests
{
    [Collection("Tables")]
    public class AttributeDataTests
    {
        [Fact]
        public void EveryTableLoadsFromItsFileAndTheTablesAgree()
        {
            // Every error reported during the load lands in this log, which must stay empty; the
            // logger is set back to null afterwards so nothing later writes into it.
            var log = new ErrorLog();
            CommonLogger.SetLogger(log);
            DataUtility.LoadAllAttributes(new TestFileLoader());
            CommonLogger.SetLogger(null);
            Assert.Empty(log.Errors);

            // _tables pairs each table's name with its load action. Reading it by reflection makes
            // the check cover every registered table without naming any here.
            var tables = (Tuple<string, Action<Stream>>[])typeof(DataUtility)
                .GetField("_tables", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (var table in tables)
            {
                // The class that declares the load method is taken to be the table class, and its
                // static Data property is counted through ICollection. If a table class had no
                // Data property, GetProperty would return null and the test would throw rather
                // than fail an assertion.
                var rows = (ICollection)table.Item2.Method.DeclaringType.GetProperty("Data").GetValue(null);
                // The node definitions are kept in NodeDef instead of Data.
                Assert.True(rows.Count > 0 || table.Item1 == "BehaviorNodeDef", table.Item1 + " is empty");
            }
            Assert.NotEmpty(BehaviorNodeDefData.NodeDef.Nodes);

            // Every character needs a status row under the same UID and a Skill0 that resolves to
            // a skill.
            foreach (var c in CharactersAttributeData.Data.Values)
            {
                Assert.True(CharacterStatusAttributeData.Data.ContainsKey(c.UID));
                Assert.NotNull(SkillAttributeData.GetSkillAttribute(c.Skill0));
            }
            // An ID counts as known if it is an item, an equipment or a character, since mall,
            // lottery and loot rows are all checked against the same three tables.
            Func<uint, bool> known = id => ItemAttributeData.HasItem(id) || EquipAttributeData.Data.ContainsKey(id)
                || CharactersAttributeData.Data.ContainsKey(id);
            Assert.All(ItemMallAttributeData.Data.Values, m => Assert.True(known(m.ItemTypeID)));
            Assert.All(LotteryAttributeData.Data.Values, l => Assert.True(known(l.ItemTypeID)));
            Assert.All(LootAttributeData.Data.Values, l => Assert.True(known(l.ItemTypeID)));
            foreach (var level in LevelModeAttributeData.Data.Values)
            {
                // Only the first scene index of each level is checked.
                Assert.True(SceneDataAttributeData.Data.ContainsKey(level.SceneIndexs[0]));
                // The endless challenge's boss is a character; the other levels name mobs.
                Assert.All(level.MobCharIDs, m => Assert.True(level.GameMode == 3
                    ? CharactersAttributeData.Data.ContainsKey(uint.Parse(m)) : MobsAttributeData.GetMobsAttribute(uint.Parse(m)) != null));
            }
            // Every ChatType value, with none excluded, must have non-empty chat text.
            Assert.All(Enum.GetValues(typeof(ChatType)).Cast<ChatType>(), t => Assert.NotEmpty(ChatAttributeData.GetChatMessage(t)));
            // None is skipped; each other marquee type is formatted with three filler arguments
            // and must still give non-empty text.
            Assert.All(Enum.GetValues(typeof(MarqueeTypes)).Cast<MarqueeTypes>().Where(t => t != MarqueeTypes.None),
                t => Assert.NotEmpty(MarqueeAttributeData.GetMarqueeMessage(t, "a", "b", "c")));
        }

        [Fact]
        public void ErrorTextComesFromTheTablesBeforeTheBuiltInOnes()
        {
            var loader = new TestFileLoader();
            // Only these two tables are loaded, from the same test files the full load reads.
            ServerErrorAttributeData.Load(loader.GetStream("TextAssets/Attribute/ServerError"));
            SystemMessageAttributeData.Load(loader.GetStream("TextAssets/Attribute/SystemMessage"));
            string msg;

            // The placeholders {0} and {1} come back unfilled; formatting is left to the caller.
            Assert.True(SystemErrorMessage.TryGetServerErrorMsg(SystemError.ErrMallNotEnoughGamePoint, out msg));
            Assert.Equal("Not enough gold: you have {0}, it costs {1}.", msg);
            Assert.True(SystemErrorMessage.TryGetServerErrorMsg(SystemError.ErrNetworkDisconnect, out msg));
            Assert.Equal("Network Disconnect!", msg);
            // CONNECT_ERROR has no server error text, yet the system message lookup does supply
            // one.
            Assert.False(SystemErrorMessage.TryGetServerErrorMsg(SystemError.CONNECT_ERROR, out msg));
            Assert.True(SystemErrorMessage.TryGetSystemMessage(SystemError.CONNECT_ERROR, out msg));
            Assert.Equal("Cannot connect to the server. Try again?", msg);
        }

        [Fact]
        public void RepeatedParameterKeepsTheFirstRowAndAMissingOneIsNull()
        {
            var log = new ErrorLog();
            CommonLogger.SetLogger(log);
            // Both rows share Type 3. The expected outcome is one entry holding the first row's
            // Parameter1 of 20, not the later 99.
            ParameterAttributeData.Load(new MemoryStream(Encoding.UTF8.GetBytes(
                "<P><d><Type>3</Type><Parameter1>20</Parameter1></d><d><Type>3</Type><Parameter1>99</Parameter1></d></P>")));
            // Type 31 is looked up while the log is still installed, so anything this miss reports
            // counts toward the two errors expected at the end.
            bool missing = ParameterAttributeData.TryGetParameterAttribute(31, out var absent);
            CommonLogger.SetLogger(null);

            // This lookup runs after the logger is cleared, so it adds nothing to the log.
            Assert.True(ParameterAttributeData.TryGetParameterAttribute(3, out var param));
            Assert.Equal(20, param.Parameter1);
            Assert.Single(ParameterAttributeData.Data);
            Assert.False(missing);
            Assert.Null(absent);
            Assert.Equal(2, log.Errors.Count);
        }
    }
}
