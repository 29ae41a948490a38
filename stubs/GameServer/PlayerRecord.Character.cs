// Stand-in for the game server's player database: the record's characters as the character jobs
// change them (team, enhance, evolve, compose, equipment, sale).
using System;
using System.Linq;
using Zenlebex.Sqs.Common;

namespace Zenlebex.GameServer
{
    public partial class PlayerRecord
    {
        /// <summary>Index of the character in Chars, -1 when the player has none with that ID.</summary>
        public int CharIndex(ulong charID)
        {
            return Chars.FindIndex(c => c.CharID == charID);
        }

        public bool InTroop(ulong charID)
        {
            return Troops.Values.Any(t => t.Contains(charID));
        }

        private ulong _lastCharID;

        /// <summary>Adds a character of that type with an ID never used before; the book learns the type.</summary>
        public CharInfoData AddChar(uint typeID)
        {
            _lastCharID = Math.Max(_lastCharID, Chars.Max(x => x.CharID)) + 1;
            var c = new CharInfoData { CharID = _lastCharID, CharTypeID = typeID, OwnerMemberID = MemberID };
            Chars.Add(c);
            if (!CharBook.ContainsKey(typeID))
                CharBook[typeID] = false;
            return c;
        }

        /// <summary>Removes the characters and unmounts their equipment.</summary>
        public void RemoveChars(params ulong[] ids)
        {
            Chars.RemoveAll(c => ids.Contains(c.CharID));
            for (int i = 0; i < Equips.Count; i++)
                if (ids.Contains(Equips[i].OwnerCharID))
                    Equips[i] = new EquipInfoData { EquipID = Equips[i].EquipID, EquipTypeID = Equips[i].EquipTypeID };
        }
    }
}
