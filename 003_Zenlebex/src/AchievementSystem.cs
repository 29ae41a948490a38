using System;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// The player's achievement counters (condition types 1 to 99), one per condition type and value,
/// as the server keeps them. Kills by the local player are counted here and sent back as dirty
/// counters.
/// </summary>
public class AchievementSystem
{
    /// <summary>
    /// Raised when counters change, from the server or from a kill.
    /// </summary>
    public static Action AchievementChangedDelegate = () => { };

    private static AchievementSystem _instance;

    private static AchievementSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AchievementSystem();
            }
            return _instance;
        }
    }

    private Dictionary<ulong, MissionConditionData> _achievements = new Dictionary<ulong, MissionConditionData>();
    private List<ulong> _dirtyKeys = new List<ulong>();
    private Action _getCallbacks = () => { };
    private Action _updateCallbacks = () => { };

    public AchievementSystem()
    {
        Server.Agent.OnResAchievement += OnResAchievement;
        Server.Agent.OnResUpdateAchievement += OnResUpdateAchievement;
        EventCenter.RegisterAllMobDeathEvent(OnMobDeath);
    }

    public static void GetAchievementFromServer(Action callback)
    {
        Instance._getCallbacks += callback;
        GameNetwork.InitRetry(() => { Server.Agent.ReqAchievement(); });
    }

    /// <summary>
    /// Sends the counters changed since the last update; the callback runs on the answer, or at
    /// once when none changed.
    /// </summary>
    public static void UpdateDirtyAchievementToServer(Action callback)
    {
        if (Instance._dirtyKeys.Count > 0)
        {
            MissionConditionData[] datas = new MissionConditionData[Instance._dirtyKeys.Count];
            for (int i = 0; i < datas.Length; i++)
            {
                datas[i] = Instance._achievements[Instance._dirtyKeys[i]];
            }
            Instance._dirtyKeys.Clear();
            Instance._updateCallbacks += callback;
            GameNetwork.InitRetry(() => { Server.Agent.ReqUpdateAchievement(datas); });
        }
        else
        {
            callback();
        }
    }

    public static uint GetCount(int conditionType, uint conditionValue)
    {
        MissionConditionData data;
        Instance._achievements.TryGetValue(Key(conditionType, conditionValue), out data);
        return data.ConditionCount;
    }

    private static ulong Key(int conditionType, uint conditionValue)
    {
        return ((ulong)(uint)conditionType << 32) | conditionValue;
    }

    private void OnResAchievement(MissionConditionData[] datas)
    {
        GameNetwork.DeInit();
        _achievements.Clear();
        _dirtyKeys.Clear();
        for (int i = 0; i < datas.Length; i++)
        {
            _achievements[Key(datas[i].Type, datas[i].ConditionValue)] = datas[i];
        }
        AchievementChangedDelegate();
        Action callback = _getCallbacks;
        _getCallbacks = () => { };
        callback();
    }

    private void OnResUpdateAchievement(bool ok)
    {
        GameNetwork.DeInit();
        Action callback = _updateCallbacks;
        _updateCallbacks = () => { };
        callback();
    }

    /// <summary>
    /// A kill by the local player counts for the mob and for any mob, where a mission asks for it.
    /// </summary>
    private void OnMobDeath(uint mobID, uint attacker, bool isBoss)
    {
        if (attacker != GameNetwork.LocalPlayer.ID)
        {
            return;
        }
        int type = (int)MissionAttributeData.MissionConditionData.ConditionType.A_MobKillCount;
        AddCount(type, mobID);
        AddCount(type, 0);
        AchievementChangedDelegate();
    }

    private void AddCount(int conditionType, uint conditionValue)
    {
        if (!MissionAttributeData.HasCondiOfMission(conditionType, conditionValue))
        {
            return;
        }
        ulong key = Key(conditionType, conditionValue);
        MissionConditionData data;
        _achievements.TryGetValue(key, out data);
        data.Type = conditionType;
        data.ConditionValue = conditionValue;
        data.ConditionCount++;
        _achievements[key] = data;
        if (!_dirtyKeys.Contains(key))
        {
            _dirtyKeys.Add(key);
        }
    }
}
