/*
 * Loads mission and achievement definitions from XML. Each row goes to MissionAttributeData.Data
 * or, when any of its conditions is M_PVPRank, to PvPMissionAttributeData.Data. After all rows are
 * read, _BuildCacheData walks MissionAttributeData.Data only and fills three static lookups:
 * distinct condition values per condition type, the first achievement condition per composite key,
 * and the mission IDs sharing a composite key. The composite key packs the condition type into the
 * high 32 bits and the condition value into the low 32 bits. The static query methods read only
 * these caches, so they return false until FileParser has run.
 */
using Zenlebex.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using CommonLogger = Zenlebex.Framework.Logging.CommonLogger;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// One instance per mission row, stored by UID; the nested types below hold the row's
    /// conditions and reward.
    /// </summary>
    public class MissionAttributeData : BaseData<UInt32, MissionAttributeData>
    {

        /// <summary>
        /// 以condiType + condiVal做為key(人、獸寵來自單一類型團任務)
        /// </summary>
        protected static Dictionary<UInt64, List<UInt32>> _dictMissionCondi;

        /// <summary>
        /// 以condiType + condiVal做為key(成就的發動條件)
        /// </summary>
        protected static Dictionary<UInt64, MissionConditionData> _dictAcheiveCondi;


        /// <summary>
        /// 以condiType做為key(類似：特定等級、特定人物ID + 期望值數量 => 找到目標達成)
        /// </summary>
        protected static Dictionary<Int32, List<UInt32>> _dictCondiValuesByType;



        /// <summary>
        /// Creates the three caches empty, so the query methods return false instead of throwing
        /// before any file is parsed; nothing in this class clears them afterwards.
        /// </summary>
        static MissionAttributeData()
        {
            _dictAcheiveCondi = new Dictionary<UInt64, MissionConditionData>();
            _dictMissionCondi = new Dictionary<UInt64, List<UInt32>>();
            _dictCondiValuesByType = new Dictionary<int, List<uint>>();
        }

        /// <summary>
        /// Returns the live struct enumerator of the achievement cache, one entry per composite
        /// key. Its MoveNext throws if the cache changes while the enumerator is in use, for
        /// example during another FileParser run.
        /// </summary>
        public static Dictionary<UInt64, MissionConditionData>.Enumerator GetAllAchieveCondition()
        {
            return _dictAcheiveCondi.GetEnumerator();
        }

        #region ----- Property ---------------------------------
        /// <summary>
        /// 任務ID
        /// </summary>
        public UInt32 UID { get; private set; }
        /// <summary>
        /// 前置任務ID
        /// </summary>
        public UInt32 Predecessor { get; private set; }
        /// <summary>
        /// 標題
        /// </summary>
        public string Title { get; private set; }
        /// <summary>
        /// 說明
        /// </summary>
        public string Comment { get; private set; }
        /// <summary>
        /// 任務類型
        /// </summary>
        public Int32 Type { get; private set; }
        /// <summary>
        /// 重置類型
        /// </summary>
        public Int32 ResetMode { get; private set; }
        /// <summary>
        /// 開始時間
        /// </summary>
        public DateTime StartTime { get; private set; }
        /// <summary>
        /// 結束時間
        /// </summary>
        public DateTime EndTime { get; private set; }
        /// <summary>
        /// 條件清單
        /// </summary>
        public Dictionary<Int32, MissionConditionData> Conditions { get; private set; }
        /// <summary>
        /// 獎勵
        /// </summary>
        public MissionRewardData Reward { get; private set; }
        /// <summary>
        /// 是否廣播給大家看
        /// </summary>
        public bool Broadcast { get; private set; }
        #endregion ----- Property --------------------------------

        #region ----- Override ---------------------------------


        /// <summary>
        /// Walks every condition of every mission the enumerator supplies. Each condition's value
        /// is added once to its type's value list. A condition of achievement type is stored in
        /// _dictAcheiveCondi only if its key is new. Any other condition appends the owning mission
        /// ID to the list under its key. Example: CONDITION1 = 3 with VOLUME 5 gives key (3
        /// &lt;&lt; 32) | 5 = 12884901893, and since 3 is an achievement type, the condition object
        /// itself is cached under that key.
        /// </summary>
        protected static void _BuildCacheData(Dictionary<UInt32, MissionAttributeData>.Enumerator it)
        {
            while (it.MoveNext())
            {
                var iter = it.Current.Value.Conditions.GetEnumerator();
                while (iter.MoveNext())
                {
                    // Empty slots parsed as type 0 fall outside the achievement range, so they are
                    // indexed like mission conditions under type 0 and key (0 << 32) | value.
                    var condiID = (int)iter.Current.Value.Type;
                    var condiVal = iter.Current.Value.ConditionValue;

                    // The key comes from type and value only; ConditionCount plays no part, so
                    // conditions that differ only in count share a key.
                    UInt64 idkey = _GetUid(condiID, condiVal);
                    bool isAchievement = IsAcheviement(condiID);
                    List<UInt32> values;
                    if (!_dictCondiValuesByType.TryGetValue(condiID, out values))
                    {
                        values = new List<UInt32>();
                        _dictCondiValuesByType.Add(condiID, values);
                    }

                    // IndexOf is a linear scan that keeps each type's value list free of repeats,
                    // in first-seen order.
                    if (values.IndexOf(condiVal) < 0)
                    {
                        values.Add(condiVal);
                    }


                    if (isAchievement)
                    {
                        // When several missions use the same achievement type and value, only the
                        // first condition met during enumeration is kept, and later ones are not
                        // stored.
                        if (!_dictAcheiveCondi.ContainsKey(idkey))
                        {
                            _dictAcheiveCondi.Add(idkey, iter.Current.Value);
                        }
                    }
                    if (!isAchievement)
                    {
                        List<UInt32> listMissionIDs;
                        if (!_dictMissionCondi.TryGetValue(idkey, out listMissionIDs))
                        {
                            listMissionIDs = new List<UInt32>();
                            _dictMissionCondi.Add(idkey, listMissionIDs);
                        }

                        // There is no duplicate check here: a mission with several conditions of
                        // the same type and value adds its ID once per such condition.
                        listMissionIDs.Add(it.Current.Key);
                    }
                }


            }
        }


        /// <summary>
        /// Reads each child of the root as one mission row and fills it by element name. Element
        /// order matters only for conditions: CONDITIONn must come before CONDITIONn_COUNT and
        /// CONDITIONn_VOLUME, otherwise those two are logged and dropped. Malformed numbers or
        /// dates make a Parse call throw mid-loop. Rows already added stay in place, and the cache
        /// build at the end is skipped.
        /// </summary>
        protected override void FileParser(Stream streamData)
        {
            // 格式
            /*
<MissionAttributeData>
    <data>
        <MISSION_ID>200101001</MISSION_ID>
        <PRE_ID>0</PRE_ID>
        <TITLE></TITLE>
        <COMMENT></COMMENT>
        <TYPE>1</TYPE>
        <RESET_MODE>0</RESET_MODE>
        <TIME_START></TIME_START>
        <TIME_END></TIME_END>
        <CONDITION1>3</CONDITION1>
        <CONDITION1_COUNT>1</CONDITION1_COUNT>
        <CONDITION1_VOLUME>5</CONDITION1_VOLUME>
        <CONDITION2>0</CONDITION2>
        <CONDITION2_COUNT>0</CONDITION2_COUNT>
        <CONDITION2_VOLUME>0</CONDITION2_VOLUME>
        <CONDITION3>0</CONDITION3>
        <CONDITION3_COUNT>0</CONDITION3_COUNT>
        <CONDITION3_VOLUME>0</CONDITION3_VOLUME>
        <REWARD>3</REWARD>
        <REWARD_COUNT>1</REWARD_COUNT>
        <REWARD_VOLUME>1</REWARD_VOLUME>
        <BROADCAST>0</BROADCAST>
    </data>
</MissionAttributeData >
             */

            // 將資料展開為XML
            var doc = new XmlDocument();
            // The whole stream is loaded into memory; malformed XML throws XmlException before any
            // row is added.
            doc.Load(streamData);

            // 取得Root Node
            var rootNode = doc.DocumentElement;

            // 逐列處理
            foreach (XmlNode dataNode in rootNode.ChildNodes)
            {
                // 新增一筆資料
                var newData = new MissionAttributeData();

                // 初始化
                newData.Conditions = new Dictionary<Int32, MissionConditionData>();
                // Each row gets its own reward object and empty condition map. Rows without REWARD
                // or CONDITION elements therefore still expose a non-null Reward of type None and
                // an empty Conditions.
                newData.Reward = new MissionRewardData();
                // new DateTime() is DateTime.MinValue, which remains when TIME_START or TIME_END
                // is empty or absent.
                newData.StartTime = new DateTime();
                newData.EndTime = new DateTime();

                // Set when any condition slot has type M_PVPRank (120); A_PVPRank (30) does not
                // set it. The flag decides which table receives the row.
                bool isPvpMission = false;

                foreach (XmlNode subNode in dataNode.ChildNodes)
                {
                    if (subNode.Name == "MISSION_ID")
                    {
                        UInt32 pkeyUID = UInt32.Parse(subNode.InnerText);

                        // A repeated MISSION_ID is logged and UID stays 0, so the row then goes
                        // through the add checks below under key 0.
                        if (Data.ContainsKey(pkeyUID))
                        {
                            CommonLogger.Error("[MissionAttributeData.FileParser] MissionAttributeData have the same key. MISSION_ID: " + subNode.InnerText);
                        }
                        else
                        {
                            newData.UID = pkeyUID;
                        }
                    }
                    else if (subNode.Name == "PRE_ID")
                    {
                        newData.Predecessor = UInt32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "TITLE")
                    {
                        newData.Title = subNode.InnerText;
                    }
                    else if (subNode.Name == "COMMENT")
                    {
                        newData.Comment = subNode.InnerText;
                    }
                    else if (subNode.Name == "TYPE") // 任務類型
                    {
                        newData.Type = Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "RESET_MODE")
                    {
                        newData.ResetMode = Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "TIME_START")
                    {
                        // DateTime.Parse uses the current culture's formats, so the same text can
                        // parse differently under different culture settings.
                        if (!string.IsNullOrEmpty(subNode.InnerText))
                            newData.StartTime = DateTime.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "TIME_END")
                    {
                        if (!string.IsNullOrEmpty(subNode.InnerText))
                            newData.EndTime = DateTime.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name.Contains("CONDITION"))
                    {
                        // "CONDITION" is nine characters, so the character at index 9 is the slot
                        // number: CONDITION1, CONDITION1_COUNT and CONDITION1_VOLUME all give 1.
                        // Only that one digit is read, and a non-digit there makes Int32.Parse
                        // throw.
                        Int32 index = Int32.Parse(subNode.Name.Substring(9, 1));

                        // An exact name match marks the slot's type element; the suffixed names
                        // fall through to the VOLUME and COUNT branches.
                        if (subNode.Name == "CONDITION" + index)
                        {
                            MissionConditionData condition = new MissionConditionData();
                            // The cast accepts any integer without checking that it names a
                            // ConditionType member.
                            condition.Type = (MissionConditionData.ConditionType)Int32.Parse(subNode.InnerText);

                            if (isPvpMission == false && condition.Type == MissionConditionData.ConditionType.M_PVPRank)
                            {
                                isPvpMission = true;
                            }

                            // If a slot's type element appears twice, the first is kept and the
                            // second is dropped without a log entry.
                            if (!newData.Conditions.ContainsKey(index))
                            {
                                newData.Conditions.Add(index, condition);
                            }
                        }
                        else if (subNode.Name.Contains("VOLUME"))
                        {
                            // VOLUME feeds ConditionValue, which forms part of the cache key,
                            // while COUNT feeds ConditionCount. In the sample, CONDITION1 = 3,
                            // COUNT 1 and VOLUME 5 yield Type 3, ConditionCount 1 and
                            // ConditionValue 5.
                            if (!newData.Conditions.ContainsKey(index))
                            {
                                CommonLogger.Error("[MissionAttributeData.FileParser] MissionAttributeData MISSION_ID: " + newData.UID + " does't have condition CONDITION" + index);
                            }
                            else
                            {
                                // MissionConditionData is a class, so changing the fetched object
                                // updates the one held in Conditions.
                                var condition = newData.Conditions[index];
                                condition.ConditionValue = UInt32.Parse(subNode.InnerText);
                            }
                        }
                        else if (subNode.Name.Contains("COUNT"))
                        {
                            if (!newData.Conditions.ContainsKey(index))
                            {
                                CommonLogger.Error("[MissionAttributeData.FileParser] MissionAttributeData MISSION_ID: " + newData.UID + " does't have condition CONDITION" + index);
                            }
                            else
                            {
                                var condition = newData.Conditions[index];
                                condition.ConditionCount = UInt32.Parse(subNode.InnerText);
                            }
                        }
                    }
                    else if (subNode.Name == "REWARD")
                    {
                        // Cast without validation, like the condition type; REWARD_COUNT and
                        // REWARD_VOLUME write into the same Reward object in any element order.
                        newData.Reward.Type = (MissionRewardData.RewardType)Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "REWARD_VOLUME")
                    {
                        newData.Reward.RewardValue = UInt32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "REWARD_COUNT")
                    {
                        newData.Reward.RewardCount = UInt32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "BROADCAST")
                    {
                        // Only the exact text "1" yields true; "true", " 1" or any other text
                        // gives false.
                        newData.Broadcast = subNode.InnerText == "1" ? true : false;
                    }
                }

                // 加入新的資料行
                if (isPvpMission)
                {
                    // A PvP row whose UID is already in the PvP table is skipped without logging.
                    // PvP rows never reach MissionAttributeData.Data, so the caches built below
                    // hold none of their conditions.
                    if (!PvPMissionAttributeData.Data.ContainsKey(newData.UID))
                    {
                        PvPMissionAttributeData.Data.Add(newData.UID, newData);
                    }
                }
                else
                {
                    // A row whose UID is already stored, including 0 after a duplicate, is dropped
                    // here without a log entry.
                    if (!MissionAttributeData.Data.ContainsKey(newData.UID))
                    {
                        MissionAttributeData.Data.Add(newData.UID, newData);
                    }
                }

            }

            // Runs once, after every row of this stream has been stored, and enumerates
            // MissionAttributeData.Data only.
            _BuildCacheData(Data.GetEnumerator());
        }

        #endregion

        #region Attributes
        /// <summary>
        /// 任務條件內容
        /// </summary>
        public class MissionConditionData
        {
            /// <summary>
            /// 條件類型
            /// </summary>
            public ConditionType Type;
            /// <summary>
            /// 條件值
            /// </summary>
            public UInt32 ConditionValue;
            /// <summary>
            /// 條件數量
            /// </summary>
            public UInt32 ConditionCount;

            /// <summary>遊戲規則事件
            /// 事件編號必須和程式碼內相同
            /// 措其增加機制，在此先在遊戲邏輯上先判定事件已經發生後呼叫行為管理來找相關的任務資訊
            /// 再由任務管理員做任務資訊的更新。
            /// 此事件命名或為對應的語系
            /// </summary>
            public enum ConditionType
            {
                #region 勳章
                /// <summary>
                /// 勳章條件開始
                /// </summary>
                AchievementConditionStart = 0,

                /// <summary>
                ///八大成就是為用戶上次登入時起, 變數有更新就計數, 若上次登入與登入前後都沒有更新則不計數
                /// </summary>
                /// <summary>
                /// 登入, 記錄: 登入次數
                /// </summary>
                A_Login = 1,
                /// <summary>
                /// 贈出體力, 記錄:
                /// 贈送體力數量
                /// </summary>
                A_SendFriendPointCount = 2,
                /// <summary>
                /// 總共擁有的好友數
                /// </summary>
                A_FriendCount = 3,
                /// <summary>
                /// 商城點數, 記錄:
                /// 獲得商城點數
                /// </summary>
                A_MallPointCount = 4,
                /// <summary>
                ///  金幣消費, 記錄:
                /// 消費金幣數量
                /// </summary>
                A_GamePointConsumption = 5,
                /// <summary>
                /// 商城點數消費, 記錄:
                /// 商城點數消費數量
                /// </summary>
                A_MallPointConsumption = 6,
                /// <summary>
                /// 隊伍擴充, 記錄: 隊伍空格擴充數量
                /// </summary>
                A_TroopExpansionCount = 7,

                /// <summary>
                /// 參與挑戰, 記錄: 參與比賽次數
                /// </summary>
                A_CompetitionParticipationCount = 8,
                /// <summary>
                /// 優勝, 記錄:
                /// 挑戰比賽勝利
                /// </summary>
                A_CompetitionWinsCount = 9,
                /// <summary>
                /// 連續優勝, 記錄:
                /// 連續勝利次數
                /// </summary>
                A_CompetitionWinningStreakCount = 10,
                /// <summary>
                /// 戰力累積, 記錄:
                /// 當前隊伍的戰力
                /// </summary>
                A_CompetitionPowerPoint = 11,

                /// <summary>
                /// 強化, 記錄:
                /// 強化次數
                /// </summary>
                A_EnhanceCount = 12,
                /// <summary>
                /// 進化, 記錄:
                /// 進化次數
                /// </summary>
                A_EvolutionCount = 13,
                /// <summary>
                /// 死亡, 記錄:
                /// 出差死亡次數
                /// </summary>
                A_DeathCount = 14,
                /// <summary>
                /// 死亡後復活記錄, 記錄:
                /// 死亡復活次數
                /// </summary>
                A_ReviveCount = 15,
                /// <summary>
                /// 贈送票券, 記錄:
                /// 贈送票券數量
                /// </summary>
                A_FriendPointConsumption = 16,
                /// <summary>
                /// 特定角色持有, 記錄:
                /// 滿足條件角色
                /// </summary>
                A_SpecificCharacter = 17,
                /// <summary>
                /// 角色數量, 記錄:
                /// 擁有角色數量
                /// </summary>
                A_CharacterCount = 18,
                /// <summary>
                /// 角色星數, 記錄:
                /// 擁有滿足星級角色數
                /// </summary>
                A_CharacterStar = 19,
                /// <summary>
                /// 角色等級, 記錄:
                /// 擁有滿足等級角色數
                /// </summary>
                A_CharacterLevel = 20,
                /// <summary>
                /// 持有屬性角色數, 記錄:
                /// 持有指定屬性的角色數量
                /// </summary>
                A_CharacterElement = 21,
                /// <summary>
                /// 殺敵累積, 記錄:
                /// 擊殺怪物數量
                /// </summary>
                A_MobKillCount = 22,
                /// <summary>
                /// 通過特定關卡, 記錄:
                /// 滿足條件關卡
                /// </summary>
                A_SpecificLevel = 23,
                /// <summary>
                /// 收穫累積, 記錄:
                /// 完成關卡數量
                /// </summary>
                A_LevelClearCount = 24,

                /// <summary>
                /// 持有道具, 記錄:
                /// 滿足條件道具
                /// </summary>
                A_Equipment = 25,

                /// <summary>
                /// //材料背包擴充次數
                /// </summary>
                A_MaterialBagExpansion = 26,
                /// <summary>
                /// //裝備背包擴充次數
                /// </summary>
                A_EquipBagExpansion = 27,
                /// <summary>
                /// //角色背包擴充次數
                /// </summary>
                A_CharacterBagExpansion = 28,
                /// <summary>
                /// //角色圖鑑收集數量
                /// </summary>
                A_CharacterBook = 29,
                /// <summary>
                /// //PVP排名
                /// </summary>
                A_PVPRank = 30,
                /// <summary>
                /// //VIP等級
                /// </summary>
                A_VIPLv = 31,
                /// <summary>
                /// 勳章條件結束
                /// </summary>
                AchievementConditionMax = 32,
                #endregion

                #region 任務

                /// <summary>
                /// 任務條件開始
                /// </summary>
                MissionConditionStart = 100,

                /// <summary>
                /// 送出體力
                /// 送出體力數量
                /// </summary>
                M_SendFriendPointCount = 101,

                /// <summary>
                /// 獲得金幣
                /// 獲得金幣數量
                /// </summary>
                M_GamePointCount = 102,

                /// <summary>
                /// 商城點數
                /// 獲得商城點數
                /// </summary>
                M_MallPointCount = 103,

                /// <summary>
                ///  商城點數消費
                /// 商城點數消費數量
                /// </summary>
                M_MallPointConsumption = 104,

                /// <summary>
                /// 挑戰參與
                /// 參與挑戰次數
                /// </summary>
                M_InfiniteChallengeParticipationCount = 105,

                /// <summary>
                /// 挑戰關卡
                /// 挑戰關卡勝利次數
                /// </summary>
                M_InfiniteChallengeClearRound = 106,

                /// <summary>
                /// 挑戰競技戰鬥
                /// 參與挑戰
                /// </summary>
                M_CompetitionParticipationCount = 107,

                /// <summary>
                /// 挑戰競技戰鬥
                /// 挑戰競技戰鬥勝利
                /// </summary>
                M_CompetitionWinsCount = 108,
                /// <summary>
                /// 挑戰競技戰鬥
                /// 連續勝利次數
                /// </summary>
                M_CompetitionWinningStreakCount = 109,

                /// <summary>
                /// 挑戰競技戰鬥
                /// 當前隊伍的戰力
                /// </summary>
                M_CompetitionPowerPoint = 110,


                /// <summary>
                /// 強化次數
                /// 強化次數
                /// </summary>
                M_EnhanceCount = 111,

                /// <summary>
                /// 進化
                /// 進化次數
                /// </summary>
                M_EvolutionCount = 112,

                /// <summary>
                ///  票券消費
                /// 消費票券數量
                /// </summary>
                M_FriendPointConsumption = 113,

                /// <summary>
                /// 商城抽獎
                /// 商城抽獎次數
                /// </summary>
                M_MallLottery = 114,

                /// <summary>
                /// 週迴王者挑戰次數
                /// 週迴王者積分
                /// </summary>
                M_WorldBossPoint = 115,
                /// <summary>
                /// 特定角色總數
                /// 持有指定角色總數
                /// </summary>
                M_CharacterCount = 116,
                /// <summary>
                /// 持有滿足星級的角色
                /// 持有滿足星級的角色數
                /// </summary>
                M_CharacterStar = 117,
                /// <summary>
                ///  持有滿足等級的角色
                /// 持有滿足等級的角色數
                /// </summary>
                M_CharacterLevel = 118,
                /// <summary>
                /// 持有指定屬性的角色數量
                /// 持有指定屬性的角色數量
                /// </summary>
                M_CharacterElement = 119,
                /// <summary>
                /// //PVP排名
                /// //PVP排名
                /// </summary>
                M_PVPRank = 120,
                /// <summary>
                /// 擊殺怪物數量
                /// 擊殺怪物數量
                /// </summary>
                M_MobKillCount = 121,
                /// <summary>
                /// 移動到特定關卡
                /// 滿足條件關卡
                /// </summary>
                M_SpecificLevel = 122,
                /// <summary>
                /// 完成關卡數量
                /// 完成關卡數量
                /// </summary>
                M_LevelClearCount = 123,
                /// <summary>
                /// 使用道具次數
                /// </summary>
                M_UseItemCount = 124,
                /// <summary>
                ///  獲得Buff次數
                /// </summary>
                M_GetBuffCount = 125,
                /// <summary>
                /// //VIP等級
                /// </summary>
                M_VIPLv = 126,

                /// <summary>
                /// 任務條件結束
                /// </summary>
                MissionConditionMax = 127,

                #endregion
            }
        }

        /// <summary>
        /// 可領取種類
        /// </summary>
        public class MissionRewardData
        {
            /// <summary>
            /// 獎勵種類
            /// </summary>
            public RewardType Type;
            /// <summary>
            /// 獎勵值
            /// </summary>
            public UInt32 RewardValue;
            /// <summary>
            /// 獎勵數量
            /// </summary>
            public UInt32 RewardCount;

            /// <summary>
            /// 獎勵種類
            /// </summary>
            public enum RewardType
            {
                /// <summary>
                /// 無獎勵
                /// </summary>
                None = 0,
                /// <summary>
                ///道具
                /// </summary>
                Item,
                /// <summary>
                ///角色
                /// </summary>
                Character,
                /// <summary>
                ///裝備
                /// </summary>
                Equipment,

                /// <summary>
                /// 角色背包數（上限)
                /// </summary>
                CharacterBag,
                /// <summary>
                /// 裝備背包數（上限)
                /// </summary>
                EquipmentBag,
                /// <summary>
                /// 素材背包數（上限)
                /// </summary>
                MaterialBag

            }
        }

        /// <summary>
        /// 以condiType + condiVal做為key(人、獸寵來自單一類型團任務)
        /// </summary>
        public static bool HasCondiOfMission(int condiID, UInt32 condiVal)
        {
            // Looks the composite key up in the achievement cache, so this is true only for types
            // IsAcheviement accepts whose type and value occur in a parsed, non-PvP mission.
            return _dictAcheiveCondi.ContainsKey(_GetUid(condiID, condiVal));
        }

        /// <summary>
        /// 以condiType + condiVal做為key(人、獸寵來自單一類型團任務)
        /// </summary>
        public static bool TryGetCondiOfMissions(int condiID, UInt32 condiVal, out List<UInt32> missionIDs)
        {
            // The list handed out is the cached instance itself and may repeat an ID; any change
            // the caller makes alters the cache.
            missionIDs = null;
            return _dictMissionCondi.TryGetValue(_GetUid(condiID, condiVal), out missionIDs);
        }

        /// <summary>
        /// Gives the distinct ConditionValue entries seen for a condition type across
        /// MissionAttributeData.Data, in first-seen order.
        /// </summary>
        public static bool TryGetCondiValueByType(int condiID, out List<UInt32> condiVals)
        {
            return _dictCondiValuesByType.TryGetValue(condiID, out condiVals);
        }


        /// <summary>
        /// Types 1 to 99 count as achievements: 30 (A_PVPRank) is one, while 120 (M_PVPRank), 0 and
        /// the marker 100 are not. The marker AchievementConditionMax (32) also passes this test.
        /// </summary>
        public static bool IsAcheviement(int condiID)
        {
            return condiID > 0 && condiID < 100;
        }



        /// <summary>
        /// 描述: 是否滿足條件
        /// </summary>
        /// <param name="condiID">條件類別</param>
        /// <param name="curCondiCount">目前條件數</param>
        /// <param name="needCondiCount">完成條件數</param>
        /// <returns></returns>
        public static bool IsSatisfyCondition(int condiID, UInt32 curCondiCount, UInt32 needCondiCount)
        {
            // A current count of zero never satisfies; the condition type decides whether the
            // count is compared with <= or with the default >=.
            return SatisfyCondiCompRule.IsSatisfyCondition(condiID, curCondiCount, needCondiCount);
        }

        /// <summary>
        /// Packs condiID into the upper 32 bits and the value into the lower 32. Example: condiID
        /// 120 and value 1 give 120 × 4294967296 + 1 = 515396075521.
        /// </summary>
        protected static UInt64 _GetUid(Int32 condiID, UInt32 icondiVal)
        {
            // Widening the unsigned value to Int64 zero-fills the high half, so the OR cannot
            // disturb the type bits.
            Int64 devider = icondiVal;
            Int64 pkey = condiID;
            // 8 * 4 is a 32-bit shift; a negative condiID would set the top bits, and the cast to
            // UInt64 keeps them.
            return (UInt64)((pkey << 8 * 4) | devider);
        }
    }
    #endregion Attributes
}
