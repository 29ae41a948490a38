using ExitGames.Client.Photon;
using System;


namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// Account type.
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// Values count from 0 in declaration order, so inserting a member shifts every later
        /// value.
        /// </summary>
        Unknown,
        Guest,
        Game,
        Facebook,
        Google,
        Twitter,
        Apple,
        OnlyPassword,
        LINE,
    }

    /// <summary>
    /// Source of billing data.
    /// </summary>
    public enum BillingDataSourceType
    {
        /// <summary>
        /// These three values match BillingSourceType member for member, so a cast between the two
        /// enums keeps its meaning only for 0 to 2. BillingSourceType.Unknown (-1) has no
        /// counterpart here.
        /// </summary>
        PC = 0,
        Google = 1,
        Apple = 2,
    }

    /// <summary>
    /// Billing source type.
    /// </summary>
    public enum BillingSourceType
    {
        Unknown = -1,
        PC = 0,
        Google = 1,
        Apple = 2,
    }

    /// <summary>
    /// Custom type code.
    /// field值如果是Enum則是byte革命，直接轉type即可，ex:type(field.GetValue(obj))
    /// 其他基本型態使用BitConverter.To()或EventData.GetCustomEventContent()
    /// Custom型態使用EventData.GetCustomeEventContent()
    /// 陣列型態使用GetCustomArrayContentForEvent()，陣列type為陣列最根本type.MakeArray()
    /// list內容先轉陣列再照上述方式使用即可
    /// </summary>
    public enum CustomTypeCode : byte
    {
        /// <summary>
        /// Codes start at 1 and each later member is one higher. Client and server must agree on
        /// every byte, so new types go after Ushort and existing ones keep their place.
        /// </summary>
        Vector2 = 1,
        Vector3,
        Vector4,
        Guid,
        DateTime,
        TimeSpan,
        Ulong,
        Uint,
        CharBookInfoTable,
        CharInfoData,
        LevelInfoData,
        RecommandPlayerInfoData,
        FriendInfoData,
        ItemInfoData,
        LootInfoData,
        CustomDateTime,
        PvPInfoData,
        PvPRecord,
        PvPSeasonData,
        MailItemData,
        InfChlLevelInfoData,
        EquipInfoData,
        WBInfoData,
        WBPlayerInfoData,
        MallDayLimitedData,
        MissionConditionData,
        MissionData,
        MemberInfoData,
        BillingData,
        ConfirmMsgData,
        Ushort
        // Won't put more than 64 enumerators
    }

    /// <summary>
    /// Enumeration of necessary confrim message button type.
    /// </summary>
    public enum ConfirmMessageEnum
    {
        CharMarkMaxLevel,
    }

    /// <summary>
    /// Reset mode.
    /// </summary>
    public enum ResetMode
    {
        None,
        Daily,
        Weekly,
        Activity,
    }

    /// <summary>
    /// Mail describe text type.
    /// </summary>
    public enum MailDescibeType
    {
        /// <summary>
        /// SendByOther is -1, outside the 0-based run of the other reasons, so adding reasons at
        /// the end never collides with it.
        /// </summary>
        SendByOther = -1,
        InventoryFull = 0,
        GetFromWorldBoss = 1,
        GetFromPvPMission = 2,
        GetFromVIPLvUp = 3,
        GetFromVIPDailyLogin = 4,
        GetFromIC = 5,
        GetFromMaxLvChar = 6,
        WatchCMReward = 7,
    }

    /// <summary>
    /// Purchase state.
    /// </summary>
    public enum PurchaseState : byte
    {
        /// <summary>
        /// Byte-backed, running from Created = 0 to CantConnectToPlatform = 8. New states belong at
        /// the end so existing values keep their meaning.
        /// </summary>
        Created,
        Purchased,
        Finished,
        PurchaseFailed,
        CantConnectToServer,
        GiveItemFailed,
        SecondAuthenticationNotReady,
        SecondAuthenticationFailed,
        CantConnectToPlatform
    }

    /// <summary>
    /// Sorting type of PvP ranking.
    /// </summary>
    public enum PvPSortEnum : byte
    {
        /// <summary>
        /// First sort by rating, sencond by count of wins.
        /// </summary>
        Rating,
        /// <summary>
        /// First sort by count of wins, second by rating.
        /// </summary>
        CountWins,
        /// <summary>
        /// First sort by count of play, second by rating.
        /// </summary>
        CountPlay,
        /// <summary>
        /// First sort by battle point of troop, second by rating.
        /// </summary>
        BattlePoint,
    }

    /// <summary>
    /// Lottery type
    /// </summary>
    public enum LotteryTypeEnum
    {
        /// <summary>
        /// Cannot be the lottery mall item.
        /// </summary>
        None = 0,

        /// <summary>
        /// Only once. Consuming game point.
        /// </summary>
        GamePointOneTime,

        /// <summary>
        /// Random times between 7 ~ 10. Consuming game point.
        /// </summary>
        GamePointTenTimes,

        /// <summary>
        /// Only once. Consuming friend point.
        /// </summary>
        FriendPointOneTime,

        /// <summary>
        /// Random times between 7 ~ 10. Consuming friend point.
        /// </summary>
        FriendPointTenTimes,
    }
}
