/*
 * Holds upgrade level rows loaded from XML, each keyed by its quality and upgrade level packed
 * into one ulong. It turns accumulated enhance experience into a level, a money cost and the
 * experience a material card gives. FileParser fills Data and, for each quality, a list of
 * TotalEXP thresholds that it sorts ascending once all rows are read. EnhanceLv searches that
 * list, and the spend and plus-experience methods pass its result into the packed-key lookup. The
 * static scratch _tmpUnion is shared by the parser and TryGetData(int, int), which both overwrite
 * its two halves before reading the key.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// One material card for GetUpgradePlusExpMoney: its quality, its accumulated enhance
    /// experience, and whether its experience counts double.
    /// </summary>
    public class UpgradeParam
    {
        public int Quality;
        public ulong EnhanceExp;
        public bool BeSameCard;
    }

    public class UpgradeAttributeData : BaseData<ulong, UpgradeAttributeData>
    {
        public const int MaxCountMaterialChar = 5;

        /// <summary>
        /// Overlays the two ints on the 8 bytes of UID. On a little-endian platform Quality fills
        /// the low 32 bits and UpgradeLV the high 32, so Quality 3 and UpgradeLV 2 give 2 * 2^32 +
        /// 3 = 8589934595.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct UIDUnion
        {
            [FieldOffset(0)]
            public int Quality;
            [FieldOffset(4)]
            public int UpgradeLV;
            [FieldOffset(0)]
            public ulong UID;
        }
        private static UIDUnion _tmpUnion = new UIDUnion();

        /// <summary>
        /// TotalEXP values for each quality, one per stored row. They are sorted ascending at the
        /// end of FileParser, and EnhanceLv and MaxEnhanceExp rely on that order.
        /// </summary>
        private static Dictionary<int, List<ulong>> _qualityExpMap = new Dictionary<int, List<ulong>>();

        public ulong UID { get; private set; }
        public int Quality { get; private set; }
        public int UpgradeLV { get; private set; }
        public ulong TotalEXP { get; private set; }
        public int VIPLV { get; private set; }
        public int CharLV { get; private set; }
        public ulong Money { get; private set; }
        public ulong PlusEXP { get; private set; }
        public int RateHP { get; private set; }
        public int RateATK { get; private set; }
        public int RateDEF { get; private set; }

        protected override void FileParser(System.IO.Stream streamData)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(streamData);
            XmlNode root = xml.DocumentElement;
            foreach (XmlNode node in root.ChildNodes)
            {
                UpgradeAttributeData data = new UpgradeAttributeData();

                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name == "Quality")
                    {
                        data.Quality = int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "UpgradeLV")
                    {
                        data.UpgradeLV = int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "TotalEXP")
                    {
                        data.TotalEXP = ulong.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "VIPLV")
                    {
                        data.VIPLV = int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "CharLV")
                    {
                        data.CharLV = int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "Money")
                    {
                        data.Money = ulong.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "PlusEXP")
                    {
                        data.PlusEXP = ulong.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "Rate_HP")
                    {
                        data.RateHP = int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "Rate_ATK")
                    {
                        data.RateATK = int.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "Rate_DEF")
                    {
                        data.RateDEF = int.Parse(childNode.InnerText);
                    }
                }

                _tmpUnion.Quality = data.Quality;
                _tmpUnion.UpgradeLV = data.UpgradeLV;
                // A repeated quality and level pair is logged and skipped, so its TotalEXP also
                // stays out of the threshold list.
                if (!Data.ContainsKey(_tmpUnion.UID))
                {
                    List<ulong> expList;
                    if (!_qualityExpMap.TryGetValue(data.Quality, out expList))
                    {
                        expList = new List<ulong>();
                        _qualityExpMap.Add(data.Quality, expList);
                    }

                    expList.Add(data.TotalEXP);
                    Data.Add(_tmpUnion.UID, data);
                }
                else
                {
                    CommonLogger.Error("UpgradeAttributeData have the same key. Quality: " + _tmpUnion.Quality + " UpgradeLV: " + _tmpUnion.UpgradeLV);
                }
            }

            // Sorting waits until every row is read, so rows of one quality may appear in the file
            // in any order.
            var it = _qualityExpMap.GetEnumerator();
            while (it.MoveNext())
            {
                it.Current.Value.Sort(SortRule);
            }
        }

        /// <summary>
        /// Orders thresholds ascending without converting the ulong values.
        /// </summary>
        private int SortRule(ulong a, ulong b)
        {
            if (a > b)
            {
                return 1;
            }
            else if (a < b)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Returns the largest TotalEXP for the quality, which is the last entry after sorting. An
        /// unknown quality is logged and returns 0.
        /// </summary>
        public static ulong MaxEnhanceExp(int quality)
        {
            List<ulong> expList;
            if (_qualityExpMap.TryGetValue(quality, out expList))
            {
                return expList[expList.Count - 1];
            }

            CommonLogger.Error("[UpgradeAttributeData.MaxEnhanceExp] failed quality: " + quality);

            return 0;
        }

        /// <summary>
        /// Returns the index of the last threshold not above enhanceExp. With thresholds [0, 100,
        /// 300], 150 gives 1, 300 or more gives 2, and experience below the first threshold gives
        /// -1. Callers pass this index as UpgradeLV, which assumes a quality's levels are numbered
        /// from 0 in the same order as their thresholds.
        /// </summary>
        public static int EnhanceLv(int quality, ulong enhanceExp)
        {
            List<ulong> expList;
            if (_qualityExpMap.TryGetValue(quality, out expList))
            {
                int lv = expList.Count - 1;
                for (int i = 0; i < expList.Count; ++i)
                {
                    if (expList[i] > enhanceExp)
                    {
                        lv = i - 1;
                        break;
                    }
                }

                return lv;
            }

            CommonLogger.Error("[UpgradeAttributeData.EnhanceLv] failed quality: " + quality);
            return 0;
        }

        public static bool TryGetData(ulong uid, out UpgradeAttributeData data)
        {
            return Data.TryGetValue(uid, out data);
        }

        /// <summary>
        /// Packs quality and level through _tmpUnion the same way FileParser did, so it finds the
        /// row stored under that pair.
        /// </summary>
        public static bool TryGetData(int quality, int upgradelv, out UpgradeAttributeData data)
        {
            data = null;
            _tmpUnion.Quality = quality;
            _tmpUnion.UpgradeLV = upgradelv;

            return Data.TryGetValue(_tmpUnion.UID, out data);
        }

        /// <summary>
        /// Looks up the Money of the row for the level EnhanceLv finds. It returns false and logs
        /// when no such row exists, for example when the level comes out as -1.
        /// </summary>
        public static bool GetUpgradeSpendMoney(int quality, ulong enhanceExp, out ulong spend)
        {
            spend = 0;

            int lv = EnhanceLv(quality, enhanceExp);
            UpgradeAttributeData data;
            if (TryGetData(quality, lv, out data))
            {
                spend = data.Money;
                return true;
            }

            CommonLogger.Error("[UpgradeAttributeData.GetUpgradePlusExpMoney] not exist data. quality = " + quality + " lv = " + lv);
            return false;
        }

        /// <summary>
        /// Sums each card's PlusEXP times plusExpBonus, doubled for a same card, and truncates each
        /// product to a whole number. PlusEXP 100 with bonus 1.5 on a same card gives 300. Stops
        /// and returns false at the first card with no matching row, leaving the partial sum in
        /// totalPlusExp. An empty array returns true with 0.
        /// </summary>
        public static bool GetUpgradePlusExpMoney(UpgradeParam[] param, double plusExpBonus, out ulong totalPlusExp)
        {
            totalPlusExp = 0;
            
            for (int i = 0; i < param.Length; ++i)
            {
                UpgradeAttributeData data;
                int quality = param[i].Quality;
                int lv = EnhanceLv(quality, param[i].EnhanceExp);
                if (TryGetData(quality, lv, out data))
                {
                    totalPlusExp += (ulong)(data.PlusEXP * plusExpBonus * (param[i].BeSameCard ? 2 : 1) );
                }
                else
                {
                    CommonLogger.Error("[UpgradeAttributeData.GetUpgradePlusExpMoney] not exist data. quality = " + quality + " lv = " + lv);
                    return false;
                }
            }
            return true;
        }
    }
}
