// Stand-in for the game server's player database: one account's record (props, characters, items,
// troops, mail, friends, ...), seeded from PlayerRecord.xml beside the server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Zenlebex.Sqs.Common;

namespace Zenlebex.GameServer
{
    public partial class PlayerRecord
    {
        // The lobby agent's props, under the names of LobbyAgentBase's properties.
        public ulong MemberID;
        public string Nickname;
        public ulong GamePoint, MallPoint, FriendPoint, RankExp;
        public uint Energy, MaxFriendAmount, PvPRemainCount, MaxEquipAmount, MaxCharAmount, MaxMaterialAmount,
            MaxInfChlPlayCount, InfChlRemainCount, MaxWBPlayCount, WBRemainCount;
        public DateTime EnergyRecoveryTime;
        public byte CurrentTroopIndex;
        public int MaxTroopAmount, VIPLv;
        public TimeSpan PvPCDTime;

        public List<CharInfoData> Chars = new List<CharInfoData>();
        public List<EquipInfoData> Equips = new List<EquipInfoData>();
        public List<ItemInfoData> Items = new List<ItemInfoData>();
        /// <summary>Troop index to its three character IDs (0 for an empty place).</summary>
        public Dictionary<byte, ulong[]> Troops = new Dictionary<byte, ulong[]>();
        /// <summary>Character types met, and whether one reached its top level.</summary>
        public Dictionary<uint, bool> CharBook = new Dictionary<uint, bool>();
        public List<MissionData> Missions = new List<MissionData>();
        public List<MissionConditionData> Achievements = new List<MissionConditionData>();
        public List<MailItemData> Mail = new List<MailItemData>();
        public List<FriendInfoData> Friends = new List<FriendInfoData>();
        public bool[] EventFlags = new bool[0];
        /// <summary>Mall goods bought today, by goods ID.</summary>
        public Dictionary<uint, int> BoughtToday = new Dictionary<uint, int>();
        public DateTime LastWatchCM = DateTime.MinValue;
        /// <summary>What the client reported with ReqLog.</summary>
        public List<string> Logs = new List<string>();

        /// <summary>A new account's record, read from the data file.</summary>
        public static PlayerRecord Load(string path, ulong memberID, string nickname)
        {
            XElement root = XDocument.Load(path).Root;
            var r = new PlayerRecord { MemberID = memberID, Nickname = nickname, EnergyRecoveryTime = DateTime.Now };
            foreach (XAttribute a in root.Element("Props").Attributes())
            {
                FieldInfo f = typeof(PlayerRecord).GetField(a.Name.LocalName);
                f.SetValue(r, Convert.ChangeType(a.Value, f.FieldType, CultureInfo.InvariantCulture));
            }
            foreach (XElement e in root.Elements("Char"))
            {
                r.Chars.Add(new CharInfoData { CharID = U(e, "ID"), CharTypeID = (uint)U(e, "Type"), OwnerMemberID = memberID, Exp = U(e, "Exp") });
                r.CharBook[(uint)U(e, "Type")] = false;
            }
            foreach (XElement e in root.Elements("Equip"))
                r.Equips.Add(new EquipInfoData { EquipID = U(e, "ID"), EquipTypeID = (uint)U(e, "Type"), OwnerCharID = U(e, "Char") });
            foreach (XElement e in root.Elements("Item"))
                r.Items.Add(new ItemInfoData { ItemID = U(e, "ID"), ItemTypeID = (uint)U(e, "Type") });
            foreach (XElement e in root.Elements("Level"))
                r.Levels[(int)U(e, "ID")] = new LevelInfoData { LevelID = (int)U(e, "ID"), BestTime = TimeSpan.FromSeconds(U(e, "Seconds")) };
            foreach (XElement e in root.Elements("Troop"))
            {
                ulong[] chars = new ulong[3];
                string[] ids = e.Attribute("Chars").Value.Split(' ');
                for (int i = 0; i < 3 && i < ids.Length; i++)
                    chars[i] = ulong.Parse(ids[i]);
                r.Troops[(byte)U(e, "Index")] = chars;
            }
            foreach (XElement e in root.Elements("Mission"))
                r.Missions.Add(new MissionData { MissionID = (uint)U(e, "ID"), MissionCondiData = new MissionConditionData[0] });
            foreach (XElement e in root.Elements("Mail"))
                r.Mail.Add(new MailItemData
                {
                    RowID = U(e, "ID"), From = U(e, "From"), FromName = (string)e.Attribute("FromName"), DescribeID = MailDescibeType.SendByOther,
                    ItemType = (ItemType)Enum.Parse(typeof(ItemType), e.Attribute("ItemType").Value),
                    TypeID = (uint)U(e, "Type"), Quantity = (uint)U(e, "Quantity"), RemainTime = TimeSpan.FromDays(U(e, "Days")),
                });
            foreach (XElement e in root.Elements("Friend"))
                r.Friends.Add(new FriendInfoData
                {
                    FriendID = U(e, "ID"), Nickname = (string)e.Attribute("Nickname"), IsAccepted = e.Attribute("Asks") == null, IsFromFriend = e.Attribute("Asks") != null,
                    CharData = new CharInfoData { CharTypeID = (uint)U(e, "Char"), OwnerMemberID = U(e, "ID"), EquipIDs = new ulong[0] },
                });
            foreach (XElement e in root.Elements("Achievement"))
                r.Achievements.Add(new MissionConditionData { Type = (int)U(e, "Type"), ConditionValue = (uint)U(e, "Value"), ConditionCount = (uint)U(e, "Count") });
            XElement flags = root.Element("EventFlags");
            r.EventFlags = new bool[U(flags, "Count")];
            foreach (string i in flags.Attribute("Set").Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                r.EventFlags[int.Parse(i)] = true;
            return r;
        }

        /// <summary>The character's info, its mounted equipment included.</summary>
        public CharInfoData CharInfo(CharInfoData c)
        {
            c.EquipIDs = Equips.FindAll(e => e.OwnerCharID == c.CharID).ConvertAll(e => e.EquipID).ToArray();
            return c;
        }

        private static ulong U(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? 0 : ulong.Parse(a.Value, CultureInfo.InvariantCulture);
        }
    }
}
