/*
 * Fills every attribute table from its file. The list of name and loader pairs gives each table
 * with the Load method of its row type. LoadAllAttributes walks that list in order, opens the
 * prefix plus the name through an IFileLoader, and hands the stream to that Load, which empties
 * the table before parsing. The parameterless overload uses the client's loader, while the other
 * lets a caller pass its own, so the same list serves any host.
 */
using System;
using System.IO;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.AttributeDatas;

namespace Zenlebex.Framework
{
    /// <summary>
    /// Loads the attribute tables, each from its XML file "TextAssets/Attribute/&lt;Table&gt;".
    /// </summary>
    public static class DataUtility
    {
        /// <summary>
        /// The table name is joined straight to this prefix, so the trailing slash is needed; no
        /// file extension is added.
        /// </summary>
        public const string AttributePath = "TextAssets/Attribute/";

        /// <summary>
        /// Every table with its file name. A table whose file is missing or unreadable stays empty
        /// and the error is logged, so one bad file does not stop the others.
        /// </summary>
        private static readonly Tuple<string, Action<Stream>>[] _tables = new Tuple<string, Action<Stream>>[]
        {
            Table("AIBehavior", AIBehaviorData.Load),
            Table("BehaviorNodeDef", BehaviorNodeDefData.Load),
            Table("Buffs", BuffsAttributeData.Load),
            Table("Bullets", BulletsAttributeData.Load),
            Table("CharacterLevel", CharacterLevelAttributeData.Load),
            Table("CharacterPattern", CharacterPatternAttributeData.Load),
            Table("CharacterStatus", CharacterStatusAttributeData.Load),
            Table("Characters", CharactersAttributeData.Load),
            Table("Chat", ChatAttributeData.Load),
            Table("Collision", CollisionAttributeData.Load),
            Table("Compose", ComposeAttributeData.Load),
            Table("Conversation", ConversationAttributeData.Load),
            Table("EffectList", EffectListAttributeData.Load),
            Table("Equip", EquipAttributeData.Load),
            Table("Evolution", EvolutionAttributeData.Load),
            Table("ForbiddenWord", ForbiddenWordAttributeData.Load),
            Table("Function", FunctionAttributeData.Load),
            Table("ICReward", ICRewardAttributeData.Load),
            Table("Item", ItemAttributeData.Load),
            Table("ItemMall", ItemMallAttributeData.Load),
            Table("LevelMode", LevelModeAttributeData.Load),
            Table("Loading", LoadingAttributeData.Load),
            Table("Loot", LootAttributeData.Load),
            Table("Lottery", LotteryAttributeData.Load),
            Table("Marquee", MarqueeAttributeData.Load),
            Table("Mission", MissionAttributeData.Load),
            Table("Mobs", MobsAttributeData.Load),
            Table("NpcFriends", NpcFriendsAttributeData.Load),
            Table("Parameter", ParameterAttributeData.Load),
            Table("SceneData", SceneDataAttributeData.Load),
            Table("ScheduleData", ScheduleDataAttributeData.Load),
            Table("ServerError", ServerErrorAttributeData.Load),
            Table("Skill", SkillAttributeData.Load),
            Table("SkillBehavior", SkillBehaviorData.Load),
            Table("Suit", SuitAttributeData.Load),
            Table("SystemMessage", SystemMessageAttributeData.Load),
            Table("TeamBonus", TeamBonusAttributeData.Load),
            Table("Upgrade", UpgradeAttributeData.Load),
            Table("VIP", VIPAttributeData.Load),
            Table("WBReward", WBRewardAttributeData.Load),
        };

        /// <summary>
        /// A short form of Tuple.Create that keeps each entry of the list on one line.
        /// </summary>
        private static Tuple<string, Action<Stream>> Table(string name, Action<Stream> load)
        {
            return Tuple.Create(name, load);
        }

        /// <summary>
        /// Loads every table through the client's ResourceManager.
        /// </summary>
        public static void LoadAllAttributes()
        {
            LoadAllAttributes(new ClientFileLoader());
        }

        public static void LoadAllAttributes(IFileLoader loader)
        {
            // If GetStream throws, Load is never called and the table keeps whatever rows it had.
            // If parsing throws, the table has already been cleared and holds only the rows added
            // before the error.
            foreach (var table in _tables)
            {
                try
                {
                    // The using block closes the stream even when Load throws, before the catch
                    // runs.
                    using (Stream stream = loader.GetStream(AttributePath + table.Item1))
                    {
                        table.Item2(stream);
                    }
                }
                catch (Exception e)
                {
                    // Only the table name and the message are logged, not the stack trace, and the
                    // loop goes on to the next table.
                    CommonLogger.Error("[DataUtility.LoadAllAttributes] " + table.Item1 + " : " + e.Message);
                }
            }
        }
    }
}
