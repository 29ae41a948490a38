/*
 * Keeps the client-side PvE stage state on a singleton. The constructor builds the stage groups
 * and the level table from LevelModeAttributeData and subscribes to the server events. Server
 * replies then unlock levels, record best times, and deliver random buffs and pass-ticket rewards.
 * Each reply calls GameNetwork.DeInit and fires a one-shot callback. Buff toggles in _buffStatus
 * feed the gold cost and the buff activation around EnterGame. The newest entered stage is stored
 * in PlayerPrefs, keyed by member ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common.AttributeDatas;

public class PvEManager
{
    /// <summary>
    /// The values index _buffStatus: Atk 0, Def 1, AutoSkill 2, RandomBuff 3.
    /// </summary>
    public enum PVEBuff
    {
        Default = -1,
        Atk = 0,
        Def = 1,
        AutoSkill,
        RandomBuff
    }

    /// <summary>
    /// The highest stage already entered, loaded from PlayerPrefs. OnReceiveLevelInfo marks entered
    /// levels above it as new.
    /// </summary>
    private int _newStage = 1;
    private int _defaultTeamNum = 1;
    /// <summary>
    /// Set true by the Instance getter right after construction.
    /// </summary>
    private bool _isInit = false;
    private int _currentChallengeStage = 1;
    /// <summary>
    /// Makes OnGetPrepareLevelBuff act only on replies that follow a GetPveRandomBuffFromServer
    /// call.
    /// </summary>
    private bool _isBuyRandomBuff = false;

    private List<PlayerCharacter> _currentTroopList = new List<PlayerCharacter>();
    /// <summary>
    /// Maps LevelType to that type's BasePveStage entries in enumeration order. _pveLevelList maps
    /// LevelIndex to the same objects.
    /// </summary>
    private Dictionary<int, ArrayList> _pveStageList = new Dictionary<int, ArrayList>();
    private Dictionary<int, BasePveStage> _pveLevelList = new Dictionary<int, BasePveStage>();
    /// <summary>
    /// Read-once reward slot, cleared by the PassTickectReward getter.
    /// </summary>
    private LootInfoData[] _passTickectReward;

    private Action _pveLevelInfoCallback = () => { };
    private Action _pveRandomBuffCallback = () => { };
    private Action _usePassTicketCallback = () => { };

    private static PvEManager _instance = null;
    /// <summary>
    /// _instance is assigned only after the constructor returns, which is why the constructor's
    /// null check passes on this first creation.
    /// </summary>
    private static PvEManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PvEManager();
                _instance._isInit = true;
            }

            return _instance;
        }
    }

    /// <summary>
    /// Once the singleton exists, any further construction throws. A stored PlayerPrefs value that
    /// is not numeric makes Convert.ToInt32 throw.
    /// </summary>
    public PvEManager()
    {
        if (_instance != null)
        {
            throw (new Exception("PvEManager is singleton. Do not create it directly."));
        }

        Server.Agent.OnResLevelInfo += OnReceiveLevelInfo;
        Server.Agent.OnGetPrepareLevelBuff += OnGetPrepareLevelBuff;
        Server.Agent.OnResPassLevelTicket += OnUsePassTicketCallback;
        GameNetwork.LocalPlayer.OnCurrentTroopInfoChanged += CurrentTroopChangeCallback;
        _newStage = Convert.ToInt32(PlayerPrefs.GetString("PVE_NewStage_" + Server.Agent.MemberID, "1"));

        List<int>.Enumerator levelIDs = LevelModeAttributeData.GetAllPveLevelIDs();
        while (levelIDs.MoveNext())
        {
            int levelID = levelIDs.Current;
            LevelModeAttributeData data = LevelModeAttributeData.GetLevelModeAttribute(levelID);
            if (data != null)
            {
                // The first level seen for each LevelType creates its list and offers that type to
                // MaxOpenStage. Since the setter only raises the value, it ends as the largest
                // LevelType.
                if (!_pveStageList.ContainsKey(data.LevelType))
                {
                    MaxOpenStage = data.LevelType;
                    _pveStageList.Add(data.LevelType, new ArrayList());
                }
                BasePveStage basePveStage = new BasePveStage(data.LevelIndex, data.CostXXX, data.LevelProgress, data.MobCharIDs);
                _pveStageList[data.LevelType].Add(basePveStage);
                // Keyed by LevelIndex, so two attributes with the same LevelIndex make Add throw.
                _pveLevelList.Add(basePveStage.LevelIndex, basePveStage);
            }
            else
            {
                CommonLogger.Warn("[PvEManager.PvEManager] can't find attribute data : " + levelID);
            }
        }
    }

    #region public methods

    public static System.Action RefreshCurrentTroopInfoCallback = () => { };

    private static int _maxOpenStage = 0;
    /// <summary>
    /// Static and only increases. For example, at 3, assigning 2 leaves it at 3.
    /// </summary>
    public static int MaxOpenStage
    {
        get { return PvEManager._maxOpenStage; }
        set
        {
            if (_maxOpenStage < value)
            {
                _maxOpenStage = value;
            }
        }
    }

    public static int DefaultTeamNum
    {
        get { return Instance._defaultTeamNum; }
    }

    public static bool IsInit
    {
        get { return Instance._isInit; }
    }

    /// <summary>
    /// Values above the number of levels are clamped. With 40 levels, setting 45 stores 40. There
    /// is no lower bound.
    /// </summary>
    public static int CurrentChallengeStage
    {
        get { return Instance._currentChallengeStage; }
        set
        {
            if (value > Instance._pveLevelList.Count)
            {
                Instance._currentChallengeStage = Instance._pveLevelList.Count;
            }
            else
            {
                Instance._currentChallengeStage = value;
            }
        }
    }

    public static int MaxOpenLevel
    {
        get { return Instance._pveLevelList.Count; }
    }

    public static int NewStage
    {
        get { return Instance._newStage; }
    }

    private static int _bestRecord = 0;
    /// <summary>
    /// Only increases. When it does rise and a local player exists, the new value is reported as
    /// the account level through TDGAAccount.
    /// </summary>
    public static int BestRecord
    {
        get { return PvEManager._bestRecord; }
        set 
        {
            if (_bestRecord < value)
            {
                _bestRecord = value;
                if (GameNetwork.LocalPlayer != null)
                {
                    TDGAAccount.SetAccount(GameNetwork.LocalPlayer.AccountID.ToString()).SetLevel(value);
                }
            }
        }
    }

    public static ItemAttributeData RandomBuff { get; set; }

    /// <summary>
    /// Waiting callbacks pile up and all fire once from OnReceiveLevelInfo, after the retried
    /// request gets its reply.
    /// </summary>
    public static void GetPveRecordFromServer(Action callback)
    {
        if (callback != null)
        {
            Instance._pveLevelInfoCallback += callback;
        }
        GameNetwork.InitRetry(() =>
        {
            Server.Agent.ReqLevelInfo();
        });
    }

    /// <summary>
    /// The flag makes the next OnGetPrepareLevelBuff reply count. The timeout has no action
    /// attached.
    /// </summary>
    public static void GetPveRandomBuffFromServer(Action callback)
    {
        if (callback != null)
        {
            Instance._pveRandomBuffCallback += callback;
        }
        Instance._isBuyRandomBuff = true;
        GameNetwork.InitTimeOut(null);
        Server.Agent.ReqPrepareLevelBuff();
    }

    public static void SetCurrentTroop(int troopIndex)
    {
        GameNetwork.LocalPlayer.SetCurrentTroop((byte)troopIndex);
    }

    /// <summary>
    /// Returns the LevelProgress of the current challenge stage, or null when it has no attribute.
    /// </summary>
    public static string GetStageLevel()
    {
        LevelModeAttributeData data;
        if (LevelModeAttributeData.TryGetValue(CurrentChallengeStage, out data))
        {
            return data.LevelProgress;
        }
        else
        {
            CommonLogger.Debug("[PvEManager.GetStageLevel] can't find attribute data : " + CurrentChallengeStage);
            return null;
        }
    }

    /// <summary>
    /// Returns the live list that CurrentTroopChangeCallback clears and refills. Callers holding it
    /// see those changes.
    /// </summary>
    public static List<PlayerCharacter> GetCurrentTroopInfoList()
    {
        return Instance._currentTroopList;
    }

    /// <summary>
    /// Returns null for an unknown stage group.
    /// </summary>
    public static ArrayList GetPvEStageList(int stageIndex)
    {
        if (Instance._pveStageList.ContainsKey(stageIndex))
        {
            return Instance._pveStageList[stageIndex];
        }
        else
        {
            CommonLogger.Warn("[PvEManager.GetPvEStageList] PveStageList don't contain key : " + stageIndex);
        }

        return null;
    }

    /// <summary>
    /// One flag per PVEBuff value. This method resets only the first three, leaving RandomBuff
    /// alone, since OnGetPrepareLevelBuff sets that one and OnEnterGame clears it.
    /// </summary>
    private bool[] _buffStatus = new bool[4];
    public static void InitPveBuffStatus()
    {
        for (int i = 0; i < Instance._buffStatus.Length - 1; i++)
        {
            Instance._buffStatus[i] = false;
        }
    }

    /// <summary>
    /// Maps a known level index to its LevelType (stage group).
    /// </summary>
    public static int GetStageIndex(int levelIndex)
    {
        if (Instance._pveLevelList.ContainsKey(levelIndex))
        {
            LevelModeAttributeData data = LevelModeAttributeData.GetLevelModeAttribute(levelIndex);
            if (data != null)
            {
                return data.LevelType;
            }
            else
            {
                CommonLogger.Warn("[PvEManager.GetStageIndex] can't find attribute data : " + levelIndex);
            }
        }
        else
        {
            CommonLogger.Warn("[PvEManager.GetStageIndex] PveLevelList don't contain key : " + levelIndex);
        }

        return BestRecord;
    }

    public static bool GetBuffStatus(int buffIndex)
    {
        if (buffIndex < Instance._buffStatus.Length)
        {
            return Instance._buffStatus[buffIndex];
        }
        else
        {
            CommonLogger.Warn("[PvEManager.ChangeBuffStatus] over pve buff length : " + buffIndex);
        }

        return false;
    }

    /// <summary>
    /// Flips the flag and passes the new value to the callback. Out-of-range indexes are only
    /// logged.
    /// </summary>
    public static void ChangeBuffStatus(int index, Action<bool> callback)
    {
        if (index < Instance._buffStatus.Length)
        {
            Instance._buffStatus[index] = !Instance._buffStatus[index];
            if (callback != null)
            {
                callback(Instance._buffStatus[index]);
            }
        }
        else
        {
            CommonLogger.Warn("[PvEManager.ChangeBuffStatus] over pve buff length : " + index);
        }
    }

    /// <summary>
    /// Works out the buff gold from the current toggles before entering. The first entry into a
    /// stage marked new clears the mark and saves it to PlayerPrefs as _newStage. OnEnterGame runs
    /// once the game is entered.
    /// </summary>
    public static void EnterGame(ulong friendID)
    {
        ulong buffGold = UICommon.Instance.CountBuffConsumeMoney(Instance._buffStatus, LevelModeAttributeData.GetLevelModeAttribute(CurrentChallengeStage));
        if (Instance._pveLevelList[CurrentChallengeStage].IsNewStage)
        {
            Instance._pveLevelList[CurrentChallengeStage].IsNewStage = false;
            Instance._newStage = CurrentChallengeStage;
            PlayerPrefs.SetString("PVE_NewStage_" + Server.Agent.MemberID, Instance._newStage.ToString());
        }
        GameNetwork.EnterGame(CurrentChallengeStage, buffGold, friendID, Instance.OnEnterGame);
    }

    /// <summary>
    /// Zero tickets sends no request and registers no callback. On timeout every waiting callback
    /// is dropped.
    /// </summary>
    public static void UsePassTicket(int ticketCount, Action callback)
    {
        if (ticketCount == 0)
        {
            return;
        }
        if (callback != null)
        {
            Instance._usePassTicketCallback += callback;
        }
        GameNetwork.InitTimeOut(() => { Instance._usePassTicketCallback = () => { }; });
        Server.Agent.ReqPassLevelTicket(CurrentChallengeStage, ticketCount);
    }

    /// <summary>
    /// Reading returns the stored reward and clears it, so a second read gets null.
    /// </summary>
    public static LootInfoData[] PassTickectReward
    {
        get
        {
            LootInfoData[] tempReward = Instance._passTickectReward;
            Instance._passTickectReward = null;
            return tempReward;
        }
        private set
        {
            Instance._passTickectReward = value;
        }
    }

    #endregion

    #region private methods

    /// <summary>
    /// Rebuilds the troop list in the order of newTroop.CharList, then notifies listeners through
    /// the static callback.
    /// </summary>
    private void CurrentTroopChangeCallback(ClientPlayer.TroopInfo oldTroop, ClientPlayer.TroopInfo newTroop)
    {
        _currentTroopList.Clear();
        for (int i = 0; i < newTroop.CharList.Length; i++)
        {
            _currentTroopList.Add(CharacterManager.GetLocalPlayerCharacter(newTroop.CharList[i]));
        }
        RefreshCurrentTroopInfoCallback();
    }

    /// <summary>
    /// First pass over enterLevels: each listed level is unlocked, shows the pass ticket, and is
    /// new when above _newStage (with _newStage 5, level 6 is new and level 4 is not). Levels up to
    /// 999 feed BestRecord, which keeps the largest. Second pass over data: best times are stored,
    /// and any level with a positive Count loses both the new mark and the pass ticket, overriding
    /// the first pass. IDs missing from the level table are skipped.
    /// </summary>
    private void OnReceiveLevelInfo(LevelInfoData[] data, int[] enterLevels)
    {
        LobbyUIManager.StageRequestState = 0;
        for (int i = 0; i < enterLevels.Length; i++)
        {
            if (_pveLevelList.ContainsKey(enterLevels[i]))
            {
                _pveLevelList[enterLevels[i]].IsLocked = false;
                if (enterLevels[i] > _newStage)
                {
                    _pveLevelList[enterLevels[i]].IsNewStage = true;
                }
                else
                {
                    _pveLevelList[enterLevels[i]].IsNewStage = false;
                }
                _pveLevelList[enterLevels[i]].IsPassTicketShow = true;
                if (enterLevels[i] <= 999)
                {
                    BestRecord = enterLevels[i];
                }
            }
        }
        for ( int i = 0; i < data.Length; i ++ )
        {
            if (_pveLevelList.ContainsKey(data[i].LevelID))
            {
                _pveLevelList[data[i].LevelID].SetBestTime(data[i].BestTime);
                if (data[i].Count > 0 )
                {
                    _pveLevelList[data[i].LevelID].IsNewStage = false;
                    _pveLevelList[data[i].LevelID].IsPassTicketShow = false;
                }
            }
        }
        GameNetwork.DeInit();
        _pveLevelInfoCallback();
        _pveLevelInfoCallback = () => { };
    }

    /// <summary>
    /// Replies that arrive without a pending request are ignored. An unknown item only logs a
    /// warning: the callback does not fire, but the flag is still cleared.
    /// </summary>
    private void OnGetPrepareLevelBuff(uint itemIndex)
    {
        if (_isBuyRandomBuff)
        {
            GameNetwork.DeInit();
            ItemAttributeData itemData;
            if (ItemAttributeData.Data.TryGetValue(itemIndex, out itemData))
            {
                PvEManager.RandomBuff = itemData;
                _buffStatus[3] = true;
                _pveRandomBuffCallback();
                _pveRandomBuffCallback = () => { };
            }
            else
            {
                CommonLogger.Warn("[PvEManager.OnGetPrepareLevelBuff] can't find attribute data : " + itemIndex);
            }
            _isBuyRandomBuff = false;
        }
    }

    /// <summary>
    /// The reward is stored before the callbacks run, so they can read PassTickectReward.
    /// </summary>
    private void OnUsePassTicketCallback(LootInfoData[] reward)
    {
        GameNetwork.DeInit();
        PassTickectReward = reward;
        _usePassTicketCallback();
        _usePassTicketCallback = () => { };
    }

    /// <summary>
    /// Activates the chosen buffs, passing the random buff's BuffID only when its flag is set and 0
    /// otherwise. The random buff is then cleared, so it must be bought again for the next run. The
    /// flags are copied into PVELatestBuffSelectStatus up to that array's length. When a partner
    /// with a non-zero FriendID is selected, an NPC friend has its cooldown set, and the partner's
    /// character becomes the stage fellow.
    /// </summary>
    private void OnEnterGame(bool isEnterGamddeSuccess)
    {
        if (!isEnterGamddeSuccess)
        {
            return;
        }
        if (_buffStatus[(int)PVEBuff.RandomBuff])
        {
            UICommon.Instance.ActivePVEBuff(_buffStatus, PvEManager.RandomBuff.BuffID, LevelModeAttributeData.GetLevelModeAttribute(CurrentChallengeStage));
        }
        else
        {
            UICommon.Instance.ActivePVEBuff(_buffStatus, 0, LevelModeAttributeData.GetLevelModeAttribute(CurrentChallengeStage));
        }
        _buffStatus[(int)PVEBuff.RandomBuff] = false;
        PvEManager.RandomBuff = null;
        for (int i = 0; i < UICommon.Instance.PVELatestBuffSelectStatus.Length; i++)
        {
            UICommon.Instance.PVELatestBuffSelectStatus[i] = _buffStatus[i];
        }

        if (PartnerListHandle.Instance.PartnerData.FriendID != 0)
        { // has selected npc partner fellow.
            if (FriendManager.GetNPCFriendsData().Contains(PartnerListHandle.Instance.PartnerData))
            {
                FriendManager.SetNpcCDTime(PartnerListHandle.Instance.PartnerData);
            }

            StageManager.Instance.SetFellow(PartnerListHandle.Instance.PartnerData.CharData);
        }
    }

    #endregion
}
