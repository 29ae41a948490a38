/*
 * Chooses how a condition's current count is compared with its required count, depending on the
 * condition type. Each list of type IDs selects one comparison. Only the LE list has members, the
 * two PvP rank types, so every other type uses the default current >= required.
 */
using System;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// 條件比對規則
    /// </summary>
    public class SatisfyCondiCompRule
    {
        // 小於等於
        private static Int32 [] _LE;

        // 小於
        private static Int32[] _LT;

        /// <summary>
        /// 等於
        /// </summary>
        private static Int32[] _EQ;

        /// <summary>
        /// 大於
        /// </summary>
        private static Int32[] _GT;

        static SatisfyCondiCompRule()
        {
            _LE = new Int32[]
                      {
                          (Int32)MissionAttributeData.MissionConditionData.ConditionType.A_PVPRank,
                          (Int32)MissionAttributeData.MissionConditionData.ConditionType.M_PVPRank
                      };
            _LT = new Int32[] {};
            _EQ = new Int32[] {};
            _GT = new Int32[] {};
        }

        /// <summary>
        /// 是否滿足條件
        /// </summary>
        ///  <param name="condiID">條件ID</param>
        /// <param name="curCondiCount">當前條件量</param>
        /// <param name="needCondiCount">需求條件量</param>
        /// <returns></returns>
        public static bool IsSatisfyCondition(int condiID, uint curCondiCount, uint needCondiCount)
        {
            // Zero fails whatever the type or requirement: A_PVPRank with 0 against 10 is false,
            // while 3 against 10 passes the <= test.
            if (curCondiCount == 0)
            {
                return false;
            }
            // 等於
            if (Array.IndexOf(_EQ, condiID) >= 0)
            {
                // The lists are checked in the order EQ, GT, LE, LT, and the first one containing
                // condiID decides the result.
                return curCondiCount == needCondiCount;
            }
            // 大於
            if (Array.IndexOf(_GT, condiID) >= 0)
            {
                return curCondiCount > needCondiCount;
            }
            // 小於等於
            if (Array.IndexOf(_LE, condiID) >= 0)
            {
                return curCondiCount <= needCondiCount;
            }
            // 小於
            if (Array.IndexOf(_LT, condiID) >= 0)
            {
                return curCondiCount < needCondiCount;
            }

            // 預設是>=
            return curCondiCount >= needCondiCount;
        }
    }
}
