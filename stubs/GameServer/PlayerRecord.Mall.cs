// Stand-in for the game server's player database, mall part: the money deposited, open real-money
// orders, and paying for and giving out goods.
using System;
using System.Collections.Generic;
using System.Linq;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

namespace Zenlebex.GameServer
{
    public partial class PlayerRecord
    {
        /// <summary>Mall points bought with real money so far (the VIP level follows it).</summary>
        public ulong Deposit;
        /// <summary>Real-money orders created and not answered yet, by transaction ID.</summary>
        public Dictionary<ulong, BillingData> Orders = new Dictionary<ulong, BillingData>();
        public readonly Random DrawRandom = new Random(1);

        /// <summary>Spends the amount of a point kind or of an item; false (nothing spent) when short.</summary>
        public bool Pay(uint currency, ulong amount)
        {
            if (currency == ItemAttributeData.GamePointID) return Spend(ref GamePoint, amount);
            if (currency == ItemAttributeData.MallPointID) return Spend(ref MallPoint, amount);
            if (currency == ItemAttributeData.FriendPointID) return Spend(ref FriendPoint, amount);
            List<ItemInfoData> have = Items.FindAll(i => i.ItemTypeID == currency);
            if ((ulong)have.Count < amount) return false;
            for (int i = 0; i < (int)amount; i++) Items.Remove(have[i]);
            return true;
        }

        static bool Spend(ref ulong points, ulong amount)
        {
            if (points < amount) return false;
            points -= amount;
            return true;
        }

        /// <summary>Gives points, energy, world-boss or challenge plays, a character (met in the book) or items.</summary>
        public LootInfoData Give(uint typeID, ulong amount)
        {
            var l = new LootInfoData { TypeID = typeID, Quantity = (int)amount, Type = ItemType.Item };
            ulong id = Math.Max(Chars.Select(c => c.CharID).DefaultIfEmpty().Max(), Items.Select(i => i.ItemID).DefaultIfEmpty().Max());
            if (typeID == ItemAttributeData.GamePointID) GamePoint += amount;
            else if (typeID == ItemAttributeData.MallPointID) MallPoint += amount;
            else if (typeID == ItemAttributeData.EnergyID) Energy += (uint)amount;
            else if (typeID == ItemAttributeData.WBIncPlayTimes) WBRemainCount += (uint)amount;
            else if (typeID == ItemAttributeData.ICIncPlayTimes) InfChlRemainCount += (uint)amount;
            else if (CharactersAttributeData.Data.ContainsKey(typeID))
            {
                l.Type = ItemType.Char;
                l.UID = id + 1;
                Chars.Add(new CharInfoData { CharID = l.UID, CharTypeID = typeID, OwnerMemberID = MemberID });
                if (!CharBook.ContainsKey(typeID)) CharBook[typeID] = false;
            }
            else
                for (ulong i = 0; i < amount; i++) Items.Add(new ItemInfoData { ItemID = l.UID = ++id, ItemTypeID = typeID });
            return l;
        }
    }
}
