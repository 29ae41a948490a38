/*
 * Client-side mission store, lazily created as a singleton, that mirrors the server's active
 * missions and tracks which are dirty, completed locally, or ready to claim. Each request method
 * queues its callback on an Action field and sends through GameNetwork.InitRetry. The matching
 * OnRes handler, subscribed in the constructor, calls GameNetwork.DeInit, updates the lists, then
 * runs and clears the queued callbacks. The first active-mission response builds the dictionaries,
 * and later ones diff against them. Mission IDs are uint locally but travel as int arrays, and
 * completion and reward responses both trigger a fresh mission fetch.
 */
using System;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// 任务系统
/// </summary>
public class MissionSystem
{
  /// <summary>
  /// 任务系统状态改变委托
  /// </summary>
  public static Action NewStateDelegate = () => { };
  /// <summary>
  /// 任務完成委託
  /// </summary>
  public static Action<BaseMission> MissionCompleteDelegate = (a) => { };
  /// <summary>
  /// 任務系統被更新委託
  /// </summary>
  public static Action MissionSystemUpdateDelegate = () => { };
  /// <summary>
  /// 任務系統是否被初始化
  /// </summary>
  public static bool IsInit { get { return Instance._isInit; } }
  /// <summary>
  /// 任務是否可以完成
  /// </summary>
  public static bool CanGetReward { get { return Instance._canGetRewardMission.Count > 0; } }
  /// <summary>
  /// 排名任務是否可以完成
  /// </summary>
  public static bool CanGetCompetitionReward { get { return Instance._canGetRewardCompetitionMission.Count > 0; } }
  /// <summary>
  /// 任務狀態是否被改變
  /// </summary>
  public static bool NewChanged
  {
    // Reading clears the flag, so only the first reader after a change sees true.
    get
    {
      bool result = _newChanged;
      _newChanged = false;
      return result;
    }
    // NewStateDelegate fires only when the value actually changes, so setting true twice in a row
    // fires it once.
    set
    {
      if (value != _newChanged)
      {
        _newChanged = value;
        NewStateDelegate();
      }
    }
  }

  private static bool _newChanged;
  private static MissionSystem _instance;
  /// <summary>
  /// 任務系統唯一單體
  /// </summary>
  private static MissionSystem Instance
  {
    // The instance is created on first access, and its constructor subscribes to the server
    // events, so any static member that reaches Instance also wires up the response handlers.
    get
    {
      if (_instance == null)
      {
        _instance = new MissionSystem();
      }
      return _instance;
    }
  }

  #region 變數

/// <summary>
/// Set by InitMissionDatas; OnResActiveMission uses it to choose between a first build and a diff
/// refresh.
/// </summary>
private bool _isInit;

// 以唯一ID 區分
private Dictionary<uint, BaseMission> _missionDict;

// 根據相同任務類型 區分
// TypeKey : MissionType ; ValueKey : MissionID ;
private Dictionary<MissionType, Dictionary<uint, BaseMission>> _classifyMissionDict;

// 紀錄每種類型任務的新狀態
private Dictionary<MissionType, bool> _classifyNewState;

/// <summary>
/// 記錄需要更新的任務
/// </summary>
private List<BaseMission> _dirtyMission;
/// <summary>
/// 儲存達成的任務
/// </summary>
private List<uint> _completeMission;
/// <summary>
/// 儲存可領取獎勵的任務
/// </summary>
private List<uint> _canGetRewardMission;
/// <summary>
/// 儲存可領取獎勵的競技場任務
/// </summary>
private List<uint> _canGetRewardCompetitionMission;

#endregion

#region Callback

// 刷新任務回傳
private Action _refreshMissionCallbacks;
/// <summary>
/// 更新任務回傳
/// </summary>
private Action _updateMissionCallbacks;
/// <summary>
/// 檢查完成任務回傳
/// </summary>
private Action _checkCompleteCallbacks;
/// <summary>
/// 領獎回傳
/// </summary>
private Dictionary<uint, Action<bool>> _getRewardCallbacks;
/// <summary>
/// 全領回傳
/// </summary>
private Action _getAllRewardCallbacks;

#endregion

/// <summary>
/// 初始化任務系統
/// </summary>
public MissionSystem()
{
  // Every MissionType the missions can carry needs an entry in both dictionaries below, because
  // AddMission, RemoveMission and GetNewState index them directly and throw KeyNotFoundException
  // for a missing type.
  _missionDict = new Dictionary<uint, BaseMission>();

  _classifyMissionDict = new Dictionary<MissionType, Dictionary<uint, BaseMission>>();
  _classifyMissionDict.Add(MissionType.Achievement, new Dictionary<uint, BaseMission>());
  _classifyMissionDict.Add(MissionType.Daily, new Dictionary<uint, BaseMission>());
  _classifyMissionDict.Add(MissionType.Weekly, new Dictionary<uint, BaseMission>());
  _classifyMissionDict.Add(MissionType.Activity, new Dictionary<uint, BaseMission>());
  _classifyMissionDict.Add(MissionType.Competition, new Dictionary<uint, BaseMission>());
  _classifyMissionDict.Add(MissionType.RepeatedCompetition, new Dictionary<uint, BaseMission>());
  _classifyMissionDict.Add(MissionType.Character, new Dictionary<uint, BaseMission>());

  _classifyNewState = new Dictionary<MissionType, bool>();
  _classifyNewState.Add(MissionType.Achievement, false);
  _classifyNewState.Add(MissionType.Daily, false);
  _classifyNewState.Add(MissionType.Weekly, false);
  _classifyNewState.Add(MissionType.Activity, false);
  _classifyNewState.Add(MissionType.Competition, false);
  _classifyNewState.Add(MissionType.RepeatedCompetition, false);
  _classifyNewState.Add(MissionType.Character, false);

  _dirtyMission = new List<BaseMission>();
  _completeMission = new List<uint>();
  _canGetRewardMission = new List<uint>();
  _canGetRewardCompetitionMission = new List<uint>();

  _refreshMissionCallbacks = () => { };
  _updateMissionCallbacks = () => { };
  _checkCompleteCallbacks = () => { };
  _getRewardCallbacks = new Dictionary<uint, Action<bool>>();
  _getAllRewardCallbacks = () => { };

  Server.Agent.OnResActiveMission += new Action<MissionData[]>(this.OnResActiveMission);
  Server.Agent.OnResUpdateMission += new Action<int[], bool[], MissionFailedUpdate[]>(this.OnResUpdateMission);
  Server.Agent.OnResCheckMissionComplete += new Action<int[], bool[], MissionNoFinishedReason[]>(this.OnResCheckMissionComplete);
  Server.Agent.OnResGetMissionReward += new Action<int[], bool[], bool[], MissionNoFinishedReason[]>(this.OnResGetMissionReward);

  // Adding this handler to the static delegate means every first-time completion reported through
  // AddCompleteMission also shows a tip and may broadcast through OnMissionComplete.
  MissionCompleteDelegate += new Action<BaseMission>(this.OnMissionComplete);
}

#region 外部接口
/// <summary>
/// 獲取任務
/// </summary>
/// <param name="callback">回傳</param>
public static void GetMissionFromServer(Action callback = null)
{
  // Achievements are fetched first; the mission request goes out only once the achievement
  // callback runs, and the caller's callback runs only after the mission response arrives.
  AchievementSystem.GetAchievementFromServer(
    () =>
    {
      Instance.RefreshMission(callback);
    }
  );
}
/// <summary>
/// 與Server同步狀態有改變的任務
/// </summary>
/// <param name="callback">回傳</param>
public static void UpdateDirtyMissionToServer(Action callback)
{
  if (Instance._dirtyMission.Count > 0)
  {
    // The request array is built from the list before it is cleared below, because the retry
    // lambda captures datas, not the list.
    MissionData[] datas = new MissionData[Instance._dirtyMission.Count];
    for (int i = 0; i < Instance._dirtyMission.Count; i++)
    {
      datas[i] = new MissionData();
      datas[i].ResetCount = Instance._dirtyMission[i].ResetCount;
      datas[i].MissionID = Instance._dirtyMission[i].MissionID;
      datas[i].MissionCondiData = Instance._dirtyMission[i].GetMissionConditionDatas();
    }

    Instance._updateMissionCallbacks += callback;
    GameNetwork.InitRetry(
      () =>
      {
        Server.Agent.ReqUpdateMission(datas);
      }
    );

    // Dirty flags are cleared as soon as the request is handed to InitRetry, without waiting for
    // the response; missions the server rejects are dealt with in OnResUpdateMission.
    for (int i = 0; i < Instance._dirtyMission.Count; i++)
      Instance._dirtyMission[i].IsDirty = false;
    Instance._dirtyMission.Clear();
  }
  else
  {
    // With nothing dirty, no request is sent and the callback runs immediately.
    if (callback != null) callback();
  }
}
/// <summary>
/// 與Server確認該任務是否已經完成
/// </summary>
/// <param name="callback">回傳</param>
public static void CheckCompleteMission(Action callback)
{
  // IDs stay in _completeMission until OnResCheckMissionComplete removes them.
  if (Instance._completeMission.Count > 0)
  {
    Instance._checkCompleteCallbacks += callback;
    uint[] missIDs = Instance._completeMission.ToArray();
    // The uint-to-int cast is unchecked, and the response handlers cast back to uint, so IDs
    // round-trip bit for bit.
    int[] MID = new int[missIDs.Length];
    for (int i = 0; i < missIDs.Length; i++)
    {
      MID[i] = (int)missIDs[i];
    }
    GameNetwork.InitRetry(
      () =>
      {
        Server.Agent.ReqCheckMissionComplete(MID);
      }
    );
  }
  else
  {
    if (callback != null) callback();
  }
}
/// <summary>
/// 取得對應任務類型的所有任務
/// </summary>
/// <param name="missionType">任務類型</param>
/// <returns>任務List</returns>
public static List<BaseMission> GetMissions(MissionType missionType)
{
  // The result is a new list copied from the type's dictionary, so callers can change it without
  // touching the store; an unregistered type is logged and gives null.
  if (Instance._classifyMissionDict.ContainsKey(missionType))
  {
    BaseMission[] missions = new BaseMission[Instance._classifyMissionDict[missionType].Count];
    Instance._classifyMissionDict[missionType].Values.CopyTo(missions, 0);
    return new List<BaseMission>(missions);
  }
  else
  {
    CommonLogger.Error("[MissionSystem.GetMissions] Mission Type : " + missionType + " is not exist.");
    return null;
  }
}
/// <summary>
/// 領取獎勵
/// </summary>
/// <param name="missionID">任務ID</param>
/// <param name="callback">回傳</param>
public static void GetReward(int missionID, Action<bool> callback)
{
  // Callbacks for one mission ID stack up until a reward response containing only that ID arrives,
  // because a batch response neither runs nor clears them.
  if (!Instance._getRewardCallbacks.ContainsKey((uint)missionID))
  {
    // The dictionary indexer used by += below reads the key first and would throw if it were
    // missing, so a no-op entry is added first.
    Instance._getRewardCallbacks.Add((uint)missionID, (a) => { });
  }
  Instance._getRewardCallbacks[(uint)missionID] += callback;

  int[] missIDs = new int[1];
  missIDs[0] = missionID;
  GameNetwork.InitRetry(
    () =>
    {
      Server.Agent.ReqGetMissionReward(missIDs);
    }
  );
}
/// <summary>
/// 全領獎勵
/// </summary>
/// <param name="callback">回傳</param>
public static void GetAllReward(Action callback)
{
  // Claims every non-competition mission currently listed in one request; with none listed, the
  // callback runs immediately, so it must be non-null here.
  if (Instance._canGetRewardMission.Count > 0)
  {
    Instance._getAllRewardCallbacks += callback;
    uint[] missIDs = Instance._canGetRewardMission.ToArray();
    int[] MID = new int[missIDs.Length];
    for (int i = 0; i < missIDs.Length; i++)
    {
      MID[i] = (int)missIDs[i];
    }
    GameNetwork.InitRetry(
      () =>
      {
        Server.Agent.ReqGetMissionReward(MID);
      }
    );
  }
  else
  {
    callback();
  }
}
/// <summary>
/// 領取排行榜獎勵
/// </summary>
/// <param name="callback">回傳</param>
public static void GetAllCompetitionReward(Action callback)
{
  // This shares _getAllRewardCallbacks with GetAllReward, so the first reward response to arrive
  // runs callbacks queued by either method.
  if (Instance._canGetRewardCompetitionMission.Count > 0)
  {
    Instance._getAllRewardCallbacks += callback;
    uint[] missIDs = Instance._canGetRewardCompetitionMission.ToArray();
    int[] MID = new int[missIDs.Length];
    for (int i = 0; i < missIDs.Length; i++)
    {
      MID[i] = (int)missIDs[i];
    }
    GameNetwork.InitRetry(
      () =>
      {
        Server.Agent.ReqGetMissionReward(MID);
      }
    );
  }
  else
  {
    callback();
  }
}
/// <summary>
/// 新增任務狀態改變
/// </summary>
/// <param name="mission">任務</param>
public static void AddDirtyMission(BaseMission mission)
{
  // Each mission is listed at most once and stays listed until UpdateDirtyMissionToServer clears
  // the list.
  if (!Instance._dirtyMission.Contains(mission))
  {
    Instance._dirtyMission.Add(mission);
  }
}
/// <summary>
/// 新增達成任務
/// </summary>
/// <param name="mission">任務</param>
public static void AddCompleteMission(BaseMission mission)
{
  // MissionCompleteDelegate fires only the first time an ID enters _completeMission, while the
  // claimable list and the type's new-state flag are updated on every call.
  if (!Instance._completeMission.Contains(mission.MissionID))
  {
    Instance._completeMission.Add(mission.MissionID);
    MissionCompleteDelegate(mission);
  }
  // Competition and RepeatedCompetition missions go to the separate list that
  // GetAllCompetitionReward claims; all other types go to the list GetAllReward claims.
  if (mission.Type == MissionType.Competition || mission.Type == MissionType.RepeatedCompetition)
  {
    if (!Instance._canGetRewardCompetitionMission.Contains(mission.MissionID))
      Instance._canGetRewardCompetitionMission.Add(mission.MissionID);
  }
  else
  {
    if (!Instance._canGetRewardMission.Contains(mission.MissionID))
      Instance._canGetRewardMission.Add(mission.MissionID);
  }
  Instance._classifyNewState[mission.Type] = true;
}
/// <summary>
/// 取得任務狀態是否改變
/// </summary>
/// <param name="missionType"></param>
/// <returns></returns>
public static bool GetNewState(MissionType missionType)
{
  // Reading clears the type's flag, like NewChanged, and an unregistered type throws
  // KeyNotFoundException.
  bool isNew = Instance._classifyNewState[missionType];
  Instance._classifyNewState[missionType] = false;
  return isNew;
}
#endregion

#region 內部接口
/// <summary>
/// 刷新任務
/// </summary>
/// <param name="callback">刷新後的回傳</param>
protected void RefreshMission(Action callback)
{
  // A null callback is skipped; queued callbacks run on the next active-mission response,
  // including any queued by earlier refreshes that have not been answered yet.
  if (callback != null)
  {
    _refreshMissionCallbacks += callback;
  }
  GameNetwork.InitRetry(
    () =>
    {
      Server.Agent.ReqActiveMission();
    }
  );
}
/// <summary>
/// 當伺服器回傳已出現的任務清單時叫用此方法
/// </summary>
/// <param name="datas">伺服器已出現的任務清單</param>
protected void OnResActiveMission(MissionData[] datas)
{
  // Each response handler calls DeInit first, pairing with the InitRetry call made when its
  // request was sent.
  GameNetwork.DeInit();
  // Only refreshes after the first notify listeners through MissionSystemUpdateDelegate; the first
  // response just builds the store.
  if (_isInit)
  {
    this.RefreshMissionsFromServer(datas);
    MissionSystemUpdateDelegate();
  }
  else
  {
    this.InitMissionDatas(datas);
  }

  // Callbacks are copied and reset before they run, so a callback that calls RefreshMission again
  // queues for the next response instead of this one.
  Action action = (Action)_refreshMissionCallbacks.Clone();
  _refreshMissionCallbacks = () => { };
  action();
}
/// <summary>
/// 要求更新任務時，回傳伺服器的成功與否
/// </summary>
/// <param name="missionID">任務ID</param>
/// <param name="results">成功與否</param>
/// <param name="reasons">失敗時的原因</param>
protected void OnResUpdateMission(int[] missionID, bool[] results, MissionFailedUpdate[] reasons)
{
  GameNetwork.DeInit();

  // int -> UInt32 convert
  UInt32[] missIDs = new UInt32[missionID.Length];
  for (int i = 0; i < missionID.Length; i++)
  {
    missIDs[i] = (uint)missionID[i];
  }

  // reason handle
  for (int i = 0; i < results.Length; i++)
  {
    if (results[i] == false)
    {
      // On the first ResetTimesNotSame failure the whole mission list is refetched with
      // MissionSystemUpdateDelegate as its callback, and the loop stops, so failures after it in
      // this response are not handled one by one.
      if (reasons[i] == MissionFailedUpdate.ResetTimesNotSame)
      {
        RefreshMission(MissionSystemUpdateDelegate);
        break;
      }
      else
      {
        // Every other failure reason is handled by UpdateMissionFailedHandle, which drops the
        // mission locally.
        UpdateMissionFailedHandle(missIDs[i], reasons[i]);
      }
    }
  }
  // This fires even when a refetch was started above, so listeners hear now and again once the
  // refetch returns.
  MissionSystemUpdateDelegate();

  if (_updateMissionCallbacks != null)
  {
    // Callbacks from every UpdateDirtyMissionToServer call still waiting run here together, after
    // the field is reset.
    Action action = (Action)_updateMissionCallbacks.Clone();
    _updateMissionCallbacks = () => { };
    action();
  }
}
/// <summary>
/// 確認任務是否達成時，回傳伺服器的成功與否
/// </summary>
/// <param name="missionID">任務ID</param>
/// <param name="results">成功與否</param>
/// <param name="reasons">失敗時的原因</param>
protected void OnResCheckMissionComplete(int[] missionID, bool[] results, MissionNoFinishedReason[] reasons)
{
  GameNetwork.DeInit();

  // int -> UInt32 convert
  UInt32[] missIDs = new UInt32[missionID.Length];
  for (int i = 0; i < missionID.Length; i++)
  {
    missIDs[i] = (uint)missionID[i];
  }

  // A false result removes the ID from both claimable lists, and every ID in the response leaves
  // _completeMission either way, so it is checked again only after AddCompleteMission adds it
  // back.
  for (int i = 0; i < results.Length; i++)
  {
    if (results[i] == false)
    {
      if (_canGetRewardCompetitionMission.Contains(missIDs[i]))
        _canGetRewardCompetitionMission.Remove(missIDs[i]);
      if (_canGetRewardMission.Contains(missIDs[i]))
        _canGetRewardMission.Remove(missIDs[i]);
    }
    if (_completeMission.Contains(missIDs[i]))
      _completeMission.Remove(missIDs[i]);
  }

  if (_checkCompleteCallbacks != null)
  {
    Action action = (Action)_checkCompleteCallbacks.Clone();
    _checkCompleteCallbacks = () => { };
    action();
  }

  // A refetch with no callback follows every check, so the store picks up the server's view of
  // what is complete.
  RefreshMission(null);
}
/// <summary>
/// 領取獎勵時，回傳伺服器的成功與否
/// </summary>
/// <param name="missionID">任務ID</param>
/// <param name="results">成功與否</param>
/// <param name="reasons">失敗時的原因</param>
protected void OnResGetMissionReward(int[] missionID, bool[] results, bool[] alreadyGetReward, MissionNoFinishedReason[] reasons)
{
  GameNetwork.DeInit();
  BaseMission mission;

  uint[] missIDs = new uint[missionID.Length];
  for (int i = 0; i < missionID.Length; i++)
  {
    missIDs[i] = (uint)missionID[i];
  }

  // A success or an already-claimed result marks the mission finished and drops it from the
  // claimable lists, and IDs unknown locally are skipped; for example IDs [5, 7] with results
  // [true, false] and alreadyGetReward [false, true] finish both.
  for (int i = 0; i < missionID.Length; i++)
  {
    if (_missionDict.TryGetValue(missIDs[i], out mission) && mission != null)
    {
      if (results[i] || alreadyGetReward[i])
      {
        mission.IsFinish = true;
        if (_canGetRewardCompetitionMission.Contains(missIDs[i]))
          _canGetRewardCompetitionMission.Remove(missIDs[i]);
        if (_canGetRewardMission.Contains(missIDs[i]))
          _canGetRewardMission.Remove(missIDs[i]);
      }
    }
  }

  // Per-mission callbacks run only for a single-ID response, receive results[0], and are then
  // removed so each GetReward caller is called back once.
  if (missIDs.Length == 1 && _getRewardCallbacks.ContainsKey(missIDs[0]))
  {
    _getRewardCallbacks[missIDs[0]](results[0]);
    _getRewardCallbacks.Remove(missIDs[0]);
  }

  // Callbacks queued by GetAllReward and GetAllCompetitionReward run after any reward response,
  // whether single or batch.
  Action action = (Action)_getAllRewardCallbacks.Clone();
  _getAllRewardCallbacks = () => { };
  action();

  // Achievements and missions are then refetched, so the new finished state comes back from the
  // server.
  GetMissionFromServer(null);
}
/// <summary>
/// 根據伺服器傳遞的任務初始化用戶的任務
/// </summary>
/// <param name="datas">伺服器的任務列表</param>
protected void RefreshMissionsFromServer(MissionData[] datas)
{
  // The list starts with every local ID, and each ID the server still sends is removed from it, so
  // what remains afterwards are missions the server no longer lists, which are removed locally.
  List<uint> missionIDList = new List<uint>();
  foreach (uint missionID in _missionDict.Keys)
  {
    missionIDList.Add(missionID);
  }

  // refresh mission check
  BaseMission mission;
  for (int i = 0; i < datas.Length; i++)
  {
    // New IDs go through AddMission, which leaves a mission out of the dictionaries while its
    // start time is still ahead, so such a mission is created again on each refresh until it
    // starts; known IDs are refreshed in place.
    if (!_missionDict.ContainsKey(datas[i].MissionID))
    {
      mission = new BaseMission(GameNetwork.LocalPlayer.ID, datas[i]);
      this.AddMission(mission);
    }
    else
    {
      mission = _missionDict[datas[i].MissionID];
      mission.RefreshFromServer(datas[i]);
      missionIDList.Remove(mission.MissionID);
    }
  }

  // mission list remove
  for (int i = 0; i < missionIDList.Count; i++)
  {
    mission = _missionDict[missionIDList[i]];
    this.RemoveMission(mission.Type, mission.MissionID);
  }
}
/// <summary>
/// 初始化MD
/// </summary>
/// <param name="datas">MD陣列</param>
protected void InitMissionDatas(MissionData[] datas)
{
  // Every server mission is passed to AddMission in order, and duplicates are logged there rather
  // than replacing the earlier entry.
  uint playerID = GameNetwork.LocalPlayer.ID;
  BaseMission mission;
  for (int i = 0; i < datas.Length; i++)
  {
    mission = new BaseMission(playerID, datas[i]);
    // 將每一個任務都加入MissionList中
    this.AddMission(mission);
  }
  // From here on OnResActiveMission diffs responses instead of building the store again.
  _isInit = true;
}
/// <summary>
/// 加入任務
/// </summary>
/// <param name="mission">任務</param>
protected void AddMission(BaseMission mission)
{
  // Satisfied but unfinished missions are recorded as claimable, in the list matching their type,
  // before the start-time check below.
  if (mission.IsSatisfied && !mission.IsFinish)
  {
    if (mission.Type == MissionType.Competition || mission.Type == MissionType.RepeatedCompetition)
    {
      if (!_canGetRewardCompetitionMission.Contains(mission.MissionID))
      {
        _canGetRewardCompetitionMission.Add(mission.MissionID);
      }
    }
    else
    {
      if (!_canGetRewardMission.Contains(mission.MissionID))
      {
        _canGetRewardMission.Add(mission.MissionID);
      }
    }
  }
  // 當任務開始時間 所比伺服器時間 還大時不加入任務列表
  if (mission.StartTime > ClientTimeService.CurrentServerTime)
  {
    return;
  }
  // On a duplicate ID the existing entry is kept and the error logged, and execution still
  // continues down to Start.
  if (_missionDict.ContainsKey(mission.MissionID))
  {
    CommonLogger.Error("[MissionSystem.AddMission] _missionDict already have mission ID : " + mission.MissionID + " .");
  }
  else
  {
    _missionDict.Add(mission.MissionID, mission);
  }

  if (_classifyMissionDict[mission.Type].ContainsKey(mission.MissionID))
  {
    CommonLogger.Error("[MissionSystem.AddMission] _classifyMissionDict[" + mission.Type + "] already have mission ID : " + mission.MissionID + " .");
  }
  else
  {
    _classifyMissionDict[mission.Type].Add(mission.MissionID, mission);
  }
  // 在將任務加入任務列表的階段，開始任務做任務事件註冊
  mission.Start();
}
/// <summary>
/// 移除任務
/// </summary>
/// <param name="missionType">移除任務的類型</param>
/// <param name="missionID">移除任務的ID</param>
protected void RemoveMission(MissionType missionType, uint missionID)
{
  // The mission is looked up in _missionDict first, falling back to the type dictionary, so it can
  // still be taken off the claimable lists and have Remove called when only one index holds it.
  BaseMission mission = null;

  if (!_missionDict.ContainsKey(missionID))
  {
    CommonLogger.Error("[MissionSystem.RemoveMission] _missionDict haven't mission ID : " + missionID + " .");
  }
  else
  {
    mission = _missionDict[missionID];
    _missionDict.Remove(missionID);
  }

  if (!_classifyMissionDict[missionType].ContainsKey(missionID))
  {
    CommonLogger.Error("[MissionSystem.RemoveMission] _classifyMissionDict[" + missionType + "] haven't mission ID : " + missionID + " .");
  }
  else
  {
    if (mission == null)
    {
      mission = _classifyMissionDict[missionType][missionID];
    }
    _classifyMissionDict[missionType].Remove(missionID);
  }

  if (mission.Type == MissionType.Competition || mission.Type == MissionType.RepeatedCompetition)
  {
    if (_canGetRewardCompetitionMission.Contains(mission.MissionID))
      _canGetRewardCompetitionMission.Remove(mission.MissionID);
  }
  else
  {
    if (_canGetRewardMission.Contains(mission.MissionID))
      _canGetRewardMission.Remove(mission.MissionID);
  }

  if (mission != null)
  {
    mission.Remove();
  }
}
/// <summary>
/// 當伺服器回傳 更新任務的失敗原因
/// </summary>
/// <param name="missionID">任務ID</param>
/// <param name="failedReason">失敗原因</param>
protected void UpdateMissionFailedHandle(uint missionID, MissionFailedUpdate failedReason)
{
  // All three handled failures drop the mission locally, logging an error for the two
  // condition-data cases; ResetTimesNotSame never reaches this method because OnResUpdateMission
  // handles it first.
  switch (failedReason)
  {
    case MissionFailedUpdate.MissionNoStartBeFinished:
      BaseMission mision1;
      if (_missionDict.TryGetValue(missionID, out mision1))
      {
        RemoveMission(mision1.Type, missionID);
      }
      break;
    case MissionFailedUpdate.WrongConditionLength:
      CommonLogger.Error("[MissionSystem.UpdateMissionFailedHandle] Error : WrongConditionLength. mission ID : " + missionID + " ");
      BaseMission mision2;
      if (_missionDict.TryGetValue(missionID, out mision2))
      {
        RemoveMission(mision2.Type, missionID);
      }
      break;
    case MissionFailedUpdate.NotFoundConditionValueOrID:
      CommonLogger.Error("[MissionSystem.UpdateMissionFailedHandle] Error : NotFoundConditionValueOrID. mission ID : " + missionID + " ");
      BaseMission mision3;
      if (_missionDict.TryGetValue(missionID, out mision3))
      {
        RemoveMission(mision3.Type, missionID);
      }
      break;
    case MissionFailedUpdate.ResetTimesNotSame:
      // Never
      break;
  }
}
/// <summary>
/// 處理任務完成後的LineText及廣播
/// </summary>
/// <param name="mission">任務</param>
protected void OnMissionComplete(BaseMission mission)
{
  string completeTips = string.Empty;

  // Only Achievement, Daily, Weekly and Activity missions show a tip; every other type, including
  // both competition types and Character, returns with no tip or broadcast.
  switch (mission.Type)
  {
    case MissionType.Achievement:
      completeTips = UIUtil.GetUILocalizeMsg(2404u);
      break;
    case MissionType.Daily:
      completeTips = UIUtil.GetUILocalizeMsg(2403u);
      break;
    case MissionType.Weekly:
      completeTips = UIUtil.GetUILocalizeMsg(2401u);
      break;
    case MissionType.Activity:
      completeTips = UIUtil.GetUILocalizeMsg(2402u);
      break;
    default:
      return;
  }
  // The tip is the type's message, a space, two further localized messages and an exclamation
  // mark, shown with the mission title.
  completeTips = completeTips + " " + UIUtil.GetUILocalizeMsg(2508u) + UIUtil.GetUILocalizeMsg(2407u) + "!";
  MissionTisHandle.Instance.InitTips(completeTips, mission.Title);
  // Broadcast missions also send a marquee carrying the local player's name and the mission title.
  if (mission.Broadcast)
  {
    string[] contenstBroadCast = { GameNetwork.LocalPlayer.Name, mission.Title };
    GameNetwork.SendMarqueeToServer(MarqueeTypes.贏得成就, contenstBroadCast);
  }
}
#endregion
}
