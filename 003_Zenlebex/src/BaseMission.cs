using System;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// One active mission of the player: its table row, and the counts of its conditions. Counts of
/// achievement conditions come from AchievementSystem, the others from the server's mission data.
/// Once started, a mission that becomes satisfied by an achievement change is reported complete.
/// </summary>
public class BaseMission
{
    private MissionAttributeData _data;
    private Dictionary<ulong, uint> _counts = new Dictionary<ulong, uint>();
    private bool _wasSatisfied;

    public BaseMission(uint playerID, MissionData data)
    {
        MissionID = data.MissionID;
        _data = MissionAttributeData.Data[data.MissionID];
        RefreshFromServer(data);
    }

    public uint MissionID { get; private set; }

    public uint ResetCount { get; private set; }

    /// <summary>
    /// Set while its counts wait to be sent to the server.
    /// </summary>
    public bool IsDirty { get; set; }

    /// <summary>
    /// Set once its reward is taken.
    /// </summary>
    public bool IsFinish { get; set; }

    public MissionType Type
    {
        get { return (MissionType)_data.Type; }
    }

    public string Title
    {
        get { return _data.Title; }
    }

    public string Comment
    {
        get { return _data.Comment; }
    }

    public bool Broadcast
    {
        get { return _data.Broadcast; }
    }

    public DateTime StartTime
    {
        get { return _data.StartTime; }
    }

    public MissionAttributeData.MissionRewardData Reward
    {
        get { return _data.Reward; }
    }

    /// <summary>
    /// Seconds of server time left until the mission ends; 0 or less when it has no end.
    /// </summary>
    public int RemainTime
    {
        get
        {
            double seconds = (_data.EndTime - ClientTimeService.CurrentServerTime).TotalSeconds;
            return seconds <= 0 ? 0 : (int)Math.Min(int.MaxValue, seconds);
        }
    }

    public bool IsSatisfied
    {
        get
        {
            foreach (MissionAttributeData.MissionConditionData condition in _data.Conditions.Values)
            {
                if (!MissionAttributeData.IsSatisfyCondition((int)condition.Type, GetCount(condition), condition.ConditionCount))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Progress of the first condition.
    /// </summary>
    public uint CurrentCount
    {
        get
        {
            foreach (MissionAttributeData.MissionConditionData condition in _data.Conditions.Values)
            {
                return GetCount(condition);
            }
            return 0;
        }
    }

    public uint NeedCount
    {
        get
        {
            foreach (MissionAttributeData.MissionConditionData condition in _data.Conditions.Values)
            {
                return condition.ConditionCount;
            }
            return 0;
        }
    }

    public void RefreshFromServer(MissionData data)
    {
        ResetCount = data.ResetCount;
        _counts.Clear();
        if (data.MissionCondiData != null)
        {
            for (int i = 0; i < data.MissionCondiData.Length; i++)
            {
                _counts[Key(data.MissionCondiData[i].Type, data.MissionCondiData[i].ConditionValue)] = data.MissionCondiData[i].ConditionCount;
            }
        }
    }

    /// <summary>
    /// The counts of the conditions the server keeps per mission.
    /// </summary>
    public MissionConditionData[] GetMissionConditionDatas()
    {
        List<MissionConditionData> datas = new List<MissionConditionData>();
        foreach (MissionAttributeData.MissionConditionData condition in _data.Conditions.Values)
        {
            if (!MissionAttributeData.IsAcheviement((int)condition.Type))
            {
                MissionConditionData data = new MissionConditionData();
                data.Type = (int)condition.Type;
                data.ConditionValue = condition.ConditionValue;
                data.ConditionCount = GetCount(condition);
                datas.Add(data);
            }
        }
        return datas.ToArray();
    }

    public void Start()
    {
        _wasSatisfied = IsSatisfied;
        AchievementSystem.AchievementChangedDelegate += OnAchievementChanged;
    }

    public void Remove()
    {
        AchievementSystem.AchievementChangedDelegate -= OnAchievementChanged;
    }

    private void OnAchievementChanged()
    {
        bool isSatisfied = IsSatisfied;
        if (isSatisfied && !_wasSatisfied && !IsFinish)
        {
            MissionSystem.AddCompleteMission(this);
        }
        _wasSatisfied = isSatisfied;
    }

    private uint GetCount(MissionAttributeData.MissionConditionData condition)
    {
        if (MissionAttributeData.IsAcheviement((int)condition.Type))
        {
            return AchievementSystem.GetCount((int)condition.Type, condition.ConditionValue);
        }
        uint count;
        _counts.TryGetValue(Key((int)condition.Type, condition.ConditionValue), out count);
        return count;
    }

    private static ulong Key(int conditionType, uint conditionValue)
    {
        return ((ulong)(uint)conditionType << 32) | conditionValue;
    }
}
