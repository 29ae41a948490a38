// Stand-in for the game server's player database, PvE part: the levels cleared and the stage being played.
using System;
using System.Collections.Generic;
using System.Linq;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

namespace Zenlebex.GameServer
{
    public partial class PlayerRecord
    {
        /// <summary>Cleared levels and their best time (no play count is kept: Count stays 0).</summary>
        public Dictionary<int, LevelInfoData> Levels = new Dictionary<int, LevelInfoData>();
        /// <summary>The level being played (0 for none) and when it started; the loot rolls.</summary>
        public int PlayingLevel;
        public DateTime PlayStart;
        public readonly Random LootRandom = new Random(1);

        /// <summary>The PvE levels that may be entered: the cleared ones and the first one after them.</summary>
        public int[] EnterLevels()
        {
            var open = new List<int>();
            List<int>.Enumerator ids = LevelModeAttributeData.GetAllPveLevelIDs();
            while (ids.MoveNext())
            {
                open.Add(ids.Current);
                if (!Levels.ContainsKey(ids.Current)) break;
            }
            return open.ToArray();
        }

        /// <summary>Rolls the level's loot (LootNum draws of its Loot group) into the record.</summary>
        public LootInfoData[] RollLoot(LevelModeAttributeData level)
        {
            var loot = new List<LootInfoData>();
            for (int i = 0; i < level.LootNum; i++)
            {
                LootInfoData l;
                string error;
                if (!LootAttributeData.TryRand(level.LootTypeID, LootRandom, out l, out error)) continue;
                l.UID = AddLoot(l);
                loot.Add(l);
            }
            return loot.ToArray();
        }

        /// <summary>Puts a drop into the record; returns the new object's ID (0 for points).</summary>
        public ulong AddLoot(LootInfoData l)
        {
            if (l.TypeID == ItemAttributeData.GamePointID) { GamePoint += (ulong)l.Quantity; return 0; }
            if (l.TypeID == ItemAttributeData.MallPointID) { MallPoint += (ulong)l.Quantity; return 0; }
            ulong id = 0;
            for (int i = 0; i < l.Quantity; i++)
            {
                id = Math.Max(Items.Select(x => x.ItemID).DefaultIfEmpty().Max(), Equips.Select(x => x.EquipID).DefaultIfEmpty().Max()) + 1;
                if (l.Type >= ItemType.Weapons && l.Type <= ItemType.Rings)
                    Equips.Add(new EquipInfoData { EquipID = id, EquipTypeID = l.TypeID });
                else
                    Items.Add(new ItemInfoData { ItemID = id, ItemTypeID = l.TypeID });
            }
            return id;
        }
    }
}
