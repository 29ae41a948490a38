/*
 * Client-side lobby endpoint that sends requests to the game server and routes each reply to
 * listeners. Each public Req or Set method wraps its send in Singleton<Server>.Instance.GetReady.
 * The send runs only once the server reports ready; otherwise the method only logs a warning with
 * the reason. Each overridden OnRPCRes handler may log, then passes its data to a public delegate
 * field, a per-key callback table, a first-in-first-out queue or a single callback slot, depending
 * on how a reply must be matched to its request. Some handlers send follow-up requests, such as
 * refreshing equipment, achievements, missions or character info, before or while passing results
 * on.
 */
using Zenlebex.Sqs.Common.Sync.LobbyView;
using Zenlebex.Framework.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework;
using Debug = UnityEngine.Debug;

/// <summary>
/// The OnRPCRes methods below are overrides of base-class hooks, so the base decides when they run.
/// The Req methods only queue work through GetReady and return at once, so callers learn results
/// solely through the delegates and callbacks declared here.
/// </summary>
public class LobbyAgent : LobbyAgentBase<GamePeer, LobbyView>
{
	/// <summary>
	/// Raised by OnDestroyed. It starts as a no-op so it can be invoked without a null check, but
	/// assigning null to it would make OnDestroyed throw.
	/// </summary>
	public Action OnDestroyedEvent = () => { };
	
    #region GetTroopInfo
    /// <summary>
    /// Shape shared by troop get and set replies: the troop index followed by the three character
    /// IDs placed in that troop.
    /// </summary>
    public delegate void GetTroopInfoDelegate(byte index, ulong char0, ulong char1, ulong char2);

    /// <summary>
    /// Pending callbacks keyed by troop index. ReqTroopInfo and SetTroopInfo both add to this
    /// table. A get and a set waiting on the same index are therefore combined into one multicast
    /// delegate, and both fire on the first troop reply for that index. The entry is then removed.
    /// </summary>
    private Dictionary<byte, GetTroopInfoDelegate> _OnGetTroopInfoTable = new Dictionary<byte, GetTroopInfoDelegate>();

    /// <summary>
    /// Listener that receives every troop reply after any per-index callback has fired. It stays
    /// null until something subscribes, and OnRPCResTroopInfo checks for null.
    /// </summary>
    public GetTroopInfoDelegate OnGetTroopInfo;

    /// <summary>
    /// Fired with the new index whenever the synced CurrentTroopIndex property changes, through the
    /// handler the constructor registers.
    /// </summary>
    public Action<byte> OnCurrentTroopInfoChanged = (a) => { };
    #endregion GetTroopInfo

    #region CharInfo
    //GetCharInfo
    public Action<CharInfoData> OnGetCharInfo = (a) => { };
    /// <summary>
    /// Pending callbacks per character ID, filled by ReqCharInfo. A reply for that ID fires every
    /// callback combined under it and drops the entry, so each registration is served once.
    /// </summary>
    private Dictionary<UInt64, Action<CharInfoData>> _OnGetCharInfoTable = new Dictionary<ulong, Action<CharInfoData>>();

    /// <summary>
    /// Receives whole arrays from OnRPCResCharInfoArray; per-ID callbacks in _OnGetCharInfoTable
    /// are not touched by array replies.
    /// </summary>
    public Action<CharInfoData[]> OnGetCharInfoArray = (a) => { };

    /// <summary>
    /// Receives the character-book reply, which is passed through without conversion.
    /// </summary>
    public Action<Dictionary<uint, bool>> OnGetCharBookInfo = (a) => { };

    public Action<UInt64 []> OnGetCharIDArray = (a) => { };
    #endregion CharInfo

    #region SyncProp && ConfirmMsg && GetItemCount && GetMemberInfo
    //SyncProp
    public Action<int, string> OnServerException = (a, b) => { };

    /// <summary>
    /// Null until assigned. OnRPCResSyncProperty checks it, and with no listener the reply is
    /// dropped and not even logged.
    /// </summary>
    public Action<bool> OnResSyncProperty;

    /// <summary>
    /// Null until assigned; OnRPCResConfirmMsg logs every message first and forwards only if a
    /// listener is set.
    /// </summary>
    public Action<ConfirmMsgData[]> OnResConfirmMsg;

    /// <summary>
    /// typeID is a uint here, although ReqGetItemCount takes it as an int.
    /// </summary>
    public delegate void OnGetItemCountDef(int type, uint typeID, int count);
    public OnGetItemCountDef OnGetItemCount;

    /// <summary>
    /// Null until assigned; replies with no listener are discarded.
    /// </summary>
    public Action<MemberInfoData> OnGetMemberInfoData;

    /// <summary>
    /// Receives the server time already converted from CustomDateTime.
    /// </summary>
    public Action<DateTime> OnGetCurrentTime = (a) => { };

    public Action<bool[]> OnGetEventFlag = (a) => { };

    /// <summary>
    /// Fed by OnRPCResConsumeItem with the success flag, item type, unique ID and type ID, in that
    /// order.
    /// </summary>
    public Action<bool, int, ulong, uint> OnResConsumeItem = (a, b, d, e) => { };
    #endregion SyncProp && ConfirmMsg && GetItemCount && GetMemberInfo
    
    #region Account
    //ResGetBoundAccount
    public Action<ushort[]> OnResGetBoundAccount;

    /// <summary>
    /// Receives the member ID reported by a bind reply together with its success flag.
    /// </summary>
    public Action<ulong, bool> OnResBindAccount;

    /// <summary>
    /// Receives the member ID found for an account and the success flag from that lookup.
    /// </summary>
    public Action<ulong, bool> OnResGetBoundMember;
    #endregion Account

    #region Deposit && TotalProductID
    /// <summary>
    /// Multicast of callbacks waiting for the product-ID list. Every pending callback fires on the
    /// next reply, and then the field is cleared to null.
    /// </summary>
    private Action<uint[], string[]> _onResTotalProductID;

    /// <summary>
    /// Null until assigned; billing-order replies with no listener are dropped.
    /// </summary>
    public Action<BillingData> OnResCreateBillingOrder;

    /// <summary>
    /// Callbacks waiting for the billing-state reply. Each ReqUpdateBillingState adds to it, and
    /// the reply fires all of them and clears the field.
    /// </summary>
    private Action<bool, BillingData> _onResCheckBillingState;
    #endregion Deposit && TotalProductID

    #region BuildCharacter
    public delegate void OnRPCResCharComposeDef(bool success, ulong newCharID, uint newCharTypeID, ulong inputCharID1, ulong inputCharID2);
    /// <summary>
    /// Receives the new character's ID and type ID along with the two input character IDs, so
    /// listeners can remove the consumed characters.
    /// </summary>
    public OnRPCResCharComposeDef OnResCharCompose;

    /// <summary>
    /// Invoked by OnRPCResUpgradeChar without a null check, so it must not be set to null.
    /// </summary>
    public Action<bool, bool, CharInfoData> OnResUpgradeChar = (a, b, d) => { };

    /// <summary>
    /// The byte array is passed through unchanged from the evolve reply.
    /// </summary>
    public Action<bool, CharInfoData, byte[]> OnResEvolveChar = (a, b, d) => { };

    #endregion BuildCharacter

    #region Equip
    /// <summary>
    /// Receives the full equipment list; OnRPCResEquipMount also triggers a fresh request that
    /// lands here.
    /// </summary>
    public Action<EquipInfoData[]> OnResEquipInfo = (a) => { };

    /// <summary>
    /// Invoked without a null check after a mount reply, right after a new equipment-info request
    /// is sent.
    /// </summary>
    public Action<CharInfoData> OnResEquipMount = (a) => { };
    #endregion Equip

    #region Friend
    /// <summary>
    /// Signature for full friend-list replies. The array may be null, because OnRPCResFriendList
    /// forwards a null array as is.
    /// </summary>
    public delegate void ResFriendList(FriendInfoData[] friendArray);

    /// <summary>
    /// Shared by invite, accept and delete replies: the operation result and the friend's member
    /// ID.
    /// </summary>
    public delegate void ResFriendOpResult(bool result, UInt64 friendID);

    /// <summary>
    /// Signature for recommended-player replies.
    /// </summary>
    public delegate void ResFriendRecommend(RecommendPlayerInfoData[] playerArray);

    /// <summary>
    /// The friend delegate fields below are null until assigned; each handler checks before
    /// invoking.
    /// </summary>
    public ResFriendRecommend OnResFriendRecommend;
    public ResFriendList OnResFriendList;
    public ResFriendOpResult OnResFriendInvite;
    public ResFriendOpResult OnResFriendAccept;
    public ResFriendOpResult OnResFriendDelete;

    /// <summary>
    /// Takes no arguments; it fires after achievement and mission refreshes have been requested.
    /// </summary>
    public Action OnResPresentFriendPoint;
    #endregion Friend

    #region InfChl
    //StartInfChl
    public Action<bool> OnResStartInfChl = (a) => { };

    // EndInfChl
    public Action<bool, TimeSpan> OnResEndInfChl = (a, b) => { };

    /// <summary>
    /// Receives level data together with the IDs of playable levels.
    /// </summary>
    public Action<InfChlLevelInfoData[], Int32[]> OnResInfChlInfo = (a, b) => { };
    /// <summary>
    /// Receives a level ID and a wave number.
    /// </summary>
    public Action<int, int> OnResEndWaveInfChl = (a, b) => { };
    #endregion InfChl

    #region Mall
    public delegate void GetItemInfoCallback(ItemInfoData[] data);
    /// <summary>
    /// Invoked without a null check by OnRPCResItemInfo.
    /// </summary>
    public GetItemInfoCallback OnGetItemInfo = (a) => { };

    public delegate void ResPassLevelTicketCallback(LootInfoData[] realResult);
    /// <summary>
    /// Receives the loot produced by a pass-level-ticket reply, which is logged entry by entry
    /// before this fires.
    /// </summary>
    public ResPassLevelTicketCallback OnResPassLevelTicket = (a) => { };

	//GetPVERewardAgain
	public Action<bool, LootInfoData, LootInfoData[]> OnResGetPVERewardAgain;

	//StartLevel
	public Action<bool, bool, bool> OnGetStartLevelRes = (a, b, d) => { };

	//EndLevel
	public delegate void GetEndLevelResDelegate(bool result, LootInfoData rea, LootInfoData[] remainItems, TimeSpan gameTime);
	/// <summary>
	/// Multicast that ReqEndGame adds to. OnRPCResEndLevel resets it to a no-op after firing, so a
	/// listener added directly is also dropped after one reply.
	/// </summary>
	public GetEndLevelResDelegate OnGetEndLevelRes = (a, b, d, e) => { };

    //req level info
    public Action<LevelInfoData[], Int32[]> OnResLevelInfo = (a, b) => { };

    //req level info by id(for battle readying layer)
    public Action<LevelInfoData> OnResLevelInfoByID = (a) => { };

    public delegate void GetPrepareLevelBuff(UInt32 itemIndex);
    /// <summary>
    /// Invoked without a null check with the item index from the prepare-buff reply.
    /// </summary>
    public GetPrepareLevelBuff OnGetPrepareLevelBuff = (a) => { };
    #endregion

    #region MailBox
    //start mailbox info
    public Action<MailItemData[]> OnResMailBoxInfo = (a) => { };

    //recieve all item
    public Action<MailItemData[]> ResRecieveAllMailItem = (a) => { };

    //recieve the item
    public Action<bool, MailItemData, MailItemData> ResRecieveMailItem = (a, b, d) => { };

    //recieve out of day limit mail count
    public Action<int> ResRecieveMailCount = (a) => { };
    #endregion MailBoxInfo

    #region MallDayLimited
    //mall item day limited
    public Action<MallDayLimitedData[]> OnResMallDayLimited;

    //buy item from mall
    public Action<bool, LootInfoData[]> OnResBuyItemMall;
    #endregion MallDayLimited

    #region Mission
    
    //req active mission info
    public Action<MissionData[]> OnResActiveMission;

    //req achievement
    public Action<MissionConditionData[]> OnResAchievement;

    //req special achievement
    public Action<MissionConditionData[]> OnResSpecAchievement;

    //update achievement
    public Action<bool> OnResUpdateAchievement;

	//update active mission
	public Action<int[], bool[], MissionFailedUpdate[]> OnResUpdateMission;

	//check active mission
	public Action<int, bool, MissionNoStartReason> OnResCheckActiveMission;

	//check mission can be complete
	public Action<int[], bool[], MissionNoFinishedReason[]> OnResCheckMissionComplete;

	//get mission reward
	public Action<int[], bool[], bool[], MissionNoFinishedReason[]> OnResGetMissionReward;

	#endregion
	
	#region PvP

	/// <summary>
	/// First-in-first-out queue of callbacks for ReqPvPInfo. Each PvP info reply dequeues exactly
	/// one callback, so replies must return in request order for each callback to get the member it
	/// asked for.
	/// </summary>
	private Queue<Action<PvPInfoData, CharInfoData[]>> OnGetPvPInfos = new Queue<Action<PvPInfoData, CharInfoData[]>>();
	/// <summary>
	/// Invoked without a null check by OnRPCResPvPSelfRank.
	/// </summary>
	public Action<PvPInfoData[]> OnResPvPSelfRank = (a) => { };
    /// <summary>
    /// Receives the previous season winner, the best streak count and the name of the player who
    /// holds that streak.
    /// </summary>
    public Action<SeasonWinnerData, UInt32, string> OnResPvPSeasonInfo = (a, b, c) => { };
    /// <summary>
    /// Null until assigned; set-troop replies with no listener are dropped.
    /// </summary>
    public Action<bool> OnResSetPvPTroop;
	/// <summary>
	/// Receives the success flag and the troop index currently used for PvP.
	/// </summary>
	public Action<bool, byte> OnResGetPvPTroop;

	public delegate void OnResPvPOpponent(PvPInfoData data0, PvPInfoData data1, PvPInfoData data2);
	/// <summary>
	/// Null until assigned. The handler logs all three nicknames first, so none of the three
	/// entries may be null.
	/// </summary>
	public OnResPvPOpponent OnResPvPOpponentCallback;

	/// <summary>
	/// Receives the success flag and an error message from the start reply.
	/// </summary>
	public Action<bool, string> OnResPvPStart = (a, b) => { };

	/// <summary>
	/// Receives the updated PvP info after a match ends, along with the success flag and error
	/// text.
	/// </summary>
	public Action<bool, string, PvPInfoData> OnResPvPEnd = (a, b, c) => { };

	public delegate void OnResPvPRanking(PvPInfoData[] dataArr);
	/// <summary>
	/// Null until assigned; ranking replies with no listener are dropped.
	/// </summary>
	public OnResPvPRanking OnResPvPRankingCallback;

	/// <summary>
	/// Invoked without a null check by OnRPCResPvPRecord.
	/// </summary>
	public Action<PvPRecordData[]> OnResPvPRecord = (a) => { };

    #endregion PvP

    #region WorldBoss

    public delegate void OnResStartWorldBossDef(UInt64 roundID, bool success, string errMsg, bool beFinished, int curBossHP);
    /// <summary>
    /// Holds only the wrapper from the most recent ReqStartWorldBoss. Each new request overwrites
    /// it, and it is not cleared after a reply, so any later start reply also reaches the last
    /// callback.
    /// </summary>
    private OnResStartWorldBossDef OnResStartWorldBoss;

    public delegate void OnResEndWorldBossDef(UInt64 roundID, bool success, string errMsg, bool beFinished, int curBossHP, int realDamage, bool lastHit);
    /// <summary>
    /// Same single-slot rule as OnResStartWorldBoss, but filled by ReqEndWorldBoss.
    /// </summary>
    private  OnResEndWorldBossDef OnResEndWorldBoss;

    /// <summary>
    /// Null until assigned; the top-rank handler logs every entry before checking it.
    /// </summary>
    public Action<WBPlayerInfoData[]> OnResWBTopRank;

    public Action<WBPlayerInfoData[]> OnResWBSelfRank;

    public delegate void OnResSetWBRatingDef(UInt64 roundID, bool success, string errMsg, bool beFinished, int curBossHP, int realDamage, bool lastHit);
    /// <summary>
    /// Public field with no request-side registration; ReqSetWBRating does not take a callback, so
    /// replies reach only whatever is assigned here.
    /// </summary>
    public OnResSetWBRatingDef OnResSetWBRating;

    /// <summary>
    /// Null until assigned; the handler logs round, boss type and current HP first.
    /// </summary>
    public Action<WBInfoData> OnResWorldBossInfo;

    /// <summary>
    /// Fed by the current-player reply; OnResWBPlayerInfo below is fed by the reply for a given
    /// round.
    /// </summary>
    public Action<WBPlayerInfoData> OnResCurWBPlayerInfo;
    public Action<WBPlayerInfoData> OnResWBPlayerInfo;

    #endregion

    /// <summary>
    /// Registers CurrentTroopInfoChanged for the CurrentTroopIndex property so that changes to that
    /// synced value reach OnCurrentTroopInfoChanged.
    /// </summary>
    public LobbyAgent(int entityID, byte entityType, Dictionary<byte, object> props):base(entityID,entityType,props)
    {
        AddPropertyChangeHandler((byte)Prop.CurrentTroopIndex, CurrentTroopInfoChanged);
    }

    /// <summary>
    /// Single static slot for the revival callback, shared by every LobbyAgent instance. Each
    /// ReqRevival overwrites it, so only the latest caller learns the result. It is kept after the
    /// reply, so a later revival reply also reaches it. Passing a null callback stores null, which
    /// OnRPCResRevival tolerates.
    /// </summary>
    private static Action<bool> _queueRevialCbs = (a) => { };
    #region SyncProp && ConfirmMsg && GetItemCount
    /// <summary>
    /// Asks for a property resync; the outcome arrives only as a bool through OnRPCResSyncProperty.
    /// </summary>
    public void ReqSyncProperty()
    {
        Singleton<Server>.Instance.GetReady(() =>
        {
            SendRPCReqSyncProperty();
        }, (reason) =>
        {
            CommonLogger.Warn("[LobbyAgent.ReqSyncProperty] GetReady failed : " + reason);
        });
    }

    /// <summary>
    /// Logs the result only after the listener has run, and only when one is set.
    /// </summary>
    protected override void OnRPCResSyncProperty(bool isSuccess)
    {
        if (OnResSyncProperty != null)
        {
            OnResSyncProperty(isSuccess);
            CommonLogger.Debug(string.Format("[LobbyAgent.OnRPCResSyncProperty] isSuccess = {0}", isSuccess));
        }
    }

    /// <summary>
    /// Requests pending confirm messages; they are delivered as an array to OnResConfirmMsg.
    /// </summary>
    public void ReqConfirmMsg()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqConfirmMsg();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqRevival] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// confirmData must be non-null, because the logging loop reads its Length before the listener
    /// check.
    /// </summary>
    protected override void OnRPCResConfirmMsg(ConfirmMsgData[] confirmData)
    {
        for (int i = 0; i < confirmData.Length; i++)
        {
            CommonLogger.Debug("[LobbyAgent.OnRPCResConfirmMsg] type=" + confirmData[i].Type + " param0=" + confirmData[i].ParamInt0);
        }


        if (OnResConfirmMsg != null)
        {
            OnResConfirmMsg(confirmData);
        }
    }

    /// <summary>
    /// typeID is sent as an int here but comes back as a uint in OnRPCResGetItemCount.
    /// </summary>
    public void ReqGetItemCount(int type, int typeID)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqGetItemCount(type, typeID);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqRevival] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Null-checked because OnGetItemCount has no default value.
    /// </summary>
    protected override void OnRPCResGetItemCount(int type, UInt32 typeID, int count)
    {
        if (OnGetItemCount != null)
        {
            OnGetItemCount(type, typeID, count);
        }
    }
    #endregion

    #region Revival
    /// <summary>
    /// The callback is stored only inside the ready branch. If GetReady fails, nothing is stored
    /// and the previous callback stays in the shared slot.
    /// </summary>
    public void ReqRevival(ulong mallPoint, Action<bool> callback)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    _queueRevialCbs = callback;
                    SendRPCReqRevival(mallPoint);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqRevival] GetReady failed : " + reason);
                });
    }
    #endregion

    #region GetMemberInfoData
    /// <summary>
    /// Requests a member's data by member ID; the reply goes to OnGetMemberInfoData if one is set.
    /// </summary>
    public void ReqGetMemberInfoData(ulong memberID)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqGetMemberInfoData(memberID);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqGetMemberInfoData] GetReady failed : " + reason);
                });
    }
    protected override void OnRPCResGetMemberInfoData(MemberInfoData data)
    {
        if (OnGetMemberInfoData != null)
        {
            OnGetMemberInfoData(data);
        }
    }

    /// <summary>
    /// Reads the shared static slot, so the callback from the most recent ReqRevival on any
    /// instance receives the result.
    /// </summary>
    protected override void OnRPCResRevival(bool success)
    {
        if (_queueRevialCbs != null)
        {
            _queueRevialCbs(success);
        }
    }
    #endregion

    #region RPC CurrentTime
    /// <summary>
    /// Asks the server for its current time rather than using the device clock.
    /// </summary>
    public void ReqCurrentTime()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqCurrentTime();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqCurrentTime] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Converts the server's CustomDateTime to a DateTime first. The event is invoked without a
    /// null check, so it must not be set to null.
    /// </summary>
    protected override void OnRPCResCurrentTime(CustomDateTime curTime)
    {
        OnGetCurrentTime(curTime.DateTime);
    }
    #endregion

    /// <summary>
    /// Invoked without a null check; the array is passed as received.
    /// </summary>
    protected override void OnRPCResGetEventFlag(bool[] flags)
    {
        OnGetEventFlag(flags);
    }

    /// <summary>
    /// Sends cmd unchanged as a GM command RPC.
    /// </summary>
    public void ReqGMCommand(String cmd)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCGMCommand(cmd);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqSell] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Identifies the item to sell by its type and unique ID.
    /// </summary>
    public void ReqSell(int itemType, ulong uid)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqSell(itemType, uid);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqSell] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Null-checked even though OnResConsumeItem starts as a no-op, so setting it to null is
    /// tolerated here.
    /// </summary>
    protected override void OnRPCResConsumeItem(bool success, int itemType, ulong uid, uint typeID)
    {
        if (OnResConsumeItem != null)
        {
            OnResConsumeItem(success, itemType, uid, typeID);
        }
    }

    /// <summary>
    /// Fetches the saved event flags; the reply reaches OnGetEventFlag.
    /// </summary>
    public void ReqGetEventFlag()
    {
        Singleton<Server>.Instance.GetReady(() =>
            {
                SendRPCReqGetEventFlag();
            }, (reason) =>
            {
                CommonLogger.Warn("[LobbyAgent.ReqGetEventFlag] GetReady failed : " + reason);
            });
    }

    /// <summary>
    /// Sends the whole flag array; the server side decides how it is stored.
    /// </summary>
    public void ReqSaveEventFlag(bool[] flags)
    {
        Singleton<Server>.Instance.GetReady(() =>
            {
                SendRPCReqSaveEventFlag(flags);
            }, (reason) =>
            {
                CommonLogger.Warn("[LobbyAgent.ReqSaveEventFlag] GetReady failed : " + reason);
            });
    }

    #region Bound

    /// <summary>
    /// Requests the list of account types bound to the current member.
    /// </summary>
    public void ReqGetBoundAccount()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqGetBoundAccount();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqGetBoundAccount] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Builds a comma-separated log of the account types with a trailing comma: types [1, 3] log as
    /// "1,3,". accountTypes must be non-null, since its Length is read first.
    /// </summary>
    protected override void OnRPCResGetBoundAccount(ushort[] accountTypes)
    {
        String debugingString = string.Empty;
        for (int i = 0; i < accountTypes.Length; ++i)
        {
            debugingString = debugingString + accountTypes[i] + ",";
        }
        CommonLogger.Debug("[LobbyAgent.OnRPCResGetBoundAccount] " + debugingString);

        if (OnResGetBoundAccount != null)
        {
            OnResGetBoundAccount(accountTypes);
        }
    }

    /// <summary>
    /// AccountType is narrowed to ushort for the send, matching the ushort values the bound-account
    /// reply returns.
    /// </summary>
    public void ReqBindAccount(string account, AccountType accountType)
    {
        Singleton<Server>.Instance.GetReady(() =>
        {
            SendRPCReqBindAccount(account, (ushort)accountType);
        }, (reason) =>
        {
            CommonLogger.Warn("[LobbyAgent.ReqBindAccount] GetReady failed : " + reason);
        });
    }

    /// <summary>
    /// Logs the reported member ID and success before the listener check, so the log appears even
    /// with no listener.
    /// </summary>
    protected override void OnRPCResBindAccount(ulong oldMemberID, bool isSuccess)
    {
        CommonLogger.Debug("[LobbyAgent.OnRPCResBindAccount] oldMemberID=" + oldMemberID + " isSuccess=" + isSuccess);

        if (OnResBindAccount != null)
        {
            OnResBindAccount(oldMemberID, isSuccess);
        }
    }

    /// <summary>
    /// Looks up which member an account of the given type is bound to.
    /// </summary>
    public void ReqGetBoundMember(string account, AccountType accountType)
    {
        Singleton<Server>.Instance.GetReady(() =>
        {
            SendRPCReqGetBoundMember(account, (ushort)accountType);
        }, (reason) =>
        {
            CommonLogger.Warn("[LobbyAgent.ReqGetBoundMember] GetReady failed : " + reason);
        });
    }

    /// <summary>
    /// The flag is forwarded as the success value of the lookup.
    /// </summary>
    protected override void OnRPCResGetBoundMember(ulong memberID, bool dbIsSuccess)
    {
        CommonLogger.Debug("[LobbyAgent.OnRPCResGetBoundMember] memberID=" + memberID + " isSuccess=" + dbIsSuccess);

        if (OnResGetBoundMember != null)
        {
            OnResGetBoundMember(memberID, dbIsSuccess);
        }
    }
    #endregion Bound

    #region System

    /// <summary>
    /// Resolves systemErrorCode to text in two stages. A system message is used as is; otherwise a
    /// server error template is formatted with args. If neither lookup finds text, the method
    /// returns early, so no confirm box is shown and OnServerException is not raised.
    /// </summary>
    protected override void OnRPCServerException(int exceptionCode, int systemErrorCode, params object[] args)
    {
        string serverExceptionMsg = string.Empty;
        try
        {
            // Plain cast: a code with no named SystemError member is still looked up, and it
            // simply fails both lookups.
            SystemError errorCode = (SystemError)systemErrorCode;

            if (!SystemErrorMessage.TryGetSystemMessage(errorCode, out serverExceptionMsg))
            {
                // This return is inside the try, but it still leaves the whole method, skipping
                // the UI and the event below.
                if (!SystemErrorMessage.TryGetServerErrorMsg(errorCode, out serverExceptionMsg))
                    return;
                // If args do not match the template's placeholders, string.Format throws. The
                // catch logs the error, and serverExceptionMsg still holds the unformatted
                // template, which is then shown in the box.
                serverExceptionMsg = string.Format(serverExceptionMsg, args);
            }
            CommonLogger.Warn(string.Format("[LobbyAgent.OnRPCServerException] exceptionCode={0} serverExceptionMsg={1}"
                , exceptionCode, serverExceptionMsg));
        }
        catch (Exception e)
        {
            CommonLogger.Debug("[OnRPCServerException] string.Fromat failed. " + e.Message + " " + e.StackTrace);
        }

        // Moves confirm windows to the NGUI4 layer before showing the box, so this message uses
        // that layer.
        ConfirmWindowsHandle.ChangeLayer(ConfirmWindowsHandle.Layer.NGUI4);
        UIUtil.ShowConfirmBox(serverExceptionMsg);
        // Raised after the box is shown, with the resolved or unformatted text. OnServerException
        // is invoked without a null check.
        OnServerException(exceptionCode, serverExceptionMsg);
    }

    /// <summary>
    /// Forwards the base destroy hook to OnDestroyedEvent.
    /// </summary>
    protected override void OnDestroyed()
    {
		OnDestroyedEvent();
    }
    #endregion System

    #region totalproductID
    /// <summary>
    /// The callback is added to _onResTotalProductID only after readiness. A null callback still
    /// sends the request, and its reply then fires only callbacks added by other calls.
    /// </summary>
    public void ReqTotalProductID(Action<uint[], string[]> callback)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    CommonLogger.Debug("[LobbyAgent.ReqTotalProductID]");
                    if (callback != null)
                    {
                        _onResTotalProductID += callback;
                    }
                    SendRPCReqTotalProductID();
                },
                    (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }

    /// <summary>
    /// Fires all callbacks gathered since the last reply, then clears the field so each is used
    /// once.
    /// </summary>
    protected override void OnRPCResTotalProductID(uint[] cashItemIDs, string[] productIDs)
    {
        if (_onResTotalProductID != null)
        {
            _onResTotalProductID(cashItemIDs, productIDs);
            _onResTotalProductID = null;
        }
    }

    #endregion totalproductID

    #region billing

    /// <summary>
    /// Null-checked; billing-order replies with no listener are dropped.
    /// </summary>
    protected override void OnRPCResCreateBillingOrder(BillingData billing)
    {
        if (OnResCreateBillingOrder != null)
        {
            OnResCreateBillingOrder(billing);
        }
    }

    /// <summary>
    /// Saves the billing data through DepositManager before waiting for readiness, so it is stored
    /// even when GetReady fails. In that case the failure message is shown with
    /// PurchaseState.CantConnectToServer and no callback is registered.
    /// </summary>
    public void ReqUpdateBillingState(bool result, BillingData billingData, Action<bool, BillingData> callback)
    {
        CommonLogger.Debug("[LobbyAgent.ReqCheckBillingState] ");
        DepositManager.SaveBillingData(billingData);
        Singleton<Server>.Instance.GetReady(() =>
            {
                if (callback != null)
                {
                    _onResCheckBillingState += callback;
                }
                SendRPCReqUpdateBillingState(result, billingData);
            }, (reason) =>
            {
                DepositManager.ShowBillingFailedMessage(billingData,(int)PurchaseState.CantConnectToServer);
                CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
            });
    }

    /// <summary>
    /// Order matters here. The saved billing data is cleared, the pending callbacks fire once and
    /// are dropped, and only then does GameNetwork.DeInit run. GameNetwork.DeInit runs even when no
    /// callback was waiting.
    /// </summary>
    protected override void OnRPCResUpdateBillingState(bool result, BillingData billingData)
    {
        DepositManager.ClearBillingData();
        CommonLogger.Debug("[LobbyAgent.OnRPCResCheckBillingState] result : " + result);
            
        if (_onResCheckBillingState != null)
        {
            _onResCheckBillingState(result, billingData);
            _onResCheckBillingState = null;
        }
        GameNetwork.DeInit();
    }

    #endregion billing

    #region BuildChar
    /// <summary>
    /// Sends the two input character IDs; the resulting IDs come back through OnResCharCompose.
    /// </summary>
    public void ReqCharCompose(ulong charID1, ulong charID2)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqCharCompose(charID1, charID2);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqCharCompose] failed : " + reason);
                });
    }
    /// <summary>
    /// Logs all five values before the listener check.
    /// </summary>
    protected override void OnRPCResCharCompose(bool success, ulong newCharID, uint newCharTypeID, ulong inputCharID1, ulong inputCharID2)
    {
        CommonLogger.Debug(string.Format("[OnRPCResCharCompose]success={0} newCharID={1} newCharTypeID={2} inputCharID1={3} inputCharID2={4}",
                      success, newCharID, newCharTypeID, inputCharID1, inputCharID2));
        if (OnResCharCompose != null)
        {
            OnResCharCompose(success, newCharID, newCharTypeID, inputCharID1, inputCharID2);
        }
    }

    /// <summary>
    /// Adds the callback under charID before sending. Several requests for the same ID before a
    /// reply share one entry, so one reply fires all of them. A null callback sends without
    /// registering anything.
    /// </summary>
    public void ReqCharInfo(ulong charID, Action<CharInfoData> getCharInfoCallback)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    if (getCharInfoCallback != null)
                    {
                        if (_OnGetCharInfoTable.ContainsKey(charID))
                        {
                            _OnGetCharInfoTable[charID] += getCharInfoCallback;
                        }
                        else
                        {
                            // Seeds the entry with an empty delegate so the next line combines
                            // onto an existing key.
                            _OnGetCharInfoTable.Add(charID, delegate { });
                            _OnGetCharInfoTable[charID] += getCharInfoCallback;
                        }
                    }
                    SendRPCReqCharInfo(charID);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqCharInfo] failed : " + reason);
                });
    }

    public void ReqSetCharAIType(ulong[] charIDs, Byte[] AIType)
    {
        Singleton<Server>.Instance.GetReady(() =>
        {
            SendSetCharAIType(charIDs, AIType);
        }, (reason) =>
        {
            CommonLogger.Warn("[LobbyAgent.ReqSetCharAIType] failed : " + reason);
        });
    }

    /// <summary>
    /// Requests several characters at once; the reply goes to OnGetCharInfoArray, not to the per-ID
    /// table.
    /// </summary>
    public void ReqCharInfoArray(ulong[] charIDs)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqCharInfoArray(charIDs);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqCharInfoArray] failed : " + reason);
                });
    }

    public void ReqCharBook()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqCharBookInfo();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqCharBook] failed : " + reason);
                });
    }

    public void ReqCharIDArray()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqCharIDArray();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqCharIDArray] failed : " + reason);
                });
    }

    /// <summary>
    /// Sends the main character and the material characters used to upgrade it.
    /// </summary>
    public void ReqUpgradeChar(ulong mainChar, ulong[] materialChars)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqUpgradeChar(mainChar, materialChars);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqUpgradeChar] failed : " + reason);
                });
    }
    /// <summary>
    /// Only the success flag is logged; bePerfect is passed through. OnResUpgradeChar is invoked
    /// without a null check.
    /// </summary>
    protected override void OnRPCResUpgradeChar(bool success, bool bePerfect, CharInfoData mainChar)
    {
        CommonLogger.Debug(string.Format("[OnRPCResUpgradeChar] success={0}",
          success));
        OnResUpgradeChar(success, bePerfect, mainChar);
    }

    /// <summary>
    /// Evolves a single character by ID.
    /// </summary>
    public void ReqEvolveChar(ulong charID)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqEvolveChar(charID);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqEvolveChar] failed : " + reason);
                });
    }
    /// <summary>
    /// Forwards the updated character and the byte array from the reply; OnResEvolveChar is invoked
    /// without a null check.
    /// </summary>
    protected override void OnRPCResEvolveChar(bool success, CharInfoData charInfo, byte[] modifyTroops)
    {
        CommonLogger.Debug(string.Format("[OnRPCResEvolveChar] success={0}",
          success));
        OnResEvolveChar(success, charInfo, modifyTroops);
    }

    /// <summary>
    /// Logs ID, type, owner, tag and both experience values, then looks up and removes the pending
    /// callbacks for data.CharID before invoking them. A callback that calls ReqCharInfo again for
    /// the same ID therefore gets a fresh entry. When no entry exists, TryGetValue leaves
    /// getCharInfoCallback null and only OnGetCharInfo fires.
    /// </summary>
    protected override void OnRPCResCharInfo(CharInfoData data)
    {
        CommonLogger.Debug("[LobbyAgent.OnRPCResCharInfo] " + data.CharID + ":" + data.CharTypeID + "," + data.OwnerMemberID + "," + data.TagID + "," + data.Exp+","+data.EnhanceExp);
        Action<CharInfoData> getCharInfoCallback;
        if (_OnGetCharInfoTable.TryGetValue(data.CharID, out getCharInfoCallback))
        {
            _OnGetCharInfoTable.Remove(data.CharID);
        }
        if (getCharInfoCallback != null)
        {
            getCharInfoCallback(data);
        }

        // The general listener fires after the per-ID callbacks, for every character reply,
        // including ones no ReqCharInfo asked for.
        if (OnGetCharInfo != null)
        {
            OnGetCharInfo(data);
        }
    }

    /// <summary>
    /// Array replies bypass _OnGetCharInfoTable entirely.
    /// </summary>
    protected override void OnRPCResCharInfoArray(CharInfoData[] dataArray)
    {
        if (OnGetCharInfoArray != null)
        {
            OnGetCharInfoArray(dataArray);
        }
    }

    /// <summary>
    /// Passes the CharBookInfoTable where a Dictionary&lt;uint, bool&gt; is expected.
    /// </summary>
    protected override void OnRPCResCharBookInfo(CharBookInfoTable charBook)
    {
        if (OnGetCharBookInfo != null)
        {
            OnGetCharBookInfo(charBook);
        }
    }

    /// <summary>
    /// Forwards the owned character IDs as received.
    /// </summary>
    protected override void OnRPCResCharIDArray(UInt64[] charIDArray)
    {
        if (OnGetCharIDArray != null)
        {
            OnGetCharIDArray(charIDArray);
        }
    }
    #endregion BulidChar

    #region Equip
    /// <summary>
    /// Also called by OnRPCResEquipMount to refresh the list after a mount.
    /// </summary>
    public void ReqEquipInfo()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqEquipInfo();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqEquipInfo] failed : " + reason);
                });
    }

    /// <summary>
    /// Invoked without a null check.
    /// </summary>
    protected override void OnRPCResEquipInfo(EquipInfoData[] info)
    {
        OnResEquipInfo(info);
    }

    /// <summary>
    /// Asks the server to mount the given equipment on the given character.
    /// </summary>
    public void ReqEquipMount(UInt64 charID, UInt64 equipID)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqEquipMount(charID, equipID);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqEquipInfo] failed : " + reason);
                });
    }

    /// <summary>
    /// Requests a fresh equipment list before forwarding the mounted character. The refreshed list
    /// arrives later through OnResEquipInfo, after OnResEquipMount has run.
    /// </summary>
    protected override void OnRPCResEquipMount(CharInfoData charInfo)
    {
        ReqEquipInfo();
        OnResEquipMount(charInfo);
    }
    #endregion Equip

    #region friend
    /// <summary>
    /// Sends a friend point to the given friend.
    /// </summary>
    public void ReqPresentFriendPoint(ulong friendID)
    {
        Singleton<Server>.Instance.GetReady(() =>
        {
            SendRPCReqPresentFriendPoint(friendID);
        }, (reason) =>
        {
            CommonLogger.Warn("[LobbyAgent.ReqCharInfo] failed : " + reason);
        });
    }

    /// <summary>
    /// Requests an achievement and active-mission refresh through Server.Agent before notifying
    /// listeners. The refreshed data comes back later through the achievement and mission handlers.
    /// </summary>
    protected override void OnRPCResPresentFriendPoint()
    {
        Server.Agent.ReqAchievement();
        Server.Agent.ReqActiveMission();

        if (OnResPresentFriendPoint != null)
        {
            OnResPresentFriendPoint();
        }
    }

    /// <summary>
    /// Null-checked; recommendation replies with no listener are dropped.
    /// </summary>
    protected override void OnRPCResFriendRecommend(RecommendPlayerInfoData[] playerArray)
    {
        if (OnResFriendRecommend != null)
        {
            OnResFriendRecommend(playerArray);
        }
    }

    protected override void OnRPCResFriendInvite(bool result, UInt64 friendID)
    {
        if (OnResFriendInvite != null)
        {
            OnResFriendInvite(result, friendID);
        }
    }

    /// <summary>
    /// Skips logging when friendArray is null but still forwards it, so listeners must handle a
    /// null array.
    /// </summary>
    protected override void OnRPCResFriendList(FriendInfoData[] friendArray)
    {
        if (friendArray != null)
        {
            for (int i = 0; i < friendArray.Length; ++i)
            {
                CommonLogger.Debug("[LobbyAgent.OnRPCResFriendList]  last_present_time = " + friendArray[i].LastPresentTime.ToString() + " " + friendArray[i].CharData);
            }
        }
        if (OnResFriendList != null)
        {
            OnResFriendList(friendArray);
        }
    }

    protected override void OnRPCResFriendAccept(bool result, UInt64 friendID)
    {
        if (OnResFriendAccept != null)
        {
            OnResFriendAccept(result, friendID);
        }
    }

    protected override void OnRPCResFriendDelete(bool result, UInt64 friendID)
    {
        if (OnResFriendDelete != null)
        {
            OnResFriendDelete(result, friendID);
        }
    }

    /// <summary>
    /// Logs before sending, so the debug line appears only when the server was ready.
    /// </summary>
    public void ReqFriendRecommend()
    {
        Singleton<Server>.Instance.GetReady(() =>
        {
            CommonLogger.Debug("SendRPCReqFriendRecommend");
            SendRPCReqFriendRecommend();
        }, (reason) =>
        {
            CommonLogger.Warn("[LobbyAgent.ReqFriendRecommend] ReqFriendRecommend failed : " + reason);
        });
    }

    public void ReqFriendList()
    {
        Singleton<Server>.Instance.GetReady(() =>
        {
            CommonLogger.Debug("SendRPCReqFriendList");
            SendRPCReqFriendList();
        }, (reason) =>
        {
            CommonLogger.Warn("[LobbyAgent.ReqFriendList] ReqFriendList failed : " + reason);
        });
    }

    public void ReqFriendAccept(UInt64 friendID)
    {
        Singleton<Server>.Instance.GetReady(() =>
        {
            SendRPCReqFriendAccept(friendID);
        }, (reason) =>
        {
            CommonLogger.Warn("[LobbyAgent.ReqFriendAccept] ReqFriendAccept failed : " + reason);
        });
    }

    public void ReqFriendDelete(UInt64 friendID)
    {
        Singleton<Server>.Instance.GetReady(() =>
        {
            SendRPCReqFriendDelete(friendID);
        }, (reason) =>
        {
            CommonLogger.Warn("[LobbyAgent.ReqFriendDelete] ReqFriendDelete failed : " + reason);
        });
    }

    public void ReqFriendInvite(UInt64 friendID)
    {
        Singleton<Server>.Instance.GetReady(() =>
        {
            SendRPCReqFriendInvite(friendID);
        }, (reason) =>
        {
            CommonLogger.Warn("[LobbyAgent.ReqFriendInvite] ReqFriendInvite failed : " + reason);
        });
    }
    #endregion friend

    #region InfChl
    /// <summary>
    /// Sends the level ID with the game point to spend.
    /// </summary>
    public void ReqStartInfChl(int levelID, ulong gamePoint)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqStartInfChl(levelID, gamePoint);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqStartInfChl] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Resets progress for the given level.
    /// </summary>
    public void ReqResetInfChl(int levelID)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqResetInfChl(levelID);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqResetInfChl] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Reports a single finished wave.
    /// </summary>
    public void ReqEndWaveInfChl(int wave)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqEndWaveInfChl(wave);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqEndWaveInfChl] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Sends a new play-times value.
    /// </summary>
    public void ReqSetInfChlPlayTimes(int times)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqSetInfChlPlayTimes(times);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqSetInfChlPlayTimes] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Reports the final wave reached.
    /// </summary>
    public void ReqEndInfChl(int wave)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqEndInfChl(wave);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqEndInfChl] GetReady failed : " + reason);
                });
    }

    public void ReqInfChlInfo()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqInfChlInfo();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqInfChlInfo] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// These challenge handlers invoke their fields without a null check, since the fields start as
    /// no-ops.
    /// </summary>
    protected override void OnRPCResStartInfChl(bool success)
    {
        OnResStartInfChl(success);
    }

    protected override void OnRPCResEndInfChl(bool success, TimeSpan gameTime)
    {
        OnResEndInfChl(success, gameTime);
    }

    protected override void OnRPCResInfChlInfo(InfChlLevelInfoData[] data, Int32[] canPlayLevels)
    {
        OnResInfChlInfo(data, canPlayLevels);
    }

    /// <summary>
    /// Logs the level and wave, then null-checks before forwarding.
    /// </summary>
    protected override void OnRPCResEndWaveInfChl(Int32 levelID, Int32 wave)
    {
        CommonLogger.Debug(string.Format("LobbyAgent.OnRPCResEndWaveInfChl level_id = {0} wave = {1}", levelID, wave));
        if (OnResEndWaveInfChl != null)
            OnResEndWaveInfChl(levelID, wave);
    }
    #endregion InfChl

    #region Mall
    /// <summary>
    /// Invoked without a null check; the field starts as a no-op.
    /// </summary>
    protected override void OnRPCResItemInfo(ItemInfoData[] data)
    {
        OnGetItemInfo(data);
    }

    public void ReqItemInfo()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    CommonLogger.Debug("[ReqItemInfo]");
                    SendRPCReqItemInfo();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqItemInfo] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Sends the level ID with the number of tickets to use.
    /// </summary>
    public void ReqPassLevelTicket(int levelID, int count)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    CommonLogger.Debug("[ReqPassLevelTicket]");
                    SendRPCReqPassLevelTicket(levelID, count);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqPassLevelTicket] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// result must be non-null. The type, type ID, unique ID and quantity of each loot entry are
    /// logged before forwarding.
    /// </summary>
    protected override void OnRPCResPassLevelTicket(LootInfoData[] result)
    {
        for (int i = 0; i < result.Length; i++)
        {
            CommonLogger.Debug("[LobbyAgent.OnRPCReqPassLevelTicket] resultType = " + result[i].Type.ToString()
                    + " resultItemID = " + result[i].TypeID.ToString()
                    + " resultUID = " + result[i].UID
                    + " resultQuantity = " + result[i].Quantity.ToString());
        }

        OnResPassLevelTicket(result);
    }

    /// <summary>
    /// Sends through Server.Agent rather than directly through this instance.
    /// </summary>
    public void ReqGetPVERewardAgain()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    Server.Agent.SendRPCReqGetPVERewardAgain();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqLevelInfo] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Logging and forwarding both happen only when a listener is set; in that case remainItem must
    /// be non-null.
    /// </summary>
    protected override void OnRPCResGetPVERewardAgain(bool success, LootInfoData realRs, LootInfoData[] remainItem)
    {
        CommonLogger.Debug("[LobbyAgent.OnRPCResGetPVERewardAgain] ");
        if (OnResGetPVERewardAgain != null)
        {
            CommonLogger.Debug("success = " + success.ToString() + " real_item = " + realRs.TypeID);
            for (int i = 0; i < remainItem.Length; ++i)
            {
                CommonLogger.Debug("remain_item = " + remainItem[i].TypeID);
            }
            OnResGetPVERewardAgain(success, realRs, remainItem);
        }
    }

    /// <summary>
    /// Sends through Server.Agent rather than directly through this instance.
    /// </summary>
    public void ReqLevelInfo()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    Server.Agent.SendRPCReqLevelInfo();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqLevelInfo] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Sends through Server.Agent; the reply reaches OnGetPrepareLevelBuff.
    /// </summary>
    public void ReqPrepareLevelBuff()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    Server.Agent.SendRPCReqPrepareLevelBuff();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqPrepareLevelBuff] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Adds resultCallback to OnGetStartLevelRes once the server is ready. The next start reply
    /// fires it along with any other pending callbacks and then resets the field.
    /// </summary>
    public void ReqEnterGame(int levelIndex, ulong gamePoint, ulong assistFriendID, Action<bool, bool, bool> resultCallback)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    if (resultCallback != null)
                        OnGetStartLevelRes += resultCallback;
                    SendRPCReqStartLevel(levelIndex, gamePoint, assistFriendID);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqEnterGame] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Adds resultCallback to OnGetEndLevelRes after readiness and then reports the result, exp and
    /// point values.
    /// </summary>
    public void ReqEndGame(bool result, ulong exp, ulong point, GetEndLevelResDelegate resultCallback)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    if (resultCallback != null)
                    {
                        OnGetEndLevelRes += resultCallback;
                    }
                    SendRPCReqEndLevel(result, exp, point);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqEndGame] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Fires every gathered start callback once, then replaces the field with a no-op so that no
    /// callback sees a second reply.
    /// </summary>
    protected override void OnRPCResStartLevel(bool ok, bool beGoldBonus, bool beExpBonus)
    {
        if (OnGetStartLevelRes != null)
        {
            OnGetStartLevelRes(ok, beGoldBonus, beExpBonus);
            OnGetStartLevelRes = (a, b, d) => { };
        }
    }

    /// <summary>
    /// When the loot is a character with a non-zero UID, the end-level callbacks wait until
    /// ReqCharInfo returns that character, so they run after OnGetCharInfo has seen its info.
    /// Otherwise they fire at once. Either way OnGetEndLevelRes is reset to a no-op after firing.
    /// </summary>
    protected override void OnRPCResEndLevel(bool ok, LootInfoData lootInfo, LootInfoData[] remainItems, TimeSpan gameTime)
    {
		if (lootInfo.Type == ItemType.Char && lootInfo.UID > 0) {

			// The received CharInfoData is ignored; the reply only acts as a signal. If GetReady
			// fails inside ReqCharInfo, nothing is registered, and the end-level callbacks stay
			// pending until a later end reply fires them.
			ReqCharInfo(lootInfo.UID, new Action<CharInfoData>((CharInfoData charInfoData) => {
				OnGetEndLevelRes(ok, lootInfo, remainItems, gameTime);
				OnGetEndLevelRes = (a, b, d, e) => { };
			}));
		}
        else {
			OnGetEndLevelRes(ok, lootInfo, remainItems, gameTime);
			OnGetEndLevelRes = (a, b, d, e) => { };
		}
         
	}

    /// <summary>
    /// Invoked without a null check.
    /// </summary>
    protected override void OnRPCResLevelInfo(LevelInfoData[] data, Int32[] enterLevels)
    {
        OnResLevelInfo(data, enterLevels);
    }

    protected override void OnRPCResLevelInfoByID(LevelInfoData data)
    {
        OnResLevelInfoByID(data);
    }

    protected override void OnRPCResPrepareLevelBuff(uint itemIndex)
    {
        OnGetPrepareLevelBuff(itemIndex);
    }
    #endregion Mall

    #region Log
    /// <summary>
    /// Sends a log string to the server.
    /// </summary>
    public void ReqLog(String logString)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqLog(logString);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent] GetReady failed : " + reason);
                });
    }
    #endregion Log

    #region Mail

    /// <summary>
    /// Debug line is written only once the server is ready.
    /// </summary>
    public void ReqMailBoxInfo()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    CommonLogger.Debug("[ReqMailBoxInfo]");
                    SendRPCReqMailBoxInfo();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqMailBoxInfo] GetReady failed : " + reason);
                });
    }

    public void ReqRecieveAllMailItem()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    CommonLogger.Debug("[ReqRecieveAllMailItem]");
                    SendRPCReqRecieveAllMailItem();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqRecieveAllMailItem] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Claims one mail item by its row ID.
    /// </summary>
    public void ReqRecieveMailItem(UInt64 rowID)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    CommonLogger.Debug("[ReqRecieveMailItem]");
                    SendRPCReqRecieveMailItem(rowID);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqRecieveMailItem] GetReady failed : " + reason);
                });
    }

    public void ReqRecieveMailCount()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    CommonLogger.Debug("[ReqRecieveMailCount]");
                    SendRPCReqRecieveMailCount();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqRecieveMailCount] GetReady failed : " + reason);
                });
    }
	
    /// <summary>
    /// data must be non-null. The row, sender and type ID of each mail are logged before
    /// forwarding.
    /// </summary>
    protected override void OnRPCResMailBoxInfo(MailItemData[] data)
    {
        for (int i = 0; i < data.Length; ++i)
        {
            CommonLogger.Debug("[OnRPCResMailBoxInfo] mail_row = " + data[i].RowID + " from : " + data[i].FromName + " data_type_id = " + data[i].TypeID);
        }
        OnResMailBoxInfo(data);
    }

    /// <summary>
    /// Forwards without a null check; the field starts as a no-op.
    /// </summary>
    protected override void OnRPCResRecieveAllMailItem(MailItemData[] data)
    {
        CommonLogger.Debug("[OnRPCResRecieveAllMailItem]");
        ResRecieveAllMailItem(data);
    }

    /// <summary>
    /// Logs both row IDs, so neither item may be null when the reply arrives.
    /// </summary>
    protected override void OnRPCResRecieveMailItem(bool success, MailItemData from, MailItemData to)
    {
        CommonLogger.Debug("[OnRPCResRecieveMailItem] from:" + from.RowID + " to:" + to.RowID);
        ResRecieveMailItem(success, from, to);
    }

    /// <summary>
    /// Forwards the count without a null check.
    /// </summary>
    protected override void OnRPCResRecieveMailCount(int mailCount)
    {
        CommonLogger.Debug("[OnRPCResRecieveMailCount] mailCount = " + mailCount);
        ResRecieveMailCount(mailCount);
    }
    #endregion Mail

    #region MallDayLimited
    public void ReqMallDayLimited()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    CommonLogger.Debug("[LobbyAgent.SendRPCReqMallDayLimited]");
                    SendRPCReqMallDayLimited();
                },
                    (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }
    /// <summary>
    /// dayLimitedData must be non-null, since its Length is logged before the listener check.
    /// </summary>
    protected override void OnRPCResMallDayLimited( MallDayLimitedData[] dayLimitedData)
    {
        CommonLogger.Debug("[LobbyAgent.OnRPCResMallDayLimited] data.len = " +dayLimitedData.Length);

        if (OnResMallDayLimited != null)
        {
            OnResMallDayLimited(dayLimitedData);
        }
    }

    /// <summary>
    /// itemMallID is cast to int for the RPC. In an unchecked context, values above int.MaxValue
    /// wrap: 3000000000 becomes -1294967296.
    /// </summary>
    public void ReqBuyItemMall(UInt32 itemMallID)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    CommonLogger.Debug("[LobbyAgent.SendRPCReqBuyItemMall]");
                    SendRPCReqBuyItemMall((int)itemMallID);
                },
                    (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }
    /// <summary>
    /// Requests an achievement and mission refresh through Server.Agent whether or not the purchase
    /// succeeded, then notifies listeners.
    /// </summary>
    protected override void OnRPCResBuyItemMall(bool ok, LootInfoData[] data)
    {
        CommonLogger.Debug("[LobbyAgent.OnRPCResBuyItemMall]");
        Server.Agent.ReqAchievement();
        Server.Agent.ReqActiveMission();
        if (OnResBuyItemMall != null)
        {
            OnResBuyItemMall(ok, data);
        }
    }
    #endregion MallDayLimited

    #region Mission
    //req active mission info
    public void ReqActiveMission()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqActiveMission();
                },
                    (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }
    /// <summary>
    /// Null-checked; the field has no default.
    /// </summary>
    protected override void OnRPCResActiveMission(MissionData[] data)
    {
        if (OnResActiveMission != null)
        {
            OnResActiveMission(data);
        }
    }

    public void ReqAchievement()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqAchievement();
                },
                    (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }
    protected override void OnRPCResAchievement(MissionConditionData[] achieveCondition)
    {
        if (OnResAchievement != null)
        {
            OnResAchievement(achieveCondition);
        }
    }

    /// <summary>
    /// Sends the condition types and values as two separate arrays.
    /// </summary>
    public void ReqSpecAchievement(int[] conditionTypes, int[] conditionValues)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqSpecAchievement(conditionTypes, conditionValues);
                },
                    (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }
    protected override void OnRPCResSpecAchievement(MissionConditionData[] data)
    {
        if (OnResSpecAchievement != null)
        {
            OnResSpecAchievement(data);
        }
    }

    /// <summary>
    /// Sends the local achievement data for the server to store.
    /// </summary>
    public void ReqUpdateAchievement(MissionConditionData[] data)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqUpdateAchievement(data);
                },
                    (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }
    protected override void OnRPCResUpdateAchievement(bool ok)
    {
        if (OnResUpdateAchievement != null)
        {
            OnResUpdateAchievement(ok);
        }
    }

    /// <summary>
    /// Sends the local mission data; per-mission results return as parallel arrays.
    /// </summary>
    public void ReqUpdateMission(MissionData[] data)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqUpdateMission(data);
                },
                    (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }
    /// <summary>
    /// The int reason codes are converted to MissionFailedUpdate values only when a listener is
    /// set.
    /// </summary>
    protected override void OnRPCResUpdateMission(Int32[] missionID, bool[] success, Int32[] reason)
    {
        if (OnResUpdateMission != null)
        {
            MissionFailedUpdate[] mfuArr;
            CommonUtility.TArrToEnumArr(reason, out mfuArr);

            OnResUpdateMission(missionID, success, mfuArr);
        }
    }

    public void ReqCheckActiveMission(Int32 missionID)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqCheckActiveMission(missionID);
                },
                    (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }
    /// <summary>
    /// The cast does not check its value: a code with no named MissionNoStartReason member is
    /// forwarded as an unnamed value.
    /// </summary>
    protected override void OnRPCResCheckActiveMission(Int32 missionID, bool beActived, Int32 reason)
    {
        MissionNoStartReason mns = (MissionNoStartReason)reason;
        if (OnResCheckActiveMission != null)
        {
            OnResCheckActiveMission(missionID, beActived, mns);
        }
    }

    public void ReqCheckMissionComplete(Int32[] missionID)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqCheckMissionComplete(missionID);
                },
                    (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }
    /// <summary>
    /// Unlike OnRPCResUpdateMission, this converts the reason codes even when no listener is set.
    /// </summary>
    protected override void OnRPCResCheckMissionComplete(Int32[] missionID, bool[] success, Int32[] reason)
    {
        MissionNoFinishedReason[] mfrArr;
        CommonUtility.TArrToEnumArr(reason, out mfrArr);

        if (OnResCheckMissionComplete != null)
        {
            OnResCheckMissionComplete(missionID, success, mfrArr);
        }
    }

    public void ReqGetMissionReward(Int32[] missionIDs)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqGetMissionReward(missionIDs);
                },
                    (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }
    /// <summary>
    /// Converts the reason codes the same way and forwards all four parallel arrays.
    /// </summary>
    protected override void OnRPCResGetMissionReward(Int32[] missionID, bool[] success, bool[] alreadyGetReward, Int32[] reason)
    {
        MissionNoFinishedReason[] mfrArr;
        CommonUtility.TArrToEnumArr(reason, out mfrArr);

        if (OnResGetMissionReward != null)
        {
            OnResGetMissionReward(missionID, success, alreadyGetReward, mfrArr);
        }
    }
    #endregion

    #region PvP
    /// <summary>
    /// Pairs each reply with the oldest queued callback. A reply that arrives when the queue is
    /// empty is dropped, and a queued null callback is used up without effect.
    /// </summary>
    protected override void OnRPCResPvPInfo(PvPInfoData pvpInfo, CharInfoData[] charInfo)
    {
        if(OnGetPvPInfos.Count > 0)
        {
            Action<PvPInfoData, CharInfoData[]> pvpInfoCallback = OnGetPvPInfos.Dequeue();
            if (pvpInfoCallback != null)
                pvpInfoCallback(pvpInfo, charInfo);
        }
    }

    protected override void OnRPCResPvPSelfRank(PvPInfoData[] dataArr)
    {
        OnResPvPSelfRank(dataArr);
    }

    /// <summary>
    /// Logs the challenge type and opponent before sending.
    /// </summary>
    public void ReqPvPStart(bool beRankChallenge, UInt64 opponentMemberID)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    CommonLogger.Debug("[LobbyAgentPvP.ReqPvPStart]" + beRankChallenge + "," + opponentMemberID);
                    SendRPCReqPvPStart(beRankChallenge, opponentMemberID);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqPvPStart] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Sends through Server.Agent rather than directly through this instance.
    /// </summary>
    public void ReqPvPSeasonInfo()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    Server.Agent.SendRPCReqPvPSeasonInfo();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqPvPSeasonInfo] GetReady failed : " + reason);
                });
    }

    protected override void OnRPCResPvPSeasonInfo(SeasonWinnerData prevSeasonWinner, UInt32 bestStreakWinTimes, string bestStreakWinnerName)
    {
        OnResPvPSeasonInfo(prevSeasonWinner, bestStreakWinTimes, bestStreakWinnerName);
    }

    /// <summary>
    /// Sends the troop index through Server.Agent.
    /// </summary>
    public void ReqSetPvPTroop(Byte index)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    Server.Agent.SendRPCReqSetPvPTroop(index);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqPvPEnd] GetReady failed : " + reason);
                });
    }

    protected override void OnRPCResSetPvPTroop(bool ok)
    {
        if (OnResSetPvPTroop != null)
        {
            OnResSetPvPTroop(ok);
        }
    }

	/// <summary>
	/// Sends through Server.Agent; the reply reaches OnResGetPvPTroop.
	/// </summary>
	public void ReqGetPvPTroop()
	{
		Singleton<Server>.Instance.GetReady(() =>
				{
					Server.Agent.SendRPCReqGetPvPTroop();
				}, (reason) =>
				{
					CommonLogger.Warn("[LobbyAgent.ReqPvPEnd] GetReady failed : " + reason);
				});
	}
	
	protected override void OnRPCResGetPvPTroop(bool ok, Byte index)
	{
		if (OnResGetPvPTroop != null)
		{
			OnResGetPvPTroop(ok, index);
		}
	}

    /// <summary>
    /// Reports whether the match was won.
    /// </summary>
    public void ReqPvPEnd(bool beWin)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    CommonLogger.Debug("[LobbyAgentPvP.ReqPvPEnd]" + beWin);
                    SendRPCReqPvPEnd(beWin);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqPvPEnd] GetReady failed : " + reason);
                });
    }

    public void ReqPvPInfo(UInt64 memberID, Action<PvPInfoData, CharInfoData[]> callback)
    {
        // The callback is queued only once the server is ready, and replies are matched to
        // callbacks strictly in order (first in, first out). If GetReady fails, nothing is queued.
        Singleton<Server>.Instance.GetReady(() =>
                {
                    OnGetPvPInfos.Enqueue(callback);
                    SendRPCReqPvPInfo(memberID);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqPvPInfo] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// beUseTicket defaults to true, so a call with no argument asks to use a ticket.
    /// </summary>
    public void ReqPvPRestCDTime(bool beUseTicket = true)
    {
        Singleton<Server>.Instance.GetReady(() =>
        {
            SendRPCReqPvPRestCDTime(beUseTicket);
        }, (reason) =>
        {
            CommonLogger.Warn("[LobbyAgent.ReqPvPRestCDTime] GetReady failed : " + reason);
        });
    }

    /// <summary>
    /// beUseTicket defaults to true, as in ReqPvPRestCDTime.
    /// </summary>
    public void ReqPvPAddPlayTime(bool beUseTicket = true)
    {
        Singleton<Server>.Instance.GetReady(() =>
        {
            SendReqPvPAddPlayTime(beUseTicket);
        }, (reason) =>
        {
            CommonLogger.Warn("[LobbyAgent.ReqPvPAddPlayTime] GetReady failed : " + reason);
        });
    }

    public void ReqPvPOpponent()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqPvPOpponent();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqPvPOpponent] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// The sort enum is narrowed to byte for the send.
    /// </summary>
    public void ReqPvPRanking(PvPSortEnum type)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqPvPRanking((byte)type);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqPvPRanking] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Uses the same byte narrowing of the sort type as ReqPvPRanking.
    /// </summary>
    public void ReqPvPSelfRank(PvPSortEnum type)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqPvPSelfRank((byte)type);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqPvPSelfRank] GetReady failed : " + reason);
                });
    }

    public void ReqPvPRecord()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqPvPRecord();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqPvPRecord] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Logs all three nicknames before the listener check, so each entry must be non-null.
    /// </summary>
    protected override void OnRPCResPvPOpponent(PvPInfoData data0, PvPInfoData data1, PvPInfoData data2)
    {
        CommonLogger.Debug(" opponent0.name = " + data0.Nickname);
        CommonLogger.Debug(" opponent1.name = " + data1.Nickname);
        CommonLogger.Debug(" opponent2.name = " + data2.Nickname);

        if (OnResPvPOpponentCallback != null)
        {
            OnResPvPOpponentCallback(data0, data1, data2);
        }
    }

    /// <summary>
    /// Forwards without a null check.
    /// </summary>
    protected override void OnRPCResPvPStart(bool success, string errMsg) 
    {
        CommonLogger.Debug("[LobbyAgentPvP.OnRPCResPvPStart] " + success);
        OnResPvPStart(success, errMsg);
    }

    /// <summary>
    /// Logs the remaining count and cooldown read from Server.Agent, which show its current state
    /// when this reply is handled.
    /// </summary>
    protected override void OnRPCResPvPEnd(bool success, string errMsg, PvPInfoData data) 
    {
        CommonLogger.Debug("[LobbyAgentPvP.OnRPCResPvPEnd] pvp_remain_count = " + Server.Agent.PvPRemainCount + " pvp_cdtime = " + Server.Agent.PvPCDTime);
        OnResPvPEnd(success, errMsg, data);
    }

    protected override void OnRPCResPvPRanking(PvPInfoData[] dataArr)
    {
        if (OnResPvPRankingCallback != null)
        {
            OnResPvPRankingCallback(dataArr);
        }
    }

    protected override void OnRPCResPvPRecord(PvPRecordData[] data)
    {
        OnResPvPRecord(data);
    }
    #endregion PvP

    #region TroopInfo
    /// <summary>
    /// Same registration scheme as ReqCharInfo but keyed by troop index in the shared troop table;
    /// a null callback sends without registering.
    /// </summary>
    public void ReqTroopInfo(Byte troopIndex, GetTroopInfoDelegate getTroopInfoCallback)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    if (getTroopInfoCallback != null)
                    {
                        if (_OnGetTroopInfoTable.ContainsKey(troopIndex))
                        {
                            _OnGetTroopInfoTable[troopIndex] += getTroopInfoCallback;
                        }
                        else
                        {
                            _OnGetTroopInfoTable.Add(troopIndex, delegate { });
                            _OnGetTroopInfoTable[troopIndex] += getTroopInfoCallback;
                        }
                    }
                    SendRPCReqTroopInfo(troopIndex);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.ReqTroopInfo] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Registers in the same table as ReqTroopInfo, so this callback fires on the next troop reply
    /// for that index, whichever request that reply answers.
    /// </summary>
    public void SetTroopInfo(byte troopIndex, ulong char0, ulong char1, ulong char2, GetTroopInfoDelegate setTroopInfoCallback)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    if (setTroopInfoCallback != null)
                    {
                        if (_OnGetTroopInfoTable.ContainsKey(troopIndex))
                        {
                            _OnGetTroopInfoTable[troopIndex] += setTroopInfoCallback;
                        }
                        else
                        {
                            _OnGetTroopInfoTable.Add(troopIndex, delegate { });
                            _OnGetTroopInfoTable[troopIndex] += setTroopInfoCallback;
                        }
                    }
                    SendRPCSetTroopInfo(troopIndex, char0, char1, char2);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.SetTroopInfo] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Only sends the index; the change comes back through the synced property and
    /// CurrentTroopInfoChanged, not through a callback.
    /// </summary>
    public void SetCurrentTroop(byte troopIndex)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCSetCurrentTroop(troopIndex);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.SetCurrentTroop] GetReady failed : " + reason);
                });
    }

    /// <summary>
    /// Fires the per-index callbacks and then removes the entry, unlike OnRPCResCharInfo, which
    /// removes first. The OnGetTroopInfo listener runs after them for every troop reply.
    /// </summary>
    protected override void OnRPCResTroopInfo(byte index, ulong char0, ulong char1, ulong char2)
    {
        GetTroopInfoDelegate getSetTroopInfoCallback;
        if (_OnGetTroopInfoTable.TryGetValue(index, out getSetTroopInfoCallback))
        {
            getSetTroopInfoCallback(index, char0, char1, char2);
            _OnGetTroopInfoTable.Remove(index);
        }

        if (OnGetTroopInfo != null)
        {
            OnGetTroopInfo(index, char0, char1, char2);
        }
    }

    /// <summary>
    /// The value arrives boxed. The (byte) unbox requires it to be a boxed byte; any other boxed
    /// type throws InvalidCastException.
    /// </summary>
    protected void CurrentTroopInfoChanged(byte propId, object value)
    {
        if (OnCurrentTroopInfoChanged != null)
        {
            OnCurrentTroopInfoChanged((byte)value);
        }
    }
    #endregion TroopInfo

    #region Watch CM

    /// <summary>
    /// Sends by RPC enum ID through the generic SendRPC rather than a dedicated send method.
    /// </summary>
    public void ReqGetWatchCMCooldown()
    {
        Singleton<Server>.Instance.GetReady(() =>
            {
                SendRPC((int)RPC.ReqGetWatchCMCooldown);
            }, (reason) =>
            {
                CommonLogger.Warn("[LobbyAgentWatchCM.ReqGetWatchCMCooldown] GetReady failed : " + reason);
            });
    }

    /// <summary>
    /// Hands the remaining cooldown and last watch time straight to LobbyUIManager.Instance instead
    /// of a delegate field, so there is no listener to replace.
    /// </summary>
    protected override void OnRPCResGetWatchCMCooldown(TimeSpan remainTime, DateTime lastWatchTime)
    {
        CommonLogger.Debug("[LobbyAgentWatchCM.OnRPCResGetWatchCMCooldown] remainTime=" + remainTime + " lastWatchTime=" + lastWatchTime);
        LobbyUIManager.Instance.ReqCMRecoverValue(remainTime, lastWatchTime);
    }

    public void ReqGetWatchCMReward()
    {
        Singleton<Server>.Instance.GetReady(() =>
            {
                SendRPC((int)RPC.ReqGetWatchCMReward);
            }, (reason) =>
            {
                CommonLogger.Warn("[LobbyAgentWatchCM.ReqGetWatchCMReward] GetReady failed : " + reason);
            });
    }

    /// <summary>
    /// Sends the success flag straight to LobbyUIManager.Instance.
    /// </summary>
    protected override void OnRPCResGetWatchCMReward(bool isSuccess)
    {
        CommonLogger.Debug("[LobbyAgentWatchCM.OnRPCResGetWatchCMReward] isSuccess=" + isSuccess);
        LobbyUIManager.Instance.AfterGetCMWatchingFeedback(isSuccess);
    }
    #endregion

    #region WorldBoss

    /// <summary>
    /// The debug line runs before readiness. The callback wrapper is installed only if GetReady
    /// succeeds, and it replaces any earlier one.
    /// </summary>
    public void ReqStartWorldBoss(ulong roundID, ulong gamePoint, OnResStartWorldBossDef callback)
    {
        CommonLogger.Debug("ReqStartWorldBoss");
        Singleton<Server>.Instance.GetReady(() =>
                {
                    // The wrapper tolerates a null callback, so after any successful request the
                    // field itself is non-null even if no callback was given.
                    OnResStartWorldBoss = (rid, success, errMsg, beFinished, curBossHP) =>
                    {
                        if (callback != null)
                            callback(rid, success, errMsg, beFinished, curBossHP);
                    };
                    SendRPCReqStartWorldBoss(roundID, gamePoint);

                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }

    /// <summary>
    /// Logs all five values before forwarding to whichever wrapper the last start request
    /// installed.
    /// </summary>
    protected override void OnRPCResStartWorldBoss(UInt64 roundID, bool success, String errMsg, bool beFinished, Int32 curBossHP)
    {
        CommonLogger.Debug(String.Format("[OnRPCResStartWorldBoss] roundID = {0} success = {1} errMsg = {2} beFinished = {3} curBossHP = {4}",
            roundID, success, errMsg, beFinished, curBossHP));

        if (OnResStartWorldBoss != null)
        {
            OnResStartWorldBoss(roundID, success, errMsg, beFinished, curBossHP);
        }

    }

    /// <summary>
    /// Installs the end callback only once the server is ready; an earlier wrapper is replaced.
    /// </summary>
    public void ReqEndWorldBoss(ulong roundID, int raing, OnResEndWorldBossDef callback)
    {
        Singleton<Server>.Instance.GetReady(() =>
               {
                   OnResEndWorldBoss = (rid, success, errMsg, beFinished, curBossHP, realDamage, lastHit) =>
                   {
                       if (callback != null)
                           callback(rid, success, errMsg, beFinished, curBossHP, realDamage, lastHit);
                   };
                   SendRPCReqEndWorldBoss(roundID, raing);

               }, (reason) =>
               {
                   CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
               });
    }

    /// <summary>
    /// Logs every value, then forwards to the wrapper from the last ReqEndWorldBoss.
    /// </summary>
    protected override void OnRPCResEndWorldBoss(UInt64 roundID, bool success, String errMsg, bool beFinished, Int32 curBossHP, Int32 realDamage, bool lastHit)
    {
        CommonLogger.Debug(String.Format("[OnRPCResEndWorldBoss] roundID = {0} success = {1} errMsg = {2} beFinished = {3} curBossHP = {4} realDamage = {5} lastHit = {6}",
            roundID, success, errMsg, beFinished, curBossHP, realDamage, lastHit));

        if (OnResEndWorldBoss != null)
        {
            OnResEndWorldBoss(roundID, success, errMsg, beFinished, curBossHP, realDamage, lastHit);
        }
    }

    public void ReqWBTopRank()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqWBTopRank();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }
    /// <summary>
    /// wbPlayerInfos must be non-null, since its Length is read for logging before the listener
    /// check.
    /// </summary>
    protected override void OnRPCResWBTopRank(WBPlayerInfoData[] wbPlayerInfos)
    {

        for (int i = 0; i < wbPlayerInfos.Length; ++i)
        {
            CommonLogger.Debug("[OnRPCResWBTopRank] roun_id: " + wbPlayerInfos[i].RoundID + " player: " + wbPlayerInfos[i].Nickname + " rank: " + wbPlayerInfos[i].Rank + " rating: " + wbPlayerInfos[i].Rating);
        }

        if (OnResWBTopRank != null)
        {
            OnResWBTopRank(wbPlayerInfos);
        }
    }

    public void ReqWBSelfRank()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqWBSelfRank();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }
    /// <summary>
    /// Same logging and null-check pattern as the top-rank handler.
    /// </summary>
    protected override void OnRPCResWBSelfRank(WBPlayerInfoData[] wbPlayerInfos)
    {

        for (int i = 0; i < wbPlayerInfos.Length; ++i)
        {
            CommonLogger.Debug("[OnRPCResWBSelfRank] roun_id: " + wbPlayerInfos[i].RoundID + " player: " + wbPlayerInfos[i].Nickname + " rank: " + wbPlayerInfos[i].Rank + " rating: " + wbPlayerInfos[i].Rating);
        }

        if (OnResWBSelfRank != null)
        {
            OnResWBSelfRank(wbPlayerInfos);
        }

    }

    /// <summary>
    /// No callback is stored; the reply reaches only the public OnResSetWBRating field.
    /// </summary>
    public void ReqSetWBRating(ulong roundID, int rating)
    {
        Singleton<Server>.Instance.GetReady(() =>
               {
                   SendRPCReqSetWBRating(roundID, rating);
               }, (reason) =>
               {
                   CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
               });
    }

    /// <summary>
    /// Forwards the same seven values as an end reply to OnResSetWBRating.
    /// </summary>
    protected override void OnRPCResSetWBRating(UInt64 roundID, bool success, String errMsg, bool beFinished, Int32 curBossHP, Int32 realDamage, bool lastHit)
    {
        CommonLogger.Debug(String.Format("[OnRPCResSetWBRating] roundID = {0} success = {1} errMsg = {2} beFinished = {3} curBossHP = {4} realDamage = {5} lastHit = {6}",
            roundID, success, errMsg, beFinished, curBossHP, realDamage, lastHit));

        if (OnResSetWBRating != null)
        {
            OnResSetWBRating(roundID, success, errMsg, beFinished, curBossHP, realDamage, lastHit);
        }
    }


    /// <summary>
    /// Sends a new world-boss play-times value.
    /// </summary>
    public void ReqSetWBPlayTimes(int times)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqSetWBPlayTimes(times);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }

    public void ReqWorldBossInfo()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqWorldBossInfo();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }

    /// <summary>
    /// Logs round, boss type and current HP; wbData must be non-null.
    /// </summary>
    protected override void OnRPCResWorldBossInfo(WBInfoData wbData)
    {
        CommonLogger.Debug("[OnRPCResWorldBossInfo]  wb_info: round_id:" + wbData.RoundID + " boss_type_id:" + wbData.BossTypeID + " cur_hp:" + wbData.CurrentHP);

        if (OnResWorldBossInfo != null)
        {
            OnResWorldBossInfo(wbData);
        }
    }

    /// <summary>
    /// Requests the current player's world-boss entry, which arrives through OnResCurWBPlayerInfo.
    /// </summary>
    public void ReqWBCurrentPlayerInfo()
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqCurWBPlayerInfo();
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }

    /// <summary>
    /// Requests the player entry for a given round, which arrives through OnResWBPlayerInfo.
    /// </summary>
    public void ReqWBPlayerInfo(ulong roundID)
    {
        Singleton<Server>.Instance.GetReady(() =>
                {
                    SendRPCReqWBPlayerInfo(roundID);
                }, (reason) =>
                {
                    CommonLogger.Warn("[LobbyAgent.GetReady] failed : " + reason);
                });
    }

    /// <summary>
    /// Logs round, member, name, rank and rating before forwarding.
    /// </summary>
    protected override void OnRPCResCurWBPlayerInfo(WBPlayerInfoData wbPlayerData)
    {
        CommonLogger.Debug("[OnRPCResCurWBPlayerInfo]  wb_player_info: round_id:" + wbPlayerData.RoundID + " member_id:" + wbPlayerData.MemberID + " name:" + wbPlayerData.Nickname + " rank:" + wbPlayerData.Rank + " rating:" + wbPlayerData.Rating);

        if (OnResCurWBPlayerInfo != null)
        {
            OnResCurWBPlayerInfo(wbPlayerData);
        }
    }

    /// <summary>
    /// Same logging as the current-player handler, but it forwards to OnResWBPlayerInfo.
    /// </summary>
    protected override void OnRPCResWBPlayerInfo(WBPlayerInfoData wbPlayerData)
    {
        CommonLogger.Debug("[OnRPCResWorldBossInfo]  wb_player_info: round_id:" + wbPlayerData.RoundID + " member_id:" + wbPlayerData.MemberID + " name:" + wbPlayerData.Nickname + " rank:" + wbPlayerData.Rank + " rating:" + wbPlayerData.Rating);

        if (OnResWBPlayerInfo != null)
        {
            OnResWBPlayerInfo(wbPlayerData);
        }
    }

    #endregion
}
