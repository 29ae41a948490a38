// Stand-in for the game server's player database, social part: missions rewarded, the sign-in
// accounts bound to the game account, and the mission rule on the record's counts.
using System.Collections.Generic;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

namespace Zenlebex.GameServer
{
    public partial class PlayerRecord
    {
        /// <summary>Missions whose reward was taken.</summary>
        public HashSet<uint> MissionsRewarded = new HashSet<uint>();
        /// <summary>Sign-in accounts of this game account, as "AccountType:account".</summary>
        public List<string> Bound = new List<string>();

        /// <summary>The count of a condition: achievements from the record's, the rest from the mission's own.</summary>
        public uint Count(MissionData m, MissionAttributeData.MissionConditionData c)
        {
            List<MissionConditionData> counts = MissionAttributeData.IsAcheviement((int)c.Type) ? Achievements : new List<MissionConditionData>(m.MissionCondiData);
            MissionConditionData d = counts.Find(x => x.Type == (int)c.Type && x.ConditionValue == c.ConditionValue);
            return d.ConditionCount;
        }

        /// <summary>Whether every condition of the active mission is met (SatisfyCondiCompRule).</summary>
        public bool IsSatisfied(uint missionID)
        {
            MissionAttributeData data;
            int i = Missions.FindIndex(m => m.MissionID == missionID);
            if (i < 0 || !MissionAttributeData.Data.TryGetValue(missionID, out data)) return false;
            foreach (MissionAttributeData.MissionConditionData c in data.Conditions.Values)
                if (!MissionAttributeData.IsSatisfyCondition((int)c.Type, Count(Missions[i], c), c.ConditionCount)) return false;
            return true;
        }

        /// <summary>Adds to an achievement count (condition type and value).</summary>
        public void AddAchievement(int type, uint value, uint count)
        {
            int i = Achievements.FindIndex(a => a.Type == type && a.ConditionValue == value);
            MissionConditionData a = i < 0 ? new MissionConditionData { Type = type, ConditionValue = value } : Achievements[i];
            a.ConditionCount += count;
            if (i < 0) Achievements.Add(a); else Achievements[i] = a;
        }
    }
}
