// Stand-in for the game server's lobby agent, arena part: PvP standing, opponents, fights, records
// and rankings; the infinite challenge; the world boss round and its ranking.
using System;
using System.Collections.Generic;
using System.Linq;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

namespace Zenlebex.GameServer
{
    public partial class ServerLobbyAgent
    {
        /// <summary>Rating won or lost by a fight; cool-down after it (seconds).</summary>
        public const int RatingWin = 20, RatingLoss = 10, PvPCDSeconds = 600;
        /// <summary>The world boss round: one for everyone on the server.</summary>
        public static WBInfoData Boss;
        private static List<PlayerRecord> _rivals;

        /// <summary>Everyone in the arena: the data file's rivals and every account.</summary>
        private static List<PlayerRecord> Arena()
        {
            if (_rivals == null)
                _rivals = PlayerRecord.LoadRivals(ServerStandIns.Game.DataPath);
            return _rivals.Concat(ServerStandIns.Game.Players.Select(p => p.Record)).ToList();
        }

        /// <summary>The arena by rating, then wins: Ranking is the place in it.</summary>
        private static List<PlayerRecord> ByRating()
        {
            return Arena().OrderByDescending(r => r.Rating).ThenByDescending(r => r.CountWins).ToList();
        }

        private static PvPInfoData Info(PlayerRecord r)
        {
            return new PvPInfoData
            {
                MemberID = r.MemberID, Nickname = r.Nickname, Ranking = (uint)ByRating().IndexOf(r) + 1, Rating = r.Rating,
                BattlePoint = r.BattlePoint != 0 ? r.BattlePoint : (uint)PvPTroop(r).Sum(c => c.CharID == 0 ? 0 : 100 * CharactersAttributeData.Data[c.CharTypeID].Stars),
                CountWins = r.CountWins, CountPlay = r.CountPlay, CountWinngStreak = r.WinStreak, BestWinngStreak = r.BestStreak,
            };
        }

        /// <summary>The characters of the troop the record fights with (CharID 0 for an empty place).</summary>
        private static CharInfoData[] PvPTroop(PlayerRecord r)
        {
            ulong[] ids;
            if (!r.Troops.TryGetValue(r.PvPTroop, out ids)) ids = new ulong[3];
            return ids.Select(id => id == 0 ? new CharInfoData() : r.CharInfo(r.Chars.Find(c => c.CharID == id))).ToArray();
        }

        private void SendArenaProps()
        {
            TimeSpan cd = _record.PvPCDEnd - DateTime.Now;
            _record.PvPCDTime = cd > TimeSpan.Zero ? cd : TimeSpan.Zero;
            SendProps();
        }

        /// <summary>Pays the mall goods' price and counts a day-limited buy; false (nothing paid) if short or over the limit.</summary>
        private bool PayGoods(uint goodsID)
        {
            ItemMallAttributeData g;
            int bought;
            if (!ItemMallAttributeData.TryGetItemMallAttribute(goodsID, out g)) return false;
            _record.BoughtToday.TryGetValue(goodsID, out bought);
            if ((g.IsDayLimitedItem && bought >= g.LimitedAmount) || !_record.Pay(g.CurrencyItem, g.CurrencyAmount)) return false;
            _record.BoughtToday[goodsID] = bought + 1;
            return true;
        }

        protected override void OnRPCReqGetPvPTroop()
        {
            SendRPCResGetPvPTroop(true, _record.PvPTroop);
        }

        protected override void OnRPCReqSetPvPTroop(byte index)
        {
            bool ok = index < _record.MaxTroopAmount;
            if (ok) _record.PvPTroop = index;
            SendRPCResSetPvPTroop(ok);
        }

        protected override void OnRPCReqPvPInfo(ulong memberID)
        {
            PlayerRecord r = Arena().Find(x => x.MemberID == memberID);
            SendRPCResPvPInfo(Info(r), PvPTroop(r));
        }

        /// <summary>Three rivals other than the player, the next three on each search.</summary>
        protected override void OnRPCReqPvPOpponent()
        {
            List<PlayerRecord> others = ByRating().FindAll(r => r != _record);
            PvPInfoData[] o = Enumerable.Range(3 * _record.Searches++, 3).Select(i => Info(others[i % others.Count])).ToArray();
            SendRPCResPvPOpponent(o[0], o[1], o[2]);
        }

        /// <summary>One more fight today, for a ticket or for the mall goods' price.</summary>
        protected override void OnRPCReqPvPAddPlayTime(bool beUseTicket)
        {
            if (beUseTicket ? _record.Pay(ItemAttributeData.PvPIncTimesTick, 1) : PayGoods(ItemMallAttributeData.PvPIncTimesTickMallID))
                _record.PvPRemainCount++;
            SendArenaProps();
        }

        /// <summary>Ends the cool-down, for a ticket or for the mall goods' price.</summary>
        protected override void OnRPCReqPvPRestCDTime(bool beUseTicket)
        {
            if (beUseTicket ? _record.Pay(ItemAttributeData.PvPRestCDTimeTick, 1) : PayGoods(ItemMallAttributeData.PvPRestCDTimeTickMallID))
                _record.PvPCDEnd = DateTime.Now;
            SendArenaProps();
        }

        protected override void OnRPCSetCharAIType(ulong[] charIDs, byte[] AITypes)
        {
            for (int i = 0; i < charIDs.Length; i++)
            {
                int c = _record.Chars.FindIndex(x => x.CharID == charIDs[i]);
                if (c < 0) continue;
                CharInfoData info = _record.Chars[c];
                info.AIType = AITypes[i];
                _record.Chars[c] = info;
            }
        }

        /// <summary>Refused with no fights left or in the cool-down.</summary>
        protected override void OnRPCReqPvPStart(bool beRankChallenge, ulong opponentMemberID)
        {
            bool ok = _record.PvPRemainCount > 0 && DateTime.Now >= _record.PvPCDEnd && Arena().Exists(r => r.MemberID == opponentMemberID);
            if (ok) _record.PvPOpponent = opponentMemberID;
            SendRPCResPvPStart(ok, ok ? "" : "no fight left or cooling down");
        }

        /// <summary>The fight's result: rating, wins and streaks, a fight spent, the cool-down, the record.</summary>
        protected override void OnRPCReqPvPEnd(bool win)
        {
            PlayerRecord opponent = Arena().Find(r => r.MemberID == _record.PvPOpponent);
            if (opponent == null)
            {
                SendRPCResPvPEnd(false, "no fight", Info(_record));
                return;
            }
            uint diff = win ? (uint)RatingWin : Math.Min(_record.Rating, RatingLoss);
            _record.Rating = win ? _record.Rating + diff : _record.Rating - diff;
            _record.CountPlay++;
            _record.WinStreak = win ? _record.WinStreak + 1 : 0;
            _record.BestStreak = Math.Max(_record.BestStreak, _record.WinStreak);
            if (win) _record.CountWins++;
            _record.PvPRemainCount--;
            _record.PvPCDEnd = DateTime.Now.AddSeconds(PvPCDSeconds);
            _record.PvPOpponent = 0;
            _record.PvPRecords.Insert(0, new PvPRecordData { BeWin = win, RatingDiff = diff, OpponentName = opponent.Nickname, CreateTime = DateTime.Now });
            SendArenaProps();
            SendRPCResPvPEnd(true, "", Info(_record));
        }

        protected override void OnRPCReqPvPRecord()
        {
            SendRPCResPvPRecord(_record.PvPRecords.ToArray());
        }

        /// <summary>Last season's winner is the top-rated rival; the best streak is the arena's longest.</summary>
        protected override void OnRPCReqPvPSeasonInfo()
        {
            PlayerRecord streak = Arena().OrderByDescending(r => r.BestStreak).First();
            SendRPCResPvPSeasonInfo(new SeasonWinnerData { NickName = ByRating()[0].Nickname }, streak.BestStreak, streak.Nickname);
        }

        /// <summary>The arena in the sort's order (its key, then rating), Ranking as the place in it.</summary>
        private static PvPInfoData[] Ranking(byte sortType)
        {
            Func<PvPInfoData, uint> key = i => i.Rating;
            if (sortType == (byte)PvPSortEnum.CountWins) key = i => i.CountWins;
            else if (sortType == (byte)PvPSortEnum.CountPlay) key = i => i.CountPlay;
            else if (sortType == (byte)PvPSortEnum.BattlePoint) key = i => i.BattlePoint;
            PvPInfoData[] list = Arena().Select(Info).OrderByDescending(key).ThenByDescending(i => i.Rating).ToArray();
            for (int i = 0; i < list.Length; i++) list[i].Ranking = (uint)i + 1;
            return list;
        }

        protected override void OnRPCReqPvPRanking(byte sortType)
        {
            SendRPCResPvPRanking(Ranking(sortType));
        }

        /// <summary>The places around the player's own (five either side).</summary>
        protected override void OnRPCReqPvPSelfRank(byte sortType)
        {
            List<PvPInfoData> list = Ranking(sortType).ToList();
            int self = list.FindIndex(i => i.MemberID == _record.MemberID), from = Math.Max(0, self - 5);
            SendRPCResPvPSelfRank(list.GetRange(from, Math.Min(list.Count, self + 6) - from).ToArray());
        }
        /// <summary>The best wave reached on each infinite-challenge level; every such level may be played.</summary>
        protected override void OnRPCReqInfChlInfo()
        {
            var levels = new List<int>();
            List<int>.Enumerator ids = LevelModeAttributeData.GetAllInfChlLevelIDs();
            while (ids.MoveNext()) levels.Add(ids.Current);
            SendRPCResInfChlInfo(_record.InfChlWaves.Select(w => new InfChlLevelInfoData { LevelID = w.Key, Wave = w.Value }).ToArray(), levels.ToArray());
        }

        /// <summary>Starts the level over from its first wave.</summary>
        protected override void OnRPCReqResetInfChl(int levelID)
        {
            _record.InfChlWaves.Remove(levelID);
        }

        /// <summary>Spends a play and the gold of the chosen buffs; refused with no plays left or too little gold.</summary>
        protected override void OnRPCReqStartInfChl(int levelID, ulong gamePoint)
        {
            bool ok = LevelModeAttributeData.BeInfChlLevelID(levelID) && _record.InfChlRemainCount > 0 && _record.GamePoint >= gamePoint;
            if (ok)
            {
                _record.InfChlRemainCount--;
                _record.GamePoint -= gamePoint;
                _record.InfChlLevel = levelID;
                _record.InfChlStart = DateTime.Now;
                SendProps();
            }
            SendRPCResStartInfChl(ok);
        }

        /// <summary>
        /// Records the wave cleared; a wave with an ICReward row gives its rewards and is answered,
        /// which shows the reward panel.
        /// </summary>
        protected override void OnRPCReqEndWaveInfChl(int wave)
        {
            if (_record.InfChlLevel == 0) return;
            _record.InfChlWaves[_record.InfChlLevel] = wave;
            ICRewardAttributeData reward;
            if (!ICRewardAttributeData.TryGetValue(_record.InfChlLevel, wave, out reward)) return;
            foreach (RewardItem r in reward.RewardItems)
                _record.Give(r.TypeID, (ulong)r.Quantity);
            SendProps();
            SendRPCResEndWaveInfChl(_record.InfChlLevel, wave);
        }

        /// <summary>Ends the play: the last wave cleared is kept as the level's record.</summary>
        protected override void OnRPCReqEndInfChl(int wave)
        {
            bool ok = _record.InfChlLevel != 0;
            if (ok) _record.InfChlWaves[_record.InfChlLevel] = wave;
            _record.InfChlLevel = 0;
            SendRPCResEndInfChl(ok, ok ? DateTime.Now - _record.InfChlStart : TimeSpan.Zero);
        }

        /// <summary>The round under way: the first world-boss level's boss at full HP until hit.</summary>
        private static WBInfoData Round()
        {
            if (Boss.RoundID == 0)
            {
                LevelModeAttributeData level = LevelModeAttributeData.GetLevelModeAttribute(LevelModeAttributeData.GetAllWorldBossLevelIDs()[0]);
                uint boss = uint.Parse(level.MobCharIDs[0]);
                Boss = new WBInfoData { RoundID = 1, BossTypeID = boss, CurrentHP = MobsAttributeData.GetMobsAttribute(boss).MaxHp, LevelIndex = level.LevelIndex };
            }
            return Boss;
        }

        /// <summary>The round's damage board (Rank 1 = most damage).</summary>
        private static List<WBPlayerInfoData> WBRanking()
        {
            List<PlayerRecord> board = Arena().FindAll(r => r.WBRating > 0).OrderByDescending(r => r.WBRating).ToList();
            return board.Select((r, i) => new WBPlayerInfoData { RoundID = Round().RoundID, MemberID = r.MemberID, Nickname = r.Nickname, Rank = i + 1, Rating = r.WBRating }).ToList();
        }

        private WBPlayerInfoData WBSelf()
        {
            WBPlayerInfoData self = WBRanking().Find(i => i.MemberID == _record.MemberID);
            return self.MemberID != 0 ? self : new WBPlayerInfoData { RoundID = Round().RoundID, MemberID = _record.MemberID, Nickname = _record.Nickname };
        }

        protected override void OnRPCReqWorldBossInfo()
        {
            SendRPCResWorldBossInfo(Round());
        }

        protected override void OnRPCReqCurWBPlayerInfo()
        {
            SendRPCResCurWBPlayerInfo(WBSelf());
        }

        protected override void OnRPCReqWBPlayerInfo(ulong roundID)
        {
            SendRPCResWBPlayerInfo(WBSelf());
        }

        protected override void OnRPCReqWBTopRank()
        {
            SendRPCResWBTopRank(WBRanking().ToArray());
        }

        /// <summary>The places around the player's own (five either side); none before a first hit.</summary>
        protected override void OnRPCReqWBSelfRank()
        {
            List<WBPlayerInfoData> list = WBRanking();
            int self = list.FindIndex(i => i.MemberID == _record.MemberID), from = Math.Max(0, self - 5);
            SendRPCResWBSelfRank(self < 0 ? new WBPlayerInfoData[0] : list.GetRange(from, Math.Min(list.Count, self + 6) - from).ToArray());
        }

        /// <summary>Spends a play and the buffs' gold; refused with no plays left, too little gold or the boss dead.</summary>
        protected override void OnRPCReqStartWorldBoss(ulong roundID, ulong gamePoint)
        {
            WBInfoData round = Round();
            bool ok = roundID == round.RoundID && round.CurrentHP > 0 && _record.WBRemainCount > 0 && _record.GamePoint >= gamePoint;
            if (ok)
            {
                _record.WBRemainCount--;
                _record.GamePoint -= gamePoint;
                SendProps();
            }
            SendRPCResStartWorldBoss(roundID, ok, ok ? "" : "no play left, too little gold or the boss is dead", round.CurrentHP <= 0, round.CurrentHP);
        }

        /// <summary>
        /// Takes the damage reported (up to the boss's HP) from the boss and adds it to the player's
        /// rating; the hit that brings the HP to 0 is the last hit.
        /// </summary>
        private void HitBoss(ulong roundID, int damage, Action<bool, bool, int, int, bool> answer)
        {
            WBInfoData round = Round();
            bool ok = roundID == round.RoundID && round.CurrentHP > 0;
            int real = ok ? Math.Min(Math.Max(damage, 0), round.CurrentHP) : 0;
            Boss.CurrentHP -= real;
            _record.WBRating += real;
            answer(ok, Boss.CurrentHP <= 0, Boss.CurrentHP, real, real > 0 && Boss.CurrentHP == 0);
        }

        protected override void OnRPCReqSetWBRating(ulong roundID, int rating)
        {
            HitBoss(roundID, rating, (ok, dead, hp, real, last) => SendRPCResSetWBRating(roundID, ok, ok ? "" : "no round", dead, hp, real, last));
        }

        protected override void OnRPCReqEndWorldBoss(ulong roundID, int rating)
        {
            HitBoss(roundID, rating, (ok, dead, hp, real, last) => SendRPCResEndWorldBoss(roundID, ok, ok ? "" : "no round", dead, hp, real, last));
        }
    }
}
