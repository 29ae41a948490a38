/*
 * Holds the static table of mission rows, keyed by mission ID, that
 * MissionAttributeData.FileParser fills with rows containing an M_PVPRank condition.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using System;
using System.Collections.Generic;

using CommonLogger = Zenlebex.Framework.Logging.CommonLogger;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class PvPMissionAttributeData
    {
        public static Dictionary<UInt32, MissionAttributeData> Data;

        static PvPMissionAttributeData()
        {
            Data = new Dictionary<uint, MissionAttributeData>();
        }
    }
}
