/*
 * Loads loot rows from XML and draws weighted random drops from them. FileParser gives each
 * accepted row a sequential LootID and files it under its LOOT_ID group in three static tables: a
 * weight table for drawing, a list of all rows in the group, and a list of rows flagged as
 * camouflage. TryRand draws one row from a group, switching to TryRankWithBonus when
 * ScheduleDataAttributeData.TryGetSatisfy reports matching schedules for now, and turns the row
 * into a LootInfoData with a random quantity. GetRemainItem builds a preview list by putting
 * camouflage rows first and filling the rest with TryRand draws.
 */
namespace Zenlebex.Sqs.Common.AttributeDatas
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Zenlebex.Framework;
    using Zenlebex.Framework.Logging;

    /// <summary>
    /// 道具掉落資料工具
    /// </summary>
    public class LootAttributeData : BaseData<int, LootAttributeData>
    {
        /// <summary>
        /// The three group tables are null until FileParser runs, so the static readers reach a
        /// null dictionary and throw NullReferenceException if called earlier. Each parse replaces
        /// them with fresh dictionaries.
        /// </summary>
        private static Dictionary<int, List<int>> _camouflage = null;
        private static Dictionary<int, WeightTable<int>> _randTable = null;
        private static Dictionary<int, List<int>> _normalTable = null;
        /// <summary>
        /// Scratch list reused by GetRemainItem and cleared at its start; results leave as a copy
        /// made by ToArray.
        /// </summary>
        private static List<LootInfoData> _tmpLootData = new List<LootInfoData>();
        /// <summary>
        /// These function types are passed to ScheduleDataAttributeData.TryGetSatisfy in TryRand to
        /// look for active bonus schedules; that call decides which schedules match.
        /// </summary>
        private static FunctionAttributeData.FunctionTypes[] _bonusRankLoot = new FunctionAttributeData.FunctionTypes[]
        {
            FunctionAttributeData.FunctionTypes.None, FunctionAttributeData.FunctionTypes.Weapon,
            FunctionAttributeData.FunctionTypes.Armor, FunctionAttributeData.FunctionTypes.Necklace, 
            FunctionAttributeData.FunctionTypes.Ring, FunctionAttributeData.FunctionTypes.Normal, 
            FunctionAttributeData.FunctionTypes.EvolutionMaterial, FunctionAttributeData.FunctionTypes.SpecialItem 
        };

        /// <summary>
        /// Scratch map used by TryRankWithBonus, from a function-type integer to its summed weight
        /// bonus. It is static and is cleared at the start of each call.
        /// </summary>
        private static Dictionary<int, int> _tmpBonusWeight = new Dictionary<int, int>();

        /// <summary>
        /// Each row is a count offset and a percent. GetRemainItem rolls 1 to 100 and walks the
        /// percents 50, 25, 20 and 5, which sum to 100, so the walk always ends inside the table.
        /// </summary>
        private static int[,] _fakeLootItem = { { 0, 50 }, { -1, 25 }, { -2, 20 }, { -3, 5 } };

        /// <summary>
        /// 設定或取得掉落編號
        /// </summary>
        public int LootID { get; private set; }

        /// <summary>
        /// 設定或取得道具類型
        /// </summary>
        public ItemType LootType { get; private set; }

        /// <summary>
        /// 設定或取得掉落表單編號
        /// </summary>
        public int LootTypeID { get; private set; }

        /// <summary>
        /// 設定或取得物件編號
        /// </summary>
        public uint ItemTypeID { get; private set; }

        /// <summary>
        /// 設定或取得最多掉落量
        /// </summary>
        public int MaxCoin { get; private set; }

        /// <summary>
        /// 設定或取得最小掉落量
        /// </summary>
        public int MinCoin { get; private set; }

        /// <summary>
        /// 設定或取得掉落機率
        /// </summary>
        public int Weights { get; private set; }

        /// <summary>
        /// 是否預覽道具時，掉落此陷井
        /// </summary>
        public bool Camouflage { get; private set; }

        /// <summary>
        /// Shared generator for preview quantities and rolls. TryRand instead uses the Random
        /// passed in.
        /// </summary>
        private static Random RandomInst = new Random();

        /// <summary>
        /// 解析掉落資料
        /// </summary>
        /// <param name="streamData"></param>
        protected override void FileParser(System.IO.Stream streamData)
        {
            _randTable = new Dictionary<int, WeightTable<int>>();
            _camouflage = new Dictionary<int, List<int>>();
            _normalTable = new Dictionary<int, List<int>>();

            XmlDocument document = new XmlDocument();
            document.Load(streamData);
            XmlNode root = document.DocumentElement;
            int dataCounter = 0;
            foreach (XmlNode node in root.ChildNodes)
            {
                LootAttributeData data = new LootAttributeData();
                // LootID comes from a counter that rises only for accepted rows. IDs therefore run
                // 0, 1, 2 and so on over rows with LOOT_ID above 0, and a rejected row's number
                // goes to the next accepted row.
                data.LootID = dataCounter;
                data.Camouflage = false;        // default not camouflage
                foreach (XmlNode subNode in node.ChildNodes) 
                {
                    if (subNode.Name == "LOOT_ID")
                    {
                        data.LootTypeID = int.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "ITEM_ID")
                    {
                        data.ItemTypeID = uint.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "ITEM_TYPE")
                    {
                        data.LootType = (ItemType)int.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "MAX_COIN")
                    {
                        data.MaxCoin = int.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "MIN_COIN")
                    {
                        data.MinCoin = int.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "WEIGHTS")
                    {
                        data.Weights = int.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "CAMOUFLAGE")
                    {
                        data.Camouflage = (subNode.InnerText == "1" ? true : false);
                    }
                }
                // Rows with LOOT_ID 0 or less, or with no LOOT_ID at all, are dropped from every
                // table.
                if (data.LootTypeID > 0)
                {
                    Data.Add(data.LootID, data);

                    WeightTable<int> weightTable;
                    if (!_randTable.TryGetValue(data.LootTypeID, out weightTable))
                    {
                        weightTable = new WeightTable<int>(0);
                        _randTable.Add(data.LootTypeID, weightTable);
                    }
                    weightTable.Add(data.LootID, data.Weights);

                    if (data.Camouflage)
                    {
                        List<int> camouflageItems;
                        if (!_camouflage.TryGetValue(data.LootTypeID, out camouflageItems))
                        {
                            camouflageItems = new List<int>();
                            _camouflage.Add(data.LootTypeID, camouflageItems);
                        }
                        camouflageItems.Add(data.LootID);
                    }
                    // Every accepted row, camouflage or not, goes into the group's full list, so
                    // GetLootData includes camouflage rows.
                    List<int> normalItems;
                    if (!_normalTable.TryGetValue(data.LootTypeID, out normalItems))
                    {
                        normalItems = new List<int>();
                        _normalTable.Add(data.LootTypeID, normalItems);
                    }
                    normalItems.Add(data.LootID);
                    dataCounter++;
                }
            }
        }

        /// <summary>
        /// 取得掉落表格
        /// </summary>
        /// <param name="lootTypeID">掉落組編號</param>
        /// <returns>掉落資料</returns>
        public static List<int> GetLootData(int lootTypeID)
        {
            List<int> lootTable;
            // Returns the live list, or null for an unknown group.
            if (_normalTable.TryGetValue(lootTypeID, out lootTable))
            {
                return lootTable;
            }
            else
                return null;
        }

        /// <summary>
        /// 取得掉落資料
        /// </summary>
        /// <param name="lootTypeID">欲掉落道具類型編號</param>
        /// <param name="random">Random處理器</param>
        /// <param name="result">取得的道具資料</param>
        /// <param name="errorMessage">錯誤訊息</param>
        /// <returns>是否取得道具</returns>
        public static bool TryRand(int lootTypeID, Random random, out LootInfoData result, out string errorMessage)
        {
            errorMessage = "";
            result = new LootInfoData();
            WeightTable<int> weightTable;
            if (!_randTable.TryGetValue(lootTypeID, out weightTable))
            {
                errorMessage = "[LootAttributeData.TryRand] weightTable not found! lootTypeID = " + lootTypeID;
                return false;
            }

            //檢查加成
            int resultLootID = 0;
            List<ScheduleDataAttributeData> listSchedule;
            // Bonus schedules are checked against DateTime.Now on every draw, so the same group
            // can draw with different weights at different times.
            if (ScheduleDataAttributeData.TryGetSatisfy(DateTime.Now, TargetTypes.Function, _bonusRankLoot, out listSchedule))
            {
                if (!TryRankWithBonus(random, weightTable, listSchedule, out resultLootID, out errorMessage))
                {
                    return false;
                }
            }
            else if (!weightTable.RandKey(random, out resultLootID, out errorMessage))
            {
                return false;
            }

            LootAttributeData lootData;
            if (!Data.TryGetValue(resultLootID, out lootData))
            {
                errorMessage = "[LootAttributeData.TryRand] LootAttributeData not found! resultLootID=" + resultLootID;
                return false;
            }
            result.Type = lootData.LootType;
            result.TypeID = lootData.ItemTypeID;
            result.AttrID = resultLootID;
            // MinCoin is raised to at least 1 and MaxCoin to at least that, and Random.Next
            // excludes its upper bound. Example: Min 2 and Max 5 give 2, 3 or 4. Min 0 and Max 0
            // become Next(1, 1), which returns 1.
            int minCoin = (lootData.MinCoin <= 0) ? 1 : lootData.MinCoin;
            int maxCoin = (lootData.MaxCoin < minCoin) ? minCoin : lootData.MaxCoin;
            int quantity = random.Next(minCoin, maxCoin);
            result.Quantity = (quantity <= 0) ? 1 : quantity;
            return true;
        }

        /// <summary>
        /// 處理骰到掉落物後的加成
        /// </summary>
        /// <param name="random"></param>
        /// <param name="weightTable"></param>
        /// <param name="listSchedule"></param>
        /// <param name="resultLootID"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private static bool TryRankWithBonus(Random random, WeightTable<int> weightTable, List<ScheduleDataAttributeData> listSchedule, out int resultLootID, out string errorMessage)
        {
            CommonLogger.Debug("[LootAttributeData.TryRankWithBonus]");
            resultLootID = 0;
            errorMessage = "";

            // 計算各類裝備的加成
            _tmpBonusWeight.Clear();
            // Several active schedules can target the same function type, and their WeightBonus
            // values add up. A schedule whose TargetID is not in FunctionAttributeData is ignored.
            for (int i = 0; i < listSchedule.Count; i++)
            {
                FunctionAttributeData fad;
                if (FunctionAttributeData.Data.TryGetValue(listSchedule[i].TargetID, out fad))
                {
                    int key = (int)fad.Type;
                    if (!_tmpBonusWeight.ContainsKey(key))
                        _tmpBonusWeight.Add(key, 0);
                    _tmpBonusWeight[key] += fad.WeightBonus;
                }
            }

            int weightBonus = 0;
            int lootType = 0;
            
            int relWeightTotal = 0;
            // The first pass sums each row's weight plus the bonus for its ItemType, matched by
            // the integer value of the function type; rows missing from Data add nothing. The
            // second pass must walk the same dictionary in the same order so that the subtraction
            // lines up with this total.
            Dictionary<int, int>.Enumerator iter = weightTable.GetTableIterator();
            while (iter.MoveNext())
            {
                int lootID = iter.Current.Key;
                int origWeight = iter.Current.Value;
                LootAttributeData lootAttr;
                if (Data.TryGetValue(lootID, out lootAttr))
                {
                    lootType = (int)lootAttr.LootType;
                    weightBonus = _tmpBonusWeight.ContainsKey(lootType) ? _tmpBonusWeight[lootType] : 0;
                    relWeightTotal += origWeight + weightBonus;
                }
            }

            // 依照新的機率骰抽道具
            int rand = random.Next(relWeightTotal);
            iter = weightTable.GetTableIterator();
            while (iter.MoveNext())
            {
                int lootID = iter.Current.Key;
                int origWeight = iter.Current.Value;
                LootAttributeData lootAttr;
                if (Data.TryGetValue(lootID, out lootAttr))
                {
                    lootType = (int)lootAttr.LootType;
                    weightBonus = _tmpBonusWeight.ContainsKey(lootType) ? _tmpBonusWeight[lootType] : 0;
                    rand -= origWeight + weightBonus;
                    if (rand < 0)
                    {
                        resultLootID = lootID;
                        return true;
                    }
                }
            }

            errorMessage = "[LootAttributeData.TryRankWithBonus] randResult out of range!";
            return false;
        }

        /// <summary>
        /// Resolves one LootID into a LootInfoData using the shared RandomInst. On a miss every
        /// field is zeroed and false is returned, so the out value is still fully assigned.
        /// </summary>
        private static bool TryGetLootInfoData(int lootID, out LootInfoData rs)
        {
            LootAttributeData lootAttr = null;
            // check if we have the data
            if (!LootAttributeData.Data.TryGetValue(lootID, out lootAttr))
            {
                rs.UID = 0;
                rs.TypeID = 0;
                rs.Quantity = 0;
                rs.Type = ItemType.None;
                rs.AttrID = 0;
                rs.BeCamouflage = false;

                return false;
            }

            rs.UID = 0;
            rs.TypeID = lootAttr.ItemTypeID;

            int minCoin = (lootAttr.MinCoin <= 0) ? 1 : lootAttr.MinCoin;
            int maxCoin = (lootAttr.MaxCoin < minCoin) ? minCoin : lootAttr.MaxCoin;

            // Because minCoin is at least 1, Next(minCoin, maxCoin) is at least 1. It stays below
            // maxCoin unless both are equal, in which case it returns minCoin.
            rs.Quantity = RandomInst.Next(minCoin, maxCoin);
            rs.Type = lootAttr.LootType;
            rs.AttrID = lootAttr.LootID;
            rs.BeCamouflage = lootAttr.Camouflage;

            return true;
        }

        //取得預覽是否需要找假道具
        public static bool IsNeedCamouflageItem(int itemTypeID)
        {
            // Scans camouflage rows across every group and returns on the first row whose
            // ItemTypeID matches. Only flagged rows are in _camouflage, so a match gives true and
            // no match gives false. A negative itemTypeID never equals a uint ItemTypeID.
            Dictionary<int, List<int>>.Enumerator iter = _camouflage.GetEnumerator();
            while (iter.MoveNext())
            {
                for (int i = 0; i < iter.Current.Value.Count; ++i)
                {
                    if (LootAttributeData.Data[iter.Current.Value[i]].ItemTypeID == itemTypeID)
                    {
                        return LootAttributeData.Data[iter.Current.Value[i]].Camouflage;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 取得剩餘掉落, 創(抽活動時)先用
        /// </summary>
        /// <param name="lootTypeID">掉落組編號</param>
        /// <param name="lootNum">掉落數量(每組掉落組+5)</param>
        /// <returns>LootInfoData</returns>        
        public static LootInfoData[] GetRemainItem(int lootTypeID, int lootNum)
        {
            //一定要有掉落6個以上的道具

            if (lootNum < 6)
            {
                // Fewer than 6 requested slots gives an empty array without touching the tables.
                CommonLogger.Error("[LootAttributeData.GetCamouflageItem] at least 6 items for show item and real item");
                return new LootInfoData[] { };
            }

            //計算前面假道具數量,骰出 0, -1, -2, -3 假道具數量
            int num = 0;
            // Rolls of 1–50, 51–75, 76–95 and 96–100 give offsets 0, −1, −2 and −3. Example: a
            // roll of 80 goes 80 − 50 = 30, then 30 − 25 = 5, then 5 − 20 = −15, stopping at row 2
            // with offset −2.
            int random = RandomInst.Next(1, 101);
            while ((random -= _fakeLootItem[num, 1]) > 0)
            {
                num++;
            }

            // Applies the offset and removes one more slot: lootNum 6 with offset −2 leaves 3.
            // Because lootNum is at least 6, at least 2 slots remain for the camouflage picks
            // below.
            lootNum += _fakeLootItem[num, 0] - 1;

            _tmpLootData.Clear();
            //雞塞假道具於前面1~2個道具,用喜好道具當雞塞
            List<int> camouflageItems = new List<int>();

            // A group with no camouflage rows logs a warning and continues with an empty list.
            if (!_camouflage.TryGetValue(lootTypeID, out camouflageItems))
            {
                CommonLogger.Warn("[LootAttributeData.GetCamouflageItem] loot_type_id(" + lootTypeID + ") not found!!");
                camouflageItems = new List<int>();
            }

            //抽1個假道具或搭配真道具
            int chooseCamCount = (RandomInst.Next() % 2);
            // A coin flip picks one camouflage slot or two, and a group with a single camouflage
            // row always gets one. The two indexes are drawn independently, so both slots can hold
            // the same row.
            int camIndex1 = -1;
            int camIndex2 = -1;
            if (camouflageItems.Count == 0)
            {
                // No camouflage rows: every slot is a real draw.
            }
            else if (chooseCamCount == 0 || camouflageItems.Count == 1)
            {
                camIndex1 = RandomInst.Next(0, camouflageItems.Count);
                lootNum -= 1;
            }
            else
            {
                camIndex1 = RandomInst.Next(0, camouflageItems.Count);
                camIndex2 = RandomInst.Next(0, camouflageItems.Count);
                lootNum -= 2;
            }

            if (camIndex1 >= 0)
            {
                LootInfoData lootData;
                if (!TryGetLootInfoData(camouflageItems[camIndex1], out lootData))
                {
                    CommonLogger.Warn("[LootAttributeData.GetCamouflageItem] loot_id(" + camouflageItems[camIndex1] + ") not found!!");
                }

                // The entry is added even when the LootID is missing from Data, as the zeroed
                // value that TryGetLootInfoData returns.
                _tmpLootData.Add(lootData);
            }

            if (camIndex2 >= 0)
            {
                LootInfoData lootData;
                if (!TryGetLootInfoData(camouflageItems[camIndex2], out lootData))
                {
                    CommonLogger.Warn("[LootAttributeData.GetCamouflageItem] loot_id(" + camouflageItems[camIndex2] + ") not found!!");
                }

                _tmpLootData.Add(lootData);
            }

            //雞塞後順序掉落道具
            while (lootNum-- > 0)
            {
                // Fills the remaining slots with ordinary weighted draws from the group. Example:
                // 3 slots with two camouflage picks leave 1, so one draw runs and the array holds
                // 3 entries. A failed draw ends early and returns what has been gathered so far.
                string errorMsg = "";
                LootInfoData lootData;
                if (!TryRand(lootTypeID, RandomInst, out lootData, out errorMsg))
                {
                    CommonLogger.Error("[LootAttributeData.GetCamouflageItem] cannot get LootInfoData lootTypeID = " + lootTypeID);
                    return _tmpLootData.ToArray();
                }

                _tmpLootData.Add(lootData);
            }
            return _tmpLootData.ToArray();
        }
    }
}
