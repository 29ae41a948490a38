/*
 * Loads reward rows from XML into the shared Data table under sequential keys 0, 1, 2 and so on,
 * and CollectReward sums every row that applies to a rank into a dictionary the caller passes in,
 * keyed by item type. A row with RankValue2 of 0 matches exactly RankValue1; otherwise it matches
 * the inclusive range from RankValue1 to RankValue2.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class WBRewardAttributeData : BaseData<uint, WBRewardAttributeData>
    {
        #region Public Properties
        public int RankValue1 { get; private set; }
        public int RankValue2 { get; private set; }
        public int Category { get; private set; }
        public uint ItemTypeID { get; private set; }
        public uint Quantity { get; private set; }
        public string RewardTip { get; private set; }
        #endregion

        #region Public Methods
        protected override void FileParser(Stream streamData)
		{
			XmlDocument xmlDocument = new XmlDocument ();
			xmlDocument.Load (streamData);

			XmlNode root = xmlDocument.DocumentElement;
            // Keys are row positions, not values from the file, so every child of the root is
            // stored, including rows that name no reward.
            uint id = 0;
			foreach(XmlNode node in root.ChildNodes)
			{
                WBRewardAttributeData data = new WBRewardAttributeData();

                data.RankValue2 = 0;

                foreach (XmlNode childNode in node.ChildNodes)
				{
                    if (childNode.Name == "RANK_VALUE1")
					{
                        data.RankValue1 = int.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "RANK_VALUE2")
					{
                        data.RankValue2 = int.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "REWARD_TYPE")
					{
                        data.Category = int.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "REWARD_ID")
					{
                        data.ItemTypeID = uint.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "REWARD_VALUE")
					{
                        data.Quantity = uint.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "REWARD_TIP")
					{
                        data.RewardTip = childNode.InnerText;
					}
				}

                Data.Add(id++, data);
			}
		}
        /// <summary>
        /// Every matching row is merged, not only the first, and merging is keyed by ItemTypeID
        /// alone. Example: for rank 3, rows (range 1 to 5, item 10, quantity 2) and (exact 3, item
        /// 10, quantity 1) leave rewardDict[10].Quantity at 3. Entries already in rewardDict are
        /// added to. Returns false and logs when no row matches.
        /// </summary>
        public static bool CollectReward(int rank, Dictionary<uint, WBRewardAttributeData> rewardDict)
        {
            var iter = Data.GetEnumerator();
            bool found = false;
            while (iter.MoveNext())
            {
                WBRewardAttributeData data = null;
                if (iter.Current.Value.RankValue2 == 0)
                {
                    if (rank == iter.Current.Value.RankValue1)
                    {
                        data = iter.Current.Value;
                    }
                }
                else
                {
                    if (rank >= iter.Current.Value.RankValue1 && rank <= iter.Current.Value.RankValue2)
                    {
                        data = iter.Current.Value;
                    }
                }

                if (null != data)
                {
                    if (rewardDict.ContainsKey(data.ItemTypeID))
                    {
                        // This adds to the object held in rewardDict, which for entries created
                        // here is a copy and not the table row.
                        rewardDict[data.ItemTypeID].Quantity += data.Quantity;
                    }
                    else
                    {
                        // MemberwiseClone makes a shallow copy, so later Quantity additions change
                        // the copy and leave the shared table row as loaded.
                        rewardDict[data.ItemTypeID] = (WBRewardAttributeData)data.MemberwiseClone();
                    }
                    found = true;
                }
            }
            if (!found)
            {
                CommonLogger.Error("[WBRewardAttributeData.CollectReward] cannot found reward data on rank=" + rank);
            }
            return found;
        }
        #endregion
    }
}
