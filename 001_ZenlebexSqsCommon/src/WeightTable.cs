/*
 * Stores a non-negative int weight per key and picks keys at random in proportion to weight. Add
 * and Remove keep SumOfWeight equal to the sum of the stored weights. RandKey draws a value in [0,
 * SumOfWeight) and walks the entries, subtracting each weight until the value drops below zero.
 * With weights A=2 and B=3, draws 0–1 pick A and draws 2–4 pick B, a 2-in-5 chance for A.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// 拉霸用權重表。
    /// （單個項目權重上限 = int.MaxValue(2,147,483,647)。）
    /// </summary>
    public class WeightTable<T> where T : struct
    {
        Dictionary<T, int> _table;

        public WeightTable(int capacity = 0)
        {
            _table = new Dictionary<T, int>(capacity);
            SumOfWeight = 0;
        }

        /// <summary>
        /// 全部權重總和。
        /// </summary>
        public int SumOfWeight { get; private set; }

        /// <summary>
        /// 擁有的項目數。
        /// </summary>
        public int Count
        {
            get { return _table.Count; }
        }

        public bool ContainsKey(T key)
        {
            return _table.ContainsKey(key);
        }

        /// <summary>
        /// 新增或更新權重項目。
        /// </summary>
        /// <param name="key">項目名稱。</param>
        /// <param name="weight">權重（若權重為0則不會被隨機到）。</param>
        public void Add(T key, int weight)
        {
            if (weight < 0)
            {
                throw new Exception("weight must >= 0! weight=" + weight);
            }

            // 累加SumOfWeight前先檢查之前數量
            int prevWeight;
            // Replacing an existing key first takes its old weight out of the total. Re-adding A=2
            // as A=5 moves SumOfWeight from 2 to 5, not 7.
            if (_table.TryGetValue(key, out prevWeight) && (prevWeight > 0))
            {
                SumOfWeight -= prevWeight;
            }

            _table[key] = weight;
            // The total is an int. Past int.MaxValue it wraps negative in the default unchecked
            // context, and Random.Next then throws ArgumentOutOfRangeException.
            SumOfWeight += weight;
        }

        /// <summary>
        /// 移除特定權重項目。
        /// </summary>
        /// <param name="key">項目名稱。</param>
        public bool Remove(T key)
        {
            int prevWeight;
            if (_table.TryGetValue(key, out prevWeight))
            {
                SumOfWeight -= prevWeight; // 移除時合計總數要減掉
                _table.Remove(key);
                return true;
            }

            return false;
        }

        public string GetWeightsStr()
        {
            return CommonUtility.GetArrayString(_table.Values.ToArray());
        }

        public Dictionary<T, int>.Enumerator GetTableIterator()
        {
            // Enumerates the live dictionary. Calling Add or Remove while iterating can make the
            // enumerator throw.
            return _table.GetEnumerator();
        }

        /// <summary>
        /// 隨機拉出一個項目（非加權總和）。
        /// </summary>
        /// <param name="random">系統隨機物件。</param>
        /// <param name="result">回傳項目名稱。</param>
        /// <param name="errorMessage">遇到錯誤時的紀錄訊息。</param>
        public bool RandKey(Random random, out T result, out string errorMessage)
        {
            result = default(T);
            errorMessage = null;

            if (_table.Count == 0)
            {
                errorMessage = "[WeightTable.RandKey] WeightTable.Count==0!";
                return false;
            }

            if (random == null)
            {
                errorMessage = "[WeightTable.RandKey] random==null!";
                return false;
            }

            // 使用權重
            int sampleValue = random.Next(this.SumOfWeight);

            // 遍歷每項權重內容，目前Sample值若減掉該項值後仍>=0，表示Sample大於或等於此項，繼續往下走。
            // 最後停在某項時（此項目減掉後結果會小於0），表示Sample小於此項，即停在此位置。
            foreach (var node in _table)
            {
                // When every weight is zero, Random.Next(0) returns 0, and no subtraction takes it
                // below zero. The loop then ends at the out-of-range error.
                sampleValue -= node.Value;
                if (sampleValue < 0) // 若小於0且表示找到Sample選中的項目
                {
                    result = node.Key;
                    return true;
                }
            }

            // 出現錯誤
            errorMessage = "[WeightTable.RandKey] randResult out of range!";
            return false;
        }
    }
}
