/*
 * Loads lottery rows from XML into a table keyed by one 64-bit value packed from the mall ID and
 * the item type ID, and builds static per-mall-ID indexes used when drawing. FileParser fills the
 * keyed rows and four static maps: the per-phase weight tables, the first row per mall ID, the
 * sorted phase thresholds and the guarantee rows. RandKey reads those maps. It turns the caller's
 * running draw count into a phase. Once every threshold is passed it returns a random guarantee
 * row; otherwise it draws a weighted key from that phase's table and resolves the key back to a
 * row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using Zenlebex.Framework.Logging;
using System.Runtime.InteropServices;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class LotteryAttributeData : Zenlebex.Framework.BaseData<ulong, LotteryAttributeData>
    {
        /// <summary>
        /// Overlays two 32-bit IDs on one 64-bit key: ItemMallID fills bytes 0–3 and ItemTypeID
        /// bytes 4–7. On a little-endian machine UID therefore equals ItemTypeID × 2^32 +
        /// ItemMallID, so mall ID 5 and type ID 7 give 30064771077.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct UIDUnion
        {
            [FieldOffset(0)]
            public uint ItemMallID;

            [FieldOffset(4)]
            public uint ItemTypeID;

            [FieldOffset(0)]
            public ulong UID;
        }

        public static int RandTenTimesResultCount = 11;

        public ulong Uid { get; private set; }

        public uint ItemMallID { get; private set; }

        public uint ItemTypeID { get; private set; }

        public int LotteryType { get; private set; }

        public int Category { get; private set; }

        public int[] Weights { get; private set; }

        public int GaranteeTimes { get; private set; }

        public ulong BonusMoney { get; private set; }

        public bool BeGuaranteeItem { get; private set; }

        /// <summary>
        /// Number of phases; it sizes each row's Weights and threshold array, and _chance holds
        /// exactly three tables, so these lengths must stay equal.
        /// </summary>
        public static readonly int MaxPhaseTimes = 3;

        /// <summary>
        /// Shared scratch for packing keys: callers write both ID fields and then read UID, so
        /// another use must not come between the writes and the read.
        /// </summary>
        private static LotteryAttributeData.UIDUnion _tmpUnion = new UIDUnion();

        /// <summary>
        /// One map per phase, from mall ID to a weight table over row keys; every accepted row is
        /// added to all three, weighted by its WEIGHTS_PHASE value for that phase.
        /// </summary>
        private static Dictionary<uint, WeightTable<ulong>>[] _chance =
            new Dictionary<uint, WeightTable<ulong>>[]
                {new Dictionary<uint, WeightTable<ulong>>(),
                new Dictionary<uint, WeightTable<ulong>>(),
                new Dictionary<uint, WeightTable<ulong>>()};



        /// <summary>
        /// The first accepted row seen for each mall ID, in file order.
        /// </summary>
        private static Dictionary<uint, LotteryAttributeData> _firstLotteryItem = new Dictionary<uint, LotteryAttributeData>();

        /// <summary>
        /// Sorted draw-count thresholds per mall ID, taken from the first guarantee row parsed for
        /// that ID; later guarantee rows with the same mall ID leave it unchanged.
        /// </summary>
        private static Dictionary<uint, int[]> _phaseTimes = new Dictionary<uint, int[]>();

        /// <summary>
        /// Rows whose GUARANTEE_DRAWS is above zero, grouped by mall ID.
        /// </summary>
        private static Dictionary<uint, List<LotteryAttributeData>> _guaranteeItems = new Dictionary<uint, List<LotteryAttributeData>>();

        public static Dictionary<uint, List<LotteryAttributeData>>.Enumerator GetGuaranteeItems()
        {
            return _guaranteeItems.GetEnumerator();
        }

        /// <summary>
        /// Each child of the root element is one row and each grandchild is one field; unrecognised
        /// field names are ignored, and malformed numeric text makes the parse throw.
        /// </summary>
        protected override void FileParser(Stream streamData)
        {
            var regexMustTimes = new Regex(@"WEIGHTS_PHASE\d+");
            var regexTotalTimes = new Regex(@"PHASE\d+_TIMES");

            XmlDocument doc = new XmlDocument();
            doc.Load(streamData);
            XmlNode root = doc.DocumentElement;

            foreach (XmlNode trunk in root.ChildNodes)
            {
                var lotteryAttri = new LotteryAttributeData();
                // Weights[i] holds the weight for phase i+1; fields absent from the row stay 0.
                lotteryAttri.Weights = new int[LotteryAttributeData.MaxPhaseTimes];
                // Thresholds for this row: slots 0 and 1 come from PHASE2_TIMES and PHASE3_TIMES,
                // and slot 2 from GUARANTEE_DRAWS minus one.
                var totalTimes = new int[LotteryAttributeData.MaxPhaseTimes];

                foreach (XmlNode leaf in trunk.ChildNodes)
                {
                    var m1 = regexMustTimes.Match(leaf.Name);
                    var m2 = regexTotalTimes.Match(leaf.Name);

                    if (leaf.Name == "GOODS_ID")
                    {
                        lotteryAttri.ItemMallID = uint.Parse(leaf.InnerText);
                    }
                    else if (leaf.Name == "LOTTERY_TYPE")
                    {
                        lotteryAttri.LotteryType = int.Parse(leaf.InnerText);
                    }
                    else if (leaf.Name == "ITEM_ID")
                    {
                        lotteryAttri.ItemTypeID = uint.Parse(leaf.InnerText);
                    }
                    else if (leaf.Name == "CATEGORY")
                    {
                        lotteryAttri.Category = int.Parse(leaf.InnerText);
                    }
                    else if (m1.Success)
                    {
                        // WEIGHTS_PHASE1 to WEIGHTS_PHASE3 map to indexes 0 to 2; a phase number
                        // outside that range throws IndexOutOfRangeException.
                        var lv = (Convert.ToInt32(leaf.Name.Replace("WEIGHTS_PHASE", "").Trim()) - 1);
                        lotteryAttri.Weights[lv] = int.Parse(leaf.InnerText);
                    }
                    else if (m2.Success)
                    {
                        // PHASE2_TIMES maps to index 0 and PHASE3_TIMES to index 1, leaving the
                        // last slot for the guarantee count; PHASE1_TIMES would give -1 and throw.
                        var lv = (Convert.ToInt32(leaf.Name.Replace("PHASE", "").Replace("_TIMES", "").Trim()) - 2);
                        totalTimes[lv] = int.Parse(leaf.InnerText);
                    }
                    else if (leaf.Name == "GUARANTEE_DRAWS")
                    {
                        lotteryAttri.GaranteeTimes = int.Parse(leaf.InnerText);
                        // Example: GUARANTEE_DRAWS 50 stores 49, so the guarantee applies once the
                        // draw number exceeds 49.
                        totalTimes[LotteryAttributeData.MaxPhaseTimes - 1] = lotteryAttri.GaranteeTimes - 1;
                    }
                    else if (leaf.Name == "BONUS_MONEY")
                    {
                        lotteryAttri.BonusMoney = ulong.Parse(leaf.InnerText);
                    }
                }

                // Rows with either ID missing or zero are dropped without a log.
                if (lotteryAttri.ItemMallID > 0 && lotteryAttri.ItemTypeID > 0)
                {
                    if (lotteryAttri.GaranteeTimes > 0)
                    {
                        lotteryAttri.BeGuaranteeItem = true;
                    }

                    _tmpUnion.ItemTypeID = lotteryAttri.ItemTypeID;
                    _tmpUnion.ItemMallID = lotteryAttri.ItemMallID;

                    // For a duplicate ID pair the first row is kept and the later one is only
                    // logged.
                    if (Data.ContainsKey(_tmpUnion.UID))
                    {
                        CommonLogger.Error(string.Format(
                            "[LotteryAttributeData] already has key item_type_id = {0} lottery_id = {1}",
                            lotteryAttri.ItemTypeID, lotteryAttri.ItemMallID));
                    }
                    else
                    {
                        lotteryAttri.Uid = _tmpUnion.UID;
                        Data.Add(_tmpUnion.UID, lotteryAttri);

                        if (!_firstLotteryItem.ContainsKey(lotteryAttri.ItemMallID))
                        {
                            _firstLotteryItem.Add(lotteryAttri.ItemMallID, lotteryAttri);
                        }

                        for (int i = 0; i < MaxPhaseTimes; i++)
                        {
                            WeightTable<ulong> tbl;
                            if (!_chance[i].TryGetValue(lotteryAttri.ItemMallID, out tbl))
                            {
                                tbl = new WeightTable<ulong>(0);
                                _chance[i].Add(lotteryAttri.ItemMallID, tbl);
                            }
    
                            tbl.Add(_tmpUnion.UID, lotteryAttri.Weights[i]);
                        }

                        List<LotteryAttributeData> guaranteeItems = null;
                        // Because of the short-circuit, TryGetValue runs only for guarantee rows;
                        // for other rows guaranteeItems stays null and the next block skips them.
                        if (lotteryAttri.BeGuaranteeItem && !_guaranteeItems.TryGetValue(lotteryAttri.ItemMallID, out guaranteeItems))
                        {
                            guaranteeItems = new List<LotteryAttributeData>();
                            _guaranteeItems.Add(lotteryAttri.ItemMallID, guaranteeItems);
                        }

                        if (lotteryAttri.BeGuaranteeItem && guaranteeItems != null)
                        {
                            guaranteeItems.Add(lotteryAttri);
                        }

                        // Sorting moves zeros from absent fields to the front. For example,
                        // PHASE2_TIMES 10, PHASE3_TIMES 30 and GUARANTEE_DRAWS 50 give [10, 30,
                        // 49]. Every row is sorted, but the array is kept only for a guarantee
                        // row.
                        Array.Sort(totalTimes);
                        if (lotteryAttri.BeGuaranteeItem && !_phaseTimes.TryGetValue(lotteryAttri.ItemMallID, out var phaseTimePerItem))
                        {
                            phaseTimePerItem = new int[totalTimes.Length];
                            for (var i = 0; i < totalTimes.Length; i++)
                            {
                                phaseTimePerItem[i] = totalTimes[i];
                            }
                            _phaseTimes.Add(lotteryAttri.ItemMallID, phaseTimePerItem);
                        }
                    }
                }
            }
        }

        public static bool TryGetFirstLotteryData(uint itemMallID, out LotteryAttributeData lotteryData)
        {
            return _firstLotteryItem.TryGetValue(itemMallID, out lotteryData);
        }

        /// <summary>
        /// guaranteeTimes_ is the number of draws made so far, and adding one gives the number of
        /// the draw being made. The method returns false when the phase table, the drawn key or its
        /// row cannot be found.
        /// </summary>
        public static bool RandKey(System.Random random, uint itemMallID, int guaranteeTimes_, out bool beResetGuaranteeTimes, out LotteryAttributeData lotteryData, out string errorMessage)
        {
            int guaranteeTimes = guaranteeTimes_ + 1;
            errorMessage = "";
            beResetGuaranteeTimes = false;
            lotteryData = null;

            WeightTable<ulong> tmpTable;

            if (!_phaseTimes.TryGetValue(itemMallID, out var firstPhaseTimesPerItem))
            {
                firstPhaseTimesPerItem = new int[0];
            }

            bool beNotFirstPhase = false;

            List<LotteryAttributeData> guaranteeItems = null;
            // The phased path needs both thresholds and a guarantee list for the mall ID;
            // otherwise phase 0's table is used for every draw.
            if (firstPhaseTimesPerItem.Length > 0 && _guaranteeItems.TryGetValue(itemMallID, out guaranteeItems))
            {
                int phase = 0;
                // phase counts the thresholds strictly below the draw number. With [10, 30, 49],
                // draw 1 gives phase 0, draw 11 gives phase 1, draw 31 gives phase 2 and draw 50
                // gives phase 3.
                for (int i = 0; i < firstPhaseTimesPerItem.Length; i++)
                {
                    if (guaranteeTimes > firstPhaseTimesPerItem[i])
                    {
                        phase++;
                    }
                }

                // Past every threshold: return a uniformly chosen guarantee row without using the
                // weight tables, and flag the reset.
                if (phase == firstPhaseTimesPerItem.Length)
                {
                    beResetGuaranteeTimes = true;
                    var index = random.Next(guaranteeItems.Count);
                    lotteryData = guaranteeItems[index];
                    return true;
                }
                else
                {
                    beNotFirstPhase = true;
                    if (!_chance[phase].TryGetValue(itemMallID, out tmpTable))
                    {
                        CommonLogger.Error("Cannot found table(0). item_mall_id = " + itemMallID.ToString());
                        return false;
                    }
                }
            }
            else
            {
                if (!_chance[0].TryGetValue(itemMallID, out tmpTable))
                {
                    CommonLogger.Error("Cannot found table(1). item_mall_id = " + itemMallID.ToString());
                    return false;
                }
            }

            ulong uid = 0;
            if (!tmpTable.RandKey(random, out uid, out errorMessage))
            {
                CommonLogger.Error("Cannot found table(2). item_mall_id = " + itemMallID.ToString());
                return false;
            }


            if (!LotteryAttributeData.TryGetValue(uid, out lotteryData))
            {
                errorMessage = "Cannot found lotteryData. item_mall_id = " + itemMallID.ToString();
                return false;
            }

            // In the phased path, drawing any row whose item type matches a guarantee row also
            // flags the reset, even before the last threshold.
            if (beNotFirstPhase)
            {
                for (int i = 0; i < guaranteeItems.Count; i++)
                {
                    if (guaranteeItems[i].ItemTypeID == lotteryData.ItemTypeID)
                    {
                        beResetGuaranteeTimes = true;
                    }
                }
            }

            return true;
        }

        public static bool TryGetValue(ulong uid, out LotteryAttributeData data)
        {
            return LotteryAttributeData.Data.TryGetValue(uid, out data);
        }

        /// <summary>
        /// Packs the two IDs the same way FileParser does, so the key matches rows stored there.
        /// </summary>
        public static bool TryGetValue(uint itemTypeID, uint itemMallID, out LotteryAttributeData data)
        {
            _tmpUnion.ItemTypeID = itemTypeID;
            _tmpUnion.ItemMallID = itemMallID;

            return LotteryAttributeData.Data.TryGetValue(_tmpUnion.UID, out data);
        }
    }
}
