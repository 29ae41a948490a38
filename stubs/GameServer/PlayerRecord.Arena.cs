// Stand-in for the game server's player database, arena part: PvP standing and fights, the
// infinite challenge's records and the world boss rating; the arena's rivals from the data file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Zenlebex.Sqs.Common;

namespace Zenlebex.GameServer
{
    public partial class PlayerRecord
    {
        public uint Rating = 1000, CountWins, CountPlay, WinStreak, BestStreak, BattlePoint;
        public byte PvPTroop;
        /// <summary>When the challenge cool-down ends; the opponent of the fight under way.</summary>
        public DateTime PvPCDEnd;
        public ulong PvPOpponent;
        public List<PvPRecordData> PvPRecords = new List<PvPRecordData>();
        /// <summary>Opponent searches made, so each search shows the next rivals.</summary>
        public int Searches;
        /// <summary>Best wave by infinite-challenge level; the level being played and its start.</summary>
        public Dictionary<int, int> InfChlWaves = new Dictionary<int, int>();
        public int InfChlLevel;
        public DateTime InfChlStart;
        /// <summary>Damage dealt to the world boss this round.</summary>
        public int WBRating;

        /// <summary>The rivals of the data file's Rival rows: each a record of its own, its standing set by the row.</summary>
        public static List<PlayerRecord> LoadRivals(string path)
        {
            var rivals = new List<PlayerRecord>();
            foreach (XElement e in XDocument.Load(path).Root.Elements("Rival"))
            {
                PlayerRecord r = Load(path, ulong.Parse(e.Attribute("ID").Value), e.Attribute("Nickname").Value);
                foreach (XAttribute a in e.Attributes())
                {
                    var f = typeof(PlayerRecord).GetField(a.Name.LocalName);
                    if (a.Name != "ID" && a.Name != "Nickname")
                        f.SetValue(r, Convert.ChangeType(a.Value, f.FieldType, CultureInfo.InvariantCulture));
                }
                rivals.Add(r);
            }
            return rivals;
        }
    }
}
