/*
 * Loads team bonus rows from XML and finds the bonus that applies to a team by one of three keys.
 * FileParser gathers each row's values and TeamType numbers. BakeBonusKey then turns those numbers
 * into an integer key by a rule chosen by BonusType and stores the row in Data. The three Get
 * methods rebuild the same kind of key from a team's character types, star counts or character
 * groups, so each finds only rows whose key was baked by the matching rule. All three kinds share
 * one Data table.
 */
using System.IO;
using Zenlebex.Framework;
using System.Collections.Generic;
using System.Xml;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas {

    public class TeamBonusAttributeData : BaseData<int, TeamBonusAttributeData>
    {
        public enum BonusTypes
        {
            NormalBonus = 1,        //角色类型组合的加成
            StarBonus = 2,          //角色星级组合加成
            SpecialBonus = 3,       //角色组合加成
        }
        public string Name { get; private set; }
        public int BonusID { get; private set; }
        public string Comment { get; private set; }
        public BonusTypes BonusType { get; private set; }
        
        /// <summary>
        /// Numbers read from every element whose name contains TeamType, in document order. The
        /// Normal and Special branches sort this list in place when the key is baked.
        /// </summary>
        public List<uint> TeamType { get; private set; }

        public int Hp { get; private set; }
        public int Atk { get; private set; }
        public int Def { get; private set; }
        public int CriRate { get; private set; }
        public int CriDmg { get; private set; }
        public int AtkSpeed { get; private set; }

        protected override void FileParser(Stream streamData)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(streamData);
            XmlNode root = xml.DocumentElement;
            foreach (XmlNode node in root.ChildNodes)
            {
                TeamBonusAttributeData data = new TeamBonusAttributeData();
                data.TeamType = new List<uint>();
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // Set on each child element to one more than the number of rows stored so far.
                    // A row rejected for a duplicate key does not raise Data.Count, so the next
                    // row gets the same number.
                    data.BonusID = Data.Count + 1;
                    if (childNode.Name == "Name")
                    {
                        data.Name = childNode.InnerText;
                    }
                    else if (childNode.Name == "Comment")
                    {
                        data.Comment = childNode.InnerText;
                    }
                    else if (childNode.Name == "BonusType")
                    {
                        data.BonusType = (BonusTypes) int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name.Contains("TeamType"))
                    {
                        data.TeamType.Add(uint.Parse(childNode.InnerText));
                    }
                    else if (childNode.Name == "HP")
                    {
                        data.Hp = int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "Atk")
                    {
                        data.Atk = int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "Def")
                    {
                        data.Def = int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "CriRate")
                    {
                        data.CriRate = int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "CriDmg")
                    {
                        data.CriDmg = int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "ATK_SPEED")
                    {
                        data.AtkSpeed = int.Parse(childNode.InnerText);
                    }
                }
                // Rows are stored only through BakeBonusKey, under the baked key rather than
                // BonusID.
                BakeBonusKey(data);
            }
        }

        /// <summary>
        /// Special rows sort their numbers, concatenate the decimal text and use the string hash,
        /// so [7, 3] hashes "37". Normal rows sort and then fold in base ten, so [3, 1, 2] gives
        /// 123. Star rows keep file order and fold the same way, so [8, 2] gives 82. A repeated key
        /// is logged and the later row is dropped.
        /// </summary>
        private static void BakeBonusKey(TeamBonusAttributeData data)
        {
            int bonusKey = 0;
            if (data.BonusType == BonusTypes.SpecialBonus)
            {
                data.TeamType.Sort();
                string temString = "";
                for (int i = 0; i < data.TeamType.Count; ++i)
                {
                    temString = temString + data.TeamType[i];
                }
                bonusKey = temString.GetHashCode();
            }
            else
            {
                if(data.BonusType == BonusTypes.NormalBonus)
                    data.TeamType.Sort();

                for (int j = 0; j < data.TeamType.Count; ++j)
                {
                    bonusKey = bonusKey*10;

                    bonusKey = bonusKey + (int)data.TeamType[j];
                }
            }

            if (Data.ContainsKey(bonusKey))
            {
                CommonLogger.Error("TeamBonusAttributeData has the same keys in Dictionary<int, int> BonusKeys:" +
                      bonusKey);
            }
            else
            {
                Data.Add(bonusKey, data);
            }
        }

        /// <summary>
        /// Sorts the caller's list in place, then folds it in base ten as BakeBonusKey does for
        /// Normal rows, so types 2, 1 give key 12. Returns null and logs a warning when no row has
        /// that key.
        /// </summary>
        public static TeamBonusAttributeData GetNormalBonusAttribute(List<uint> charTypes)
        {
            charTypes.Sort();
            int bonusCode = 0;
            int i = 0;
            for (i = 0; i < charTypes.Count; i++)
            {
                bonusCode *= 10;
                bonusCode += (int)charTypes[i];
            }

            TeamBonusAttributeData result = null;
            if (Data.TryGetValue(bonusCode, out result) == false)
            {
                CommonLogger.Warn("NormalBonus key not found: " + bonusCode);
            }

            return result;
        }

        public static TeamBonusAttributeData GetStarsBonusAttribute(List<byte> charStars)
        {
            // Fewer than two stars returns null without a warning.
            int starType = charStars.Count;

            TeamBonusAttributeData result = null;
            if (starType >= 2)
            {
                // Looks for a repeated star value: the first value is tried against the second and
                // the third, and if neither matches, the second is tried against the third.
                // unityCount ends as 1, 2 or 3, and starTmp as the repeated value, or as the
                // second value when none repeats.
                int starTmp = (int)charStars[0];
                int unityCount = 1;
                if (starTmp == charStars[1])
                    unityCount++;

                if (starType == 3 && starTmp == charStars[2])
                    unityCount++;

                if (unityCount == 1)
                {
                    starTmp = (int) charStars[1];
                    if (starType == 3 && starTmp == charStars[2])
                        unityCount++;
                }

                // Stars [5, 5, 2] give (5 + 3) * 10 + 2 = 82, the key of a Star row with TeamType
                // 8, 2. [4, 6, 6] give 92 and [5, 5, 5] give 83. With more than three entries,
                // only the first two are compared.
                int code = (starTmp + 3) * 10 + unityCount;

                if (Data.TryGetValue(code, out result) == false)
                {
                    CommonLogger.Warn("StarsBonus key not found: " + code);
                }
            }

            return result;
        }

        /// <summary>
        /// Maps each nonzero character ID to its Group through CharactersAttributeData, then builds
        /// the key as BakeBonusKey does for Special rows: sorted groups, concatenated, hashed. Zero
        /// IDs are skipped, so empty slots do not change the key.
        /// </summary>
        public static TeamBonusAttributeData GetSpecialBonusAttribute(List<uint> charIDs)
        {
            List<int> charGroup = new List<int>();
            TeamBonusAttributeData data = null;

            string tmpStr = "";
            for (int i = 0; i < charIDs.Count; ++i)
            {
                if(charIDs[i] != 0)
                    charGroup.Add(CharactersAttributeData.Data[charIDs[i]].Group);

                // The key is built and looked up once, at the last index, after every group is
                // collected.
                if (i == (charIDs.Count - 1))
                {
                    charGroup.Sort();
                    for (int j = 0; j < charGroup.Count; j++)
                    {
                        tmpStr = tmpStr + charGroup[j];
                    }
                    int bonusKey = tmpStr.GetHashCode();

                    if (Data.TryGetValue(bonusKey, out data))
                    {
                        return data;
                    }
                }
            }
            // Reached when the key is not found or charIDs is empty; the warning recomputes the
            // same hash.
            CommonLogger.Warn("SpecialBonus key not found: " + tmpStr.GetHashCode());
            return null;
        }
    }
}
