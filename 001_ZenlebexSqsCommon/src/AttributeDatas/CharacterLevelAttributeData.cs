using System.Collections.Generic;
using System.IO;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// Character levels: for each star count, the total Exp a character needs to reach each
    /// Level. Keyed by UID. Each star count's levels must run from 1 upward without gaps.
    /// </summary>
    public class CharacterLevelAttributeData : BaseData<uint, CharacterLevelAttributeData>
    {
        /// <summary>
        /// Per star count, the Exp of levels 1, 2, ... in order.
        /// </summary>
        private static Dictionary<int, List<ulong>> _starsExpMap = new Dictionary<int, List<ulong>>();

        public uint UID { get; private set; }
        public int Stars { get; private set; }
        public int Level { get; private set; }
        public ulong Exp { get; private set; }

        /// <summary>
        /// The highest level of the table, whatever the stars.
        /// </summary>
        public static int MaxLevel { get; private set; }

        protected override void FileParser(Stream streamData)
        {
            _starsExpMap.Clear();
            MaxLevel = 0;
            XmlDocument xd = new XmlDocument();
            xd.Load(streamData);

            List<CharacterLevelAttributeData> rows = new List<CharacterLevelAttributeData>();
            foreach (XmlNode node in xd.DocumentElement.ChildNodes)
            {
                CharacterLevelAttributeData data = new CharacterLevelAttributeData();
                foreach (XmlNode cnode in node.ChildNodes)
                {
                    switch (cnode.Name)
                    {
                        case "UID": data.UID = uint.Parse(cnode.InnerText); break;
                        case "Stars": data.Stars = int.Parse(cnode.InnerText); break;
                        case "Level": data.Level = int.Parse(cnode.InnerText); break;
                        case "Exp": data.Exp = ulong.Parse(cnode.InnerText); break;
                    }
                }
                if (data.UID == 0 || Data.ContainsKey(data.UID))
                {
                    CommonLogger.Error("CharacterLevelAttributeData have no or the same key. ID: " + data.UID);
                    continue;
                }
                Data.Add(data.UID, data);
                rows.Add(data);
            }

            // Rows may come in any order; each level lands at index Level - 1.
            rows.Sort((a, b) => a.Level.CompareTo(b.Level));
            foreach (CharacterLevelAttributeData data in rows)
            {
                List<ulong> expList;
                if (!_starsExpMap.TryGetValue(data.Stars, out expList))
                {
                    expList = new List<ulong>();
                    _starsExpMap.Add(data.Stars, expList);
                }
                expList.Add(data.Exp);
                if (data.Level > MaxLevel)
                {
                    MaxLevel = data.Level;
                }
            }
        }

        private static List<ulong> ExpList(int stars)
        {
            List<ulong> expList;
            if (!_starsExpMap.TryGetValue(stars, out expList))
            {
                CommonLogger.Error("[CharacterLevelAttributeData] no levels for stars: " + stars);
            }
            return expList;
        }

        /// <summary>
        /// The Exp of the last level; 0 for unknown stars.
        /// </summary>
        public static ulong MaxExp(int stars)
        {
            List<ulong> expList = ExpList(stars);
            return expList == null ? 0 : expList[expList.Count - 1];
        }

        /// <summary>
        /// The highest level whose Exp does not exceed exp. With Exp 0, 100, 300, an exp of 150
        /// gives level 2. Unknown stars give level 1.
        /// </summary>
        public static int FindLevel(int stars, ulong exp)
        {
            List<ulong> expList = ExpList(stars);
            if (expList == null)
            {
                return 1;
            }
            int level = 1;
            while (level < expList.Count && expList[level] <= exp)
            {
                level++;
            }
            return level;
        }

        /// <summary>
        /// The Exp needed to reach level: 0 below level 1 or for unknown stars, the last level's
        /// Exp past the last level.
        /// </summary>
        public static ulong GetExp(int stars, int level)
        {
            List<ulong> expList = ExpList(stars);
            if (expList == null || level < 1)
            {
                return 0;
            }
            return expList[System.Math.Min(level, expList.Count) - 1];
        }

        /// <summary>
        /// The least Exp of a character of this level; the same as GetExp.
        /// </summary>
        public static ulong LevelMinExp(int stars, int level)
        {
            return GetExp(stars, level);
        }
    }
}
