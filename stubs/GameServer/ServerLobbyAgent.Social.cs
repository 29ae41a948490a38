// Stand-in for the game server's lobby agent, social part: mail, missions and achievements,
// friends (among the server's accounts), account binding and the GM command the NFC unlock sends.
using System;
using System.Linq;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

namespace Zenlebex.GameServer
{
    public partial class ServerLobbyAgent
    {
        /// <summary>Friend points a present gives to each side, once a day per friend.</summary>
        public const uint PresentPoints = 10;

        static PlayerRecord Member(ulong memberID)
        {
            Player p = ServerStandIns.Game.Players.FirstOrDefault(x => x.Record.MemberID == memberID);
            return p == null ? null : p.Record;
        }

        protected override void OnRPCReqMailBoxInfo()
        {
            SendRPCResMailBoxInfo(_record.Mail.ToArray());
        }

        /// <summary>Moves the mail's item into the record; the mail goes.</summary>
        void Receive(MailItemData mail)
        {
            _record.Mail.Remove(mail);
            if (mail.TypeID == ItemAttributeData.FriendPointID) _record.FriendPoint += mail.Quantity;
            else _record.Give(mail.TypeID, mail.Quantity);
        }

        protected override void OnRPCReqRecieveMailItem(ulong rowID)
        {
            int i = _record.Mail.FindIndex(m => m.RowID == rowID);
            if (i < 0)
            {
                SendRPCResRecieveMailItem(false, new MailItemData { RowID = rowID }, new MailItemData { RowID = rowID });
                return;
            }
            MailItemData mail = _record.Mail[i];
            Receive(mail);
            SendProps();
            // RowID 0 in the mail after tells the client it is gone.
            SendRPCResRecieveMailItem(true, mail, new MailItemData());
            OnRPCReqRecieveMailCount();
        }

        protected override void OnRPCReqRecieveAllMailItem()
        {
            foreach (MailItemData mail in _record.Mail.ToArray()) Receive(mail);
            SendProps();
            SendRPCResRecieveAllMailItem(_record.Mail.ToArray());
            OnRPCReqRecieveMailCount();
        }

        protected override void OnRPCReqUpdateAchievement(MissionConditionData[] data)
        {
            foreach (MissionConditionData d in data)
            {
                _record.Achievements.RemoveAll(a => a.Type == d.Type && a.ConditionValue == d.ConditionValue);
                _record.Achievements.Add(d);
            }
            SendRPCResUpdateAchievement(true);
        }

        /// <summary>Keeps the client's counts of active missions of the same reset count.</summary>
        protected override void OnRPCReqUpdateMission(MissionData[] missions)
        {
            var ok = new bool[missions.Length];
            var reason = new int[missions.Length];
            for (int n = 0; n < missions.Length; n++)
            {
                int i = _record.Missions.FindIndex(m => m.MissionID == missions[n].MissionID);
                reason[n] = (int)(i < 0 ? MissionFailedUpdate.MissionNoStartCannotFoundMission
                    : _record.Missions[i].ResetCount != missions[n].ResetCount ? MissionFailedUpdate.ResetTimesNotSame : MissionFailedUpdate.None);
                ok[n] = reason[n] == (int)MissionFailedUpdate.None;
                if (ok[n]) _record.Missions[i] = missions[n];
            }
            SendRPCResUpdateMission(missions.Select(m => (int)m.MissionID).ToArray(), ok, reason);
        }

        protected override void OnRPCReqCheckMissionComplete(int[] missionID)
        {
            bool[] ok = missionID.Select(id => _record.IsSatisfied((uint)id)).ToArray();
            SendRPCResCheckMissionComplete(missionID, ok, ok.Select(s => (int)(s ? MissionNoFinishedReason.None : MissionNoFinishedReason.UnSatisfiedCondiCount)).ToArray());
        }

        /// <summary>Gives the reward of each satisfied mission once (Mission table); a second time is refused as already taken.</summary>
        protected override void OnRPCReqGetMissionReward(int[] missionID)
        {
            int n = missionID.Length;
            bool[] ok = new bool[n], already = new bool[n];
            int[] reason = new int[n];
            for (int i = 0; i < n; i++)
            {
                uint id = (uint)missionID[i];
                already[i] = _record.MissionsRewarded.Contains(id);
                ok[i] = !already[i] && _record.IsSatisfied(id);
                reason[i] = (int)(ok[i] || already[i] ? MissionNoFinishedReason.None : MissionNoFinishedReason.UnSatisfiedCondiCount);
                if (!ok[i]) continue;
                _record.MissionsRewarded.Add(id);
                MissionAttributeData.MissionRewardData r = MissionAttributeData.Data[id].Reward;
                switch (r.Type)
                {
                    case MissionAttributeData.MissionRewardData.RewardType.CharacterBag: _record.MaxCharAmount += r.RewardCount; break;
                    case MissionAttributeData.MissionRewardData.RewardType.EquipmentBag: _record.MaxEquipAmount += r.RewardCount; break;
                    case MissionAttributeData.MissionRewardData.RewardType.MaterialBag: _record.MaxMaterialAmount += r.RewardCount; break;
                    default: _record.Give(r.RewardValue, r.RewardCount); break;
                }
            }
            SendProps();
            SendRPCResGetMissionReward(missionID, ok, already, reason);
        }

        /// <summary>The server's other accounts that are not in the friend list yet.</summary>
        protected override void OnRPCReqFriendRecommend()
        {
            SendRPCResFriendRecommend(ServerStandIns.Game.Players.Select(p => p.Record)
                .Where(r => r.MemberID != _record.MemberID && !_record.Friends.Any(f => f.FriendID == r.MemberID))
                .Select(r => new RecommendPlayerInfoData { MemberID = r.MemberID, Nickname = r.Nickname }).ToArray());
        }

        FriendInfoData Entry(PlayerRecord r, bool fromFriend)
        {
            return new FriendInfoData { FriendID = r.MemberID, Nickname = r.Nickname, IsFromFriend = fromFriend, CharData = r.Chars[0] };
        }

        bool IsFull(PlayerRecord r)
        {
            return r.Friends.Count(f => f.IsAccepted) >= r.MaxFriendAmount;
        }

        /// <summary>An invite waits in both lists until the other side accepts; refused when either list is full.</summary>
        protected override void OnRPCReqFriendInvite(ulong friendID)
        {
            PlayerRecord other = Member(friendID);
            bool ok = other != null && other != _record && !IsFull(_record) && !IsFull(other) && !_record.Friends.Any(f => f.FriendID == friendID);
            if (ok)
            {
                _record.Friends.Add(Entry(other, false));
                other.Friends.Add(Entry(_record, true));
            }
            SendRPCResFriendInvite(ok, friendID);
        }

        /// <summary>Edits the friend's entry in both lists (the other's when it is an account); an edit to ID 0 removes it.</summary>
        void EditFriend(ulong friendID, Func<FriendInfoData, FriendInfoData> edit)
        {
            Edit(_record, friendID, edit);
            PlayerRecord other = Member(friendID);
            if (other != null) Edit(other, _record.MemberID, edit);
        }

        static void Edit(PlayerRecord r, ulong friendID, Func<FriendInfoData, FriendInfoData> edit)
        {
            int i = r.Friends.FindIndex(f => f.FriendID == friendID);
            if (i < 0) return;
            FriendInfoData f2 = edit(r.Friends[i]);
            if (f2.FriendID == 0) r.Friends.RemoveAt(i); else r.Friends[i] = f2;
        }

        protected override void OnRPCReqFriendAccept(ulong friendID)
        {
            bool ok = !IsFull(_record) && _record.Friends.Any(f => f.FriendID == friendID && f.IsFromFriend && !f.IsAccepted);
            if (ok) EditFriend(friendID, f => { f.IsAccepted = true; return f; });
            SendRPCResFriendAccept(ok, friendID);
        }

        protected override void OnRPCReqFriendDelete(ulong friendID)
        {
            bool ok = _record.Friends.Any(f => f.FriendID == friendID);
            EditFriend(friendID, f => new FriendInfoData());
            SendRPCResFriendDelete(ok, friendID);
        }

        /// <summary>Once a day per friend: both sides get PresentPoints friend points; counts A_SendFriendPointCount.</summary>
        protected override void OnRPCReqPresentFriendPoint(ulong friendID)
        {
            DateTime now = DateTime.Now;
            if (_record.Friends.Any(f => f.FriendID == friendID && f.IsAccepted && f.LastPresentTime.Date != now.Date))
            {
                EditFriend(friendID, f => { f.LastPresentTime = now; return f; });
                _record.FriendPoint += PresentPoints;
                PlayerRecord other = Member(friendID);
                if (other != null) other.FriendPoint += PresentPoints;
                _record.AddAchievement((int)MissionAttributeData.MissionConditionData.ConditionType.A_SendFriendPointCount, 0, 1);
                SendProps();
            }
            SendRPCResPresentFriendPoint();
        }

        protected override void OnRPCReqGetBoundAccount()
        {
            SendRPCResGetBoundAccount(_record.Bound.Select(b => (ushort)(AccountType)Enum.Parse(typeof(AccountType), b.Split(':')[0])).ToArray());
        }

        /// <summary>The member the sign-in account belongs to, 0 for none.</summary>
        protected override void OnRPCReqGetBoundMember(string account, ushort accountType)
        {
            string key = (AccountType)accountType + ":" + account;
            Player p = ServerStandIns.Game.Players.FirstOrDefault(x => x.Record.Bound.Contains(key));
            SendRPCResGetBoundMember(p == null ? 0 : p.Record.MemberID, true);
        }

        /// <summary>Binds a sign-in account that no game account holds yet.</summary>
        protected override void OnRPCReqBindAccount(string account, ushort accountType)
        {
            string key = (AccountType)accountType + ":" + account;
            bool ok = !ServerStandIns.Game.Players.Any(x => x.Record.Bound.Contains(key));
            if (ok) _record.Bound.Add(key);
            SendRPCResBindAccount(0, ok);
        }

        /// <summary>The one GM command the client sends: "/add_char &lt;character type&gt;".</summary>
        protected override void OnRPCGMCommand(string cmd)
        {
            string[] words = cmd.Split(' ');
            uint type;
            if (words.Length == 2 && words[0] == "/add_char" && uint.TryParse(words[1], out type) && CharactersAttributeData.Data.ContainsKey(type))
                _record.Give(type, 1);
        }
    }
}
