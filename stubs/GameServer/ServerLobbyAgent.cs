// Stand-in for the game server's lobby agent: the server side of the shared LobbyAgentBase. Each
// request is answered from the player's record through the matching SendRPCRes wrapper.
using System;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Sync.LobbyView;

namespace Zenlebex.GameServer
{
    public partial class ServerLobbyAgent : LobbyAgentBase<ServerGamePeer, ServerLobbyView>
    {
        private readonly PlayerRecord _record;
        private readonly ServerLobbyView _view;

        public ServerLobbyAgent(int entityID, byte entityType, PlayerRecord record, ServerLobbyView view)
            : base(entityID, entityType, null)
        {
            _record = record;
            _view = view;
            LoadProps();
        }

        public PlayerRecord Record { get { return _record; } }

        /// <summary>Copies the record's props into the agent and sends it to the client again.</summary>
        public void SendProps()
        {
            LoadProps();
            _view.SendEntity(this);
        }

        /// <summary>
        /// The props as the client's LobbyView reads them when the agent is resent: it unboxes the
        /// points as uint and MaxTroopAmount, RankExp and PvPRemainCount as byte.
        /// </summary>
        public static Dictionary<byte, object> ToWire(Dictionary<byte, object> props)
        {
            var wire = new Dictionary<byte, object>(props);
            foreach (Prop p in new[] { Prop.GamePoint, Prop.MallPoint, Prop.FriendPoint })
                wire[(byte)p] = (uint)(ulong)props[(byte)p];
            wire[(byte)Prop.MaxTroopAmount] = (byte)(int)props[(byte)Prop.MaxTroopAmount];
            wire[(byte)Prop.RankExp] = (byte)(ulong)props[(byte)Prop.RankExp];
            wire[(byte)Prop.PvPRemainCount] = (byte)(uint)props[(byte)Prop.PvPRemainCount];
            return wire;
        }

        private void LoadProps()
        {
            PlayerRecord r = _record;
            MemberID = r.MemberID; Nickname = r.Nickname; GamePoint = r.GamePoint; MallPoint = r.MallPoint;
            FriendPoint = r.FriendPoint; Energy = r.Energy; EnergyRecoveryTime = r.EnergyRecoveryTime;
            CurrentTroopIndex = r.CurrentTroopIndex; MaxTroopAmount = r.MaxTroopAmount; RankExp = r.RankExp;
            VIPLv = r.VIPLv; MaxFriendAmount = r.MaxFriendAmount; PvPRemainCount = r.PvPRemainCount; PvPCDTime = r.PvPCDTime;
            MaxEquipAmount = r.MaxEquipAmount; MaxCharAmount = r.MaxCharAmount; MaxMaterialAmount = r.MaxMaterialAmount;
            MaxInfChlPlayCount = r.MaxInfChlPlayCount; InfChlRemainCount = r.InfChlRemainCount;
            MaxWBPlayCount = r.MaxWBPlayCount; WBRemainCount = r.WBRemainCount;
        }

        private static int Parameter(uint type, int fallback)
        {
            ParameterAttributeData p;
            return ParameterAttributeData.TryGetParameterAttribute(type, out p) ? p.Parameter1 : fallback;
        }

        protected override void OnRPCReqLog(string logString)
        {
            _record.Logs.Add(logString);
        }

        protected override void OnRPCReqCurrentTime()
        {
            SendRPCResCurrentTime(new CustomDateTime { DateTime = DateTime.Now });
        }

        protected override void OnRPCReqTroopInfo(byte index)
        {
            ulong[] c;
            if (!_record.Troops.TryGetValue(index, out c))
                c = new ulong[3];
            SendRPCResTroopInfo(index, c[0], c[1], c[2]);
        }

        protected override void OnRPCReqEquipInfo()
        {
            SendRPCResEquipInfo(_record.Equips.ToArray());
        }

        protected override void OnRPCReqCharIDArray()
        {
            SendRPCResCharIDArray(_record.Chars.ConvertAll(c => c.CharID).ToArray());
        }

        protected override void OnRPCReqCharInfoArray(ulong[] charIDArray)
        {
            var infos = new List<CharInfoData>();
            foreach (CharInfoData c in _record.Chars)
                if (Array.IndexOf(charIDArray, c.CharID) >= 0)
                    infos.Add(_record.CharInfo(c));
            SendRPCResCharInfoArray(infos.ToArray());
        }

        protected override void OnRPCReqCharInfo(ulong charID)
        {
            SendRPCResCharInfo(_record.CharInfo(_record.Chars.Find(c => c.CharID == charID)));
        }

        protected override void OnRPCReqCharBookInfo()
        {
            SendRPCResCharBookInfo(new CharBookInfoTable { Table = new Dictionary<uint, bool>(_record.CharBook) });
        }

        protected override void OnRPCReqGetEventFlag()
        {
            SendRPCResGetEventFlag((bool[])_record.EventFlags.Clone());
        }

        protected override void OnRPCReqSaveEventFlag(bool[] flags)
        {
            _record.EventFlags = (bool[])flags.Clone();
        }

        protected override void OnRPCReqItemInfo()
        {
            SendRPCResItemInfo(_record.Items.ToArray());
        }

        protected override void OnRPCReqAchievement()
        {
            SendRPCResAchievement(_record.Achievements.ToArray());
        }

        protected override void OnRPCReqActiveMission()
        {
            SendRPCResActiveMission(_record.Missions.ToArray());
        }

        /// <summary>The goods sold for real money and their store product IDs (ItemMall table).</summary>
        protected override void OnRPCReqReqTotalProductID()
        {
            uint[] ids;
            string[] products;
            ItemMallAttributeData.GetCashItemList(out ids, out products);
            SendRPCResTotalProductID(ids ?? new uint[0], products ?? new string[0]);
        }

        /// <summary>
        /// Recovers energy for the whole recovery periods passed (Parameter 31 seconds each, up to
        /// Parameter 3), then sends the props again.
        /// </summary>
        protected override void OnRPCReqSyncProperty()
        {
            int max = Parameter(3, 20), cd = Parameter(31, 900);
            DateTime now = DateTime.Now;
            if (_record.Energy >= max)
                _record.EnergyRecoveryTime = now;
            else
            {
                int periods = (int)((now - _record.EnergyRecoveryTime).TotalSeconds / cd);
                _record.Energy = (uint)Math.Min(max, _record.Energy + periods);
                _record.EnergyRecoveryTime = _record.Energy >= max ? now : _record.EnergyRecoveryTime.AddSeconds(periods * cd);
            }
            SendProps();
            SendRPCResSyncProperty(true);
        }

        /// <summary>The record keeps no pending notices.</summary>
        protected override void OnRPCReqConfirmMsg()
        {
            SendRPCResConfirmMsg(new ConfirmMsgData[0]);
        }

        protected override void OnRPCReqRecieveMailCount()
        {
            SendRPCResRecieveMailCount(_record.Mail.Count);
        }

        /// <summary>The day-limited goods of the ItemMall table, less what was bought today.</summary>
        protected override void OnRPCReqMallDayLimited()
        {
            var list = new List<MallDayLimitedData>();
            var items = ItemMallAttributeData.GetDayLimitedItems();
            while (items.MoveNext())
            {
                ItemMallAttributeData goods;
                if (!ItemMallAttributeData.TryGetItemMallAttribute(items.Current, out goods))
                    continue;
                int bought;
                _record.BoughtToday.TryGetValue(goods.ItemMallID, out bought);
                list.Add(new MallDayLimitedData
                {
                    ItemMallID = goods.ItemMallID, MaxCount = goods.LimitedAmount,
                    RemainCount = goods.LimitedAmount - bought, Price = goods.CurrencyAmount,
                });
            }
            SendRPCResMallDayLimited(list.ToArray());
        }

        /// <summary>The time left until the next ad may be watched (Parameter 34 seconds after the last).</summary>
        protected override void OnRPCReqGetWatchCMCooldown()
        {
            TimeSpan left = _record.LastWatchCM.AddSeconds(Parameter(34, 10800)) - DateTime.Now;
            // LobbyAgentBase has no Send wrapper for this answer.
            SendRPC((int)RPC.ResGetWatchCMCooldown, left > TimeSpan.Zero ? left : TimeSpan.Zero, _record.LastWatchCM);
        }

        protected override void OnRPCReqFriendList()
        {
            SendRPCResFriendList(_record.Friends.ToArray());
        }
    }
}
