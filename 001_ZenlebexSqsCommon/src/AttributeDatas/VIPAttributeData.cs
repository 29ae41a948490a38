/*
 * Loads one VIP tier per child of the XML root into the shared Data table keyed by VIPLv, and
 * answers level queries over that table. While parsing, every Money value is also appended to the
 * static _money list, which GetLevel binary-searches to turn an amount into a level. That works
 * only when rows come in ascending Money order with levels 0, 1, 2 and so on, because the list
 * index is taken as the level. GetMaxVIPLv, CanQuickClearVIPLv and CanInfinityAutoVIPLv likewise
 * treat the keys as the contiguous range 0 to Data.Count - 1.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class VIPAttributeData : BaseData<int, VIPAttributeData>
    {
        #region Public Properties
        public int VIPLv { get; private set; }
        public ulong Money { get; private set; }
        public string Comment { get; private set; }
        public List<uint> GetItems { get; private set; }
        public List<int> GetItemValues { get; private set; }
        public List<uint> GetCharacters { get; private set; }
        public List<int> GetCharacterValues { get; private set; }
        public int EnergyCount { get; private set; }
        public int GoldCount { get; private set; }
        public int PVPCount { get; private set; }
        public int WorldBossCount { get; private set; }
        public int InfinityCount { get; private set; }
        public bool PVPCDReset { get; private set; }
        public bool InfinityAuto { get; private set; }
        public bool QuickClear { get; private set; }

        public ulong D_GetMoney { get; private set; }
        public ulong D_GetGold { get; private set; }
        public List<uint> D_GetItems { get; private set; }
        public List<int> D_GetItemValues { get; private set; }
        public List<uint> D_GetCharacters { get; private set; }
        public List<int> D_GetCharacterValues { get; private set; }
        public int LevelGoldBonus { get; private set; }
        public int FCDTimeDown { get; private set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the highest index whose threshold is at or below money, using the complement
        /// BinarySearch returns on a miss. With _money = [0, 100, 500]: 500 is found at 2; 300
        /// misses, BinarySearch returns ~2 = -3, and ~(-3) - 1 = 1; an amount below the first entry
        /// yields -1.
        /// </summary>
        public static int GetLevel(ulong money)
        {
            int index = _money.BinarySearch(money);
            if (index >= 0)
                return index;
            return ~index - 1;
        }
        /// <summary>
        /// Assumes keys 0 to Count - 1, so with levels 0 through 10 stored this returns 10.
        /// </summary>
        public static int GetMaxVIPLv()
        {
            return Data.Count - 1;
        }
        /// <summary>
        /// Scans upward from level 0 and returns the first level whose row has QuickClear set, or
        /// -1 if none does; each Data[i] lookup expects level i to exist.
        /// </summary>
        public static int CanQuickClearVIPLv()
        {
            int viplv = -1;
            for (int i = 0; i < Data.Count; ++i)
            {
                if (Data[i].QuickClear)
                {
                    viplv = i;
                    break;
                }
            }
            return viplv;
        }
        /// <summary>
        /// Same upward scan as CanQuickClearVIPLv, using the InfinityAuto flag.
        /// </summary>
        public static int CanInfinityAutoVIPLv()
        {
            int viplv = -1;
            for (int i = 0; i < Data.Count; ++i)
            {
                if (Data[i].InfinityAuto)
                {
                    viplv = i;        
                    break;
                }
            }
            return viplv;
        }
        #endregion

        #region Protected Methods
        protected override void FileParser(Stream streamData)
        {
			XmlDocument xmlDocument = new XmlDocument ();
			xmlDocument.Load (streamData);

			XmlNode root = xmlDocument.DocumentElement;
			foreach(XmlNode node in root.ChildNodes)
			{
				// Fields for elements absent from a row keep their defaults: 0, false, or null for
				// the lists, so readers of the list properties must handle null.
				VIPAttributeData data = new VIPAttributeData ();

				foreach(XmlNode childNode in node.ChildNodes)
				{
					if(childNode.Name == "VIPLv")
					{
                        data.VIPLv = int.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "Money")
					{
                        data.Money = ulong.Parse(childNode.InnerText);
                        // Appended as soon as the element is read, before the duplicate check at
                        // the end of the row, so a row later skipped for a repeated VIPLv still
                        // adds its threshold.
                        _money.Add(data.Money);
					}
					else if(childNode.Name == "Comment")
					{
                        data.Comment = childNode.InnerText;
					}
					else if(childNode.Name.Contains("GetItem"))
					{
                        if (childNode.Name.Contains("D_"))
                        {
                            if (!childNode.Name.Contains("Value"))
                            {
                                // Each list is created on its first matching element, so it stays
                                // null for a row without one.
                                if (null == data.D_GetItems)
                                    data.D_GetItems = new List<uint>();
                                data.D_GetItems.Add(uint.Parse(childNode.InnerText));
                            }
                            else
                            {
                                if (null == data.D_GetItemValues)
                                    data.D_GetItemValues = new List<int>();
                                data.D_GetItemValues.Add(int.Parse(childNode.InnerText));
                            }
                        }
                        else
                        {
                            if (!childNode.Name.Contains("Value"))
                            {
                                if (null == data.GetItems)
                                    data.GetItems = new List<uint>();
                                data.GetItems.Add(uint.Parse(childNode.InnerText));
                            }
                            else
                            {
                                if (null == data.GetItemValues)
                                    data.GetItemValues = new List<int>();
                                data.GetItemValues.Add(int.Parse(childNode.InnerText));
                            }
                        }
					}

                    else if (childNode.Name.Contains("GetCharacter"))
					{
                        if (childNode.Name.Contains("D_"))
                        {
                            if (!childNode.Name.Contains("Value"))
                            {
                                if (null == data.D_GetCharacters)
                                    data.D_GetCharacters = new List<uint>();
                                data.D_GetCharacters.Add(uint.Parse(childNode.InnerText));
                            }
                            else
                            {
                                if (null == data.D_GetCharacterValues)
                                    data.D_GetCharacterValues = new List<int>();
                                data.D_GetCharacterValues.Add(int.Parse(childNode.InnerText));
                            }
                        }
                        else
                        {
                            if (!childNode.Name.Contains("Value"))
                            {
                                if (null == data.GetCharacters)
                                    data.GetCharacters = new List<uint>();
                                data.GetCharacters.Add(uint.Parse(childNode.InnerText));
                            }
                            else
                            {
                                if (null == data.GetCharacterValues)
                                    data.GetCharacterValues = new List<int>();
                                data.GetCharacterValues.Add(int.Parse(childNode.InnerText));
                            }
                        }
					}

                    else if (childNode.Name == "EnergyCount")
					{
                        data.EnergyCount = int.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "GoldCount")
					{
                        data.GoldCount = int.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "PVPCount")
					{
                        data.PVPCount = int.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "WorldBossCount")
					{
                        data.WorldBossCount = int.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "InfinityCount")
					{
                        data.InfinityCount = int.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "PVPCDReset")
					{
                        // bool.Parse accepts only "True" or "False" in any letter case and throws
                        // on other text such as "1".
                        data.PVPCDReset = bool.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "InfinityAuto")
					{
                        data.InfinityAuto = bool.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "QuickClear")
					{
                        data.QuickClear = bool.Parse(childNode.InnerText);
					}
                    else if (childNode.Name == "D_GetMoney")
                    {
                        data.D_GetMoney = ulong.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "D_GetGold")
                    {
                        data.D_GetGold = ulong.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "LevelGoldBonus")
                    {
                        data.LevelGoldBonus = int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "CostFCDTimeDown")
                    {
                        data.FCDTimeDown = int.Parse(childNode.InnerText);
                    }
				}

				// The first row seen for a level wins; later rows with the same VIPLv are dropped
				// without a log. A row lacking a VIPLv element is stored under 0.
				if(!Data.ContainsKey(data.VIPLv))
				{
					Data.Add (data.VIPLv, data);
				}
			}
        }

        #endregion

        #region Private Fields
        /// <summary>
        /// Static, so it is shared by every FileParser call; its order is the document order of
        /// Money elements, which BinarySearch needs to be ascending.
        /// </summary>
        private static List<ulong> _money = new List<ulong>();
        #endregion

    }
}
