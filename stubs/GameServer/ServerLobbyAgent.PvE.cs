// Stand-in for the game server's lobby agent, PvE part: the level list, pass tickets, the
// prepare buff, starting and ending a level, and revival.
using System;
using System.Linq;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

namespace Zenlebex.GameServer
{
    public partial class ServerLobbyAgent
    {
        protected override void OnRPCReqLevelInfo()
        {
            SendRPCResLevelInfo(_record.Levels.Values.ToArray(), _record.EnterLevels());
        }

        /// <summary>
        /// Sweeps a cleared level with count pass tickets: each ticket spends the level's energy and
        /// gives its loot. Refused when the level is not cleared or the tickets or energy are short.
        /// </summary>
        protected override void OnRPCReqPassLevelTicket(int levelID, int count)
        {
            LevelModeAttributeData level = LevelModeAttributeData.GetLevelModeAttribute(levelID);
            var tickets = _record.Items.FindAll(i => i.ItemTypeID == ItemAttributeData.PassLevelTicketID);
            SystemError? error = level == null || !_record.Levels.ContainsKey(levelID) ? SystemError.ErrTickLevelCannotEnter
                : tickets.Count < count ? SystemError.ErrTickLevelPassTicketNotEnough
                : _record.Energy < level.CostXXX * count ? SystemError.ErrLevelStartLevelNotEnoughEnergy : (SystemError?)null;
            if (error != null)
            {
                SendRPCServerException((int)ExceptionCode.InvalidPassLevelTicket, error.Value);
                return;
            }
            var loot = new System.Collections.Generic.List<LootInfoData>();
            for (int i = 0; i < count; i++)
            {
                _record.Items.Remove(tickets[i]);
                _record.Energy -= (uint)level.CostXXX;
                loot.AddRange(_record.RollLoot(level));
            }
            SendProps();
            SendRPCResPassLevelTicket(loot.ToArray());
        }

        /// <summary>Sells a random buff item (ItemAttributeData.RandBuffItem) for the random buff price.</summary>
        protected override void OnRPCReqPrepareLevelBuff()
        {
            uint item = 0;
            if (_record.GamePoint < ItemAttributeData.RandomBuffPrice || !ItemAttributeData.RandBuffItem(ref item))
            {
                SendRPCServerException((int)ExceptionCode.InvalidPrepareLevelBuff, SystemError.ErrLevelBufNotEnoughMoney);
                return;
            }
            _record.GamePoint -= ItemAttributeData.RandomBuffPrice;
            SendProps();
            SendRPCResPrepareLevelBuff(item);
        }

        /// <summary>
        /// Starts an open level: spends its energy and the gold of the buffs bought; refused
        /// (with ok false) when the level is closed or the energy or gold is short.
        /// </summary>
        protected override void OnRPCReqStartLevel(int levelID, ulong gamePoint, ulong assistFriendID)
        {
            LevelModeAttributeData level = LevelModeAttributeData.GetLevelModeAttribute(levelID);
            SystemError? error = level == null || Array.IndexOf(_record.EnterLevels(), levelID) < 0 ? SystemError.ErrLevelCannotEnterLevel
                : _record.Energy < level.CostXXX ? SystemError.ErrLevelStartLevelNotEnoughEnergy
                : _record.GamePoint < gamePoint ? SystemError.ErrLevelStartLevelNotEnoughMoney : (SystemError?)null;
            if (error != null)
            {
                SendRPCServerException((int)ExceptionCode.InvalidStartLevel, error.Value, error == SystemError.ErrLevelStartLevelNotEnoughMoney
                    ? new object[] { _record.GamePoint, gamePoint } : new object[] { levelID });
                SendRPCResStartLevel(false, false, false);
                return;
            }
            _record.Energy -= (uint)level.CostXXX;
            _record.GamePoint -= gamePoint;
            _record.PlayingLevel = levelID;
            _record.PlayStart = DateTime.Now;
            SendProps();
            SendRPCResStartLevel(true, false, false);
        }

        /// <summary>
        /// Ends the level played: the gold picked up and the experience go to the record and the
        /// troop; a clear marks the level cleared (best time) and gives its loot, the first drop as
        /// the reward and the rest as the other boxes.
        /// </summary>
        protected override void OnRPCReqEndLevel(bool levelCleared, ulong charExp, ulong point)
        {
            int levelID = _record.PlayingLevel;
            _record.PlayingLevel = 0;
            TimeSpan time = DateTime.Now - _record.PlayStart;
            _record.GamePoint += point;
            ulong[] troop;
            if (_record.Troops.TryGetValue(_record.CurrentTroopIndex, out troop))
                for (int i = 0; i < _record.Chars.Count; i++)
                    if (Array.IndexOf(troop, _record.Chars[i].CharID) >= 0)
                    {
                        CharInfoData c = _record.Chars[i];
                        c.Exp += charExp;
                        _record.Chars[i] = c;
                    }
            LootInfoData[] loot = new LootInfoData[0];
            if (levelCleared && levelID != 0)
            {
                LevelInfoData info;
                if (!_record.Levels.TryGetValue(levelID, out info) || info.BestTime > time)
                    info.BestTime = time;
                info.LevelID = levelID;
                _record.Levels[levelID] = info;
                loot = _record.RollLoot(LevelModeAttributeData.GetLevelModeAttribute(levelID));
            }
            SendProps();
            SendRPCResEndLevel(true, loot.Length > 0 ? loot[0] : new LootInfoData { Type = ItemType.None }, loot.Skip(1).ToArray(), time);
        }

        /// <summary>Revives the team for mallPoint gems; refused without them.</summary>
        protected override void OnRPCReqRevival(ulong mallPoint)
        {
            bool ok = _record.MallPoint >= mallPoint;
            if (ok)
            {
                _record.MallPoint -= mallPoint;
                SendProps();
            }
            SendRPCResRevival(ok);
        }
    }
}
