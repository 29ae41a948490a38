// Stand-in for the game server's lobby agent, character part: troops, enhance, evolve, compose,
// equipment mounting and sales, applied to the player's record with the attribute tables' numbers.
using System;
using System.Collections.Generic;
using System.Linq;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

namespace Zenlebex.GameServer
{
    public partial class ServerLobbyAgent
    {
        /// <summary>The new index comes back as the CurrentTroopIndex prop.</summary>
        protected override void OnRPCSetCurrentTroop(byte index)
        {
            _record.CurrentTroopIndex = index;
            SendProps();
        }

        protected override void OnRPCSetTroopInfo(byte index, ulong char0, ulong char1, ulong char2)
        {
            _record.Troops[index] = new[] { char0, char1, char2 };
            SendRPCResTroopInfo(index, char0, char1, char2);
        }

        /// <summary>
        /// The materials (characters outside the troops) go into the main character's enhance
        /// experience (their PlusEXP, double for the same card); each costs the Money of the main
        /// character's enhance level.
        /// </summary>
        protected override void OnRPCReqUpgradeChar(ulong mainChar, ulong[] materialChars)
        {
            int i = _record.CharIndex(mainChar);
            List<CharInfoData> mats = _record.Chars.FindAll(c => materialChars.Contains(c.CharID) && c.CharID != mainChar && !_record.InTroop(c.CharID));
            CharInfoData main = i < 0 ? default(CharInfoData) : _record.Chars[i];
            int stars = i < 0 ? 0 : Stars(main.CharTypeID);
            ulong cost, exp;
            var param = mats.Select(c => new UpgradeParam { Quality = Stars(c.CharTypeID), EnhanceExp = c.EnhanceExp, BeSameCard = c.CharTypeID == main.CharTypeID });
            if (i < 0 || mats.Count == 0 || mats.Count != materialChars.Length || !UpgradeAttributeData.GetUpgradeSpendMoney(stars, main.EnhanceExp, out cost)
                || !UpgradeAttributeData.GetUpgradePlusExpMoney(param.ToArray(), 1.0, out exp) || !Spend(cost * (ulong)mats.Count))
            {
                SendRPCResUpgradeChar(false, false, main);
                return;
            }
            main.EnhanceExp = Math.Min(main.EnhanceExp + exp, UpgradeAttributeData.MaxEnhanceExp(stars));
            _record.Chars[i] = main;
            _record.RemoveChars(materialChars);
            SendProps();
            SendRPCResUpgradeChar(true, false, _record.CharInfo(main));
        }

        /// <summary>
        /// The character gives way to a new one of its EVO_CHAR (level 1, wearing its equipment) when
        /// it meets the Evolution row's levels and the gold and materials are there; the troops that
        /// held it hold the new one and are named in the answer.
        /// </summary>
        protected override void OnRPCReqEvolveChar(ulong charID)
        {
            int i = _record.CharIndex(charID);
            CharactersAttributeData attr;
            EvolutionAttributeData evo = null;
            if (i >= 0 && CharactersAttributeData.Data.TryGetValue(_record.Chars[i].CharTypeID, out attr) && attr.EvoChar != 0)
                EvolutionAttributeData.TryGetValue(attr.EvoID, Stars(attr.EvoChar), out evo);
            CharInfoData c = i < 0 ? default(CharInfoData) : _record.Chars[i];
            int stars = i < 0 ? 0 : Stars(c.CharTypeID);
            if (evo == null || CharacterLevelAttributeData.FindLevel(stars, c.Exp) < evo.CharLv || UpgradeAttributeData.EnhanceLv(stars, c.EnhanceExp) < evo.UpgradeLv
                || _record.VIPLv < evo.VIPLv || evo.Stuffs.Any(s => _record.Items.Count(it => it.ItemTypeID == s.ItemTypeID) < s.Quantity) || !Spend(evo.Money))
            {
                SendRPCResEvolveChar(false, c, new byte[0]);
                return;
            }
            foreach (EvolutionStuff s in evo.Stuffs)
                for (int q = 0; q < s.Quantity; q++)
                    _record.Items.RemoveAt(_record.Items.FindIndex(it => it.ItemTypeID == s.ItemTypeID));
            CharInfoData n = _record.AddChar(CharactersAttributeData.Data[c.CharTypeID].EvoChar);
            for (int k = 0; k < _record.Equips.Count; k++)
                if (_record.Equips[k].OwnerCharID == charID)
                    _record.Equips[k] = new EquipInfoData { EquipID = _record.Equips[k].EquipID, EquipTypeID = _record.Equips[k].EquipTypeID, OwnerCharID = n.CharID };
            _record.Chars.RemoveAt(i);
            byte[] troops = _record.Troops.Where(t => t.Value.Contains(charID)).Select(t => t.Key).ToArray();
            foreach (byte t in troops)
                _record.Troops[t][Array.IndexOf(_record.Troops[t], charID)] = n.CharID;
            SendProps();
            SendRPCResEvolveChar(true, _record.CharInfo(n), troops);
        }

        /// <summary>
        /// Two characters outside the troops, the second at least Parameter 6's level, make a new
        /// one of the Compose row's output stars for its Money.
        /// </summary>
        protected override void OnRPCReqCharCompose(ulong charID1, ulong charID2)
        {
            int i = _record.CharIndex(charID1), j = _record.CharIndex(charID2);
            ComposeAttributeData data = null;
            if (i >= 0 && j >= 0 && i != j)
                ComposeAttributeData.TryGetValue(Stars(_record.Chars[i].CharTypeID), Stars(_record.Chars[j].CharTypeID), out data);
            uint type = 0;
            string error;
            if (data == null || _record.InTroop(charID1) || _record.InTroop(charID2)
                || CharacterLevelAttributeData.FindLevel(Stars(_record.Chars[j].CharTypeID), _record.Chars[j].Exp) < Parameter(6, 0)
                || !CharactersAttributeData.StarWeightTable[(byte)data.Output].RandKey(new Random(), out type, out error) || !Spend(data.Money))
            {
                SendRPCResCharCompose(false, 0, 0, charID1, charID2);
                return;
            }
            CharInfoData c = _record.AddChar(type);
            _record.RemoveChars(charID1, charID2);
            SendProps();
            SendRPCResCharCompose(true, c.CharID, type, charID1, charID2);
        }

        /// <summary>
        /// Mounts the equipment on the character in place of the one of its category; character 0
        /// unmounts it. The answer is the character whose equipment changed.
        /// </summary>
        protected override void OnRPCReqEquipMount(ulong charID, ulong equipID)
        {
            int e = _record.Equips.FindIndex(x => x.EquipID == equipID);
            int i = _record.CharIndex(charID != 0 || e < 0 ? charID : _record.Equips[e].OwnerCharID);
            if (e < 0 || i < 0)
                return;
            int category = EquipAttributeData.Data[_record.Equips[e].EquipTypeID].Category;
            for (int k = 0; k < _record.Equips.Count; k++)
            {
                EquipInfoData x = _record.Equips[k];
                if (k == e || (charID != 0 && x.OwnerCharID == charID && EquipAttributeData.Data[x.EquipTypeID].Category == category))
                {
                    x.OwnerCharID = k == e ? charID : 0;
                    _record.Equips[k] = x;
                }
            }
            SendRPCResEquipMount(_record.CharInfo(_record.Chars[i]));
        }

        /// <summary>An unworn equipment (types 1-4) or an item goes for its table Price.</summary>
        protected override void OnRPCReqSell(int itemType, ulong uid)
        {
            int e = _record.Equips.FindIndex(x => x.EquipID == uid && x.OwnerCharID == 0);
            int it = _record.Items.FindIndex(x => x.ItemID == uid);
            bool isEquip = itemType >= (int)ItemType.Weapons && itemType <= (int)ItemType.Rings;
            if (isEquip ? e < 0 : it < 0)
            {
                SendRPCResConsumeItem(false, itemType, uid, 0);
                return;
            }
            uint type = isEquip ? _record.Equips[e].EquipTypeID : _record.Items[it].ItemTypeID;
            _record.GamePoint += isEquip ? EquipAttributeData.Data[type].Price : ItemAttributeData.Data[type].Price;
            if (isEquip) _record.Equips.RemoveAt(e); else _record.Items.RemoveAt(it);
            SendProps();
            SendRPCResConsumeItem(true, itemType, uid, type);
        }

        private static int Stars(uint charType)
        {
            CharactersAttributeData c;
            return CharactersAttributeData.Data.TryGetValue(charType, out c) ? c.Stars : 0;
        }

        /// <summary>Takes the gold from the record; false when it has less.</summary>
        private bool Spend(ulong gold)
        {
            if (_record.GamePoint < gold)
                return false;
            _record.GamePoint -= gold;
            return true;
        }
    }
}
