/*
 * Reads reward tables for each level and wave from XML into Data, under a 64-bit key that packs
 * LevelID and Wave through an explicit-layout struct. Each record gathers numbered REWARD_TIPn,
 * REWARD_IDn, REWARD_TYPEn and REWARD_VALUEn tags into RewardItem slots. Slots that end with no
 * item ID are then removed. The parser and the lookup share one static scratch struct for building
 * keys.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// One reward entry. ToString prints its fields as "(id, category,qty, tip)".
    /// </summary>
    public class RewardItem
    {
        public uint TypeID;
        public int Category;
        public int Quantity;
        public string Tip;
        public override string ToString()
        {
            return "(" + TypeID + ", " + Category + "," + Quantity + ", " + Tip + ")";
        }
    }

    /// <summary>
    /// 无限关卡奖励属性数据类
    /// </summary>
    public class ICRewardAttributeData : BaseData<ulong, ICRewardAttributeData>
    {
        /// <summary>
        /// 关卡ID
        /// </summary>
        public int LevelID { get; private set; }
        /// <summary>
        /// 波次
        /// </summary>
        public int Wave { get; private set; }

        /// <summary>
        /// 奖励列表
        /// </summary>
        public List<RewardItem> RewardItems { get; private set; }

        /// <summary>
        /// Example on a little-endian machine: LevelID 5 with Wave 3 gives UID = 3 × 2^32 + 5 =
        /// 12884901893.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct UIDUnion
        {
            [FieldOffset(0)]
            //低32位
            public int LevelID;

            [FieldOffset(4)]
            //高32位
            public int Wave;

            [FieldOffset(0)]
            //64位
            public ulong UID;
        }

        protected override void FileParser(Stream streamData)
        {
            // One queue is reused for every record and cleared before each use.
            Queue<RewardItem> removeQueue = new Queue<RewardItem>();
            XmlDocument xd = new XmlDocument();
            xd.Load(streamData);
            XmlNode root = xd.DocumentElement;

            foreach (XmlNode node in root.ChildNodes)
            {
                ICRewardAttributeData data = new ICRewardAttributeData();
                data.RewardItems = new List<RewardItem>();

                foreach (XmlNode cnode in node.ChildNodes)
                {
                    if (cnode.Name == "LEVEL_ID")
                    {
                        data.LevelID = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "WAVE_ID")
                    {
                        data.Wave = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name.Contains("REWARD_TIP"))
                    {
                        string tip = cnode.InnerText;
                        int index = int.Parse(cnode.Name.Replace("REWARD_TIP", "")) - 1;
                        // Padding with empty items lets the tags arrive in any order and with gaps
                        // between their numbers.
                        while (data.RewardItems.Count <= index)
                        {
                            data.RewardItems.Add(new RewardItem());
                        }
                        data.RewardItems[index].Tip = tip;
                    }
                    else if (cnode.Name.Contains("REWARD_ID"))
                    {
                        uint item_id = uint.Parse(cnode.InnerText);
                        // An item ID of 0 is not stored, so that slot keeps TypeID 0 and is
                        // removed below.
                        if (item_id > 0)
                        {
                            int index = int.Parse(cnode.Name.Replace("REWARD_ID", "")) - 1;
                            while (data.RewardItems.Count <= index)
                            {
                                data.RewardItems.Add(new RewardItem());
                            }
                            data.RewardItems[index].TypeID = item_id;
                        }
                    }
                    else if (cnode.Name.Contains("REWARD_TYPE"))
                    {
                        int type = int.Parse(cnode.InnerText);
                        // Types of 0 or less are skipped, leaving Category at 0.
                        if (type > 0)
                        {
                            int index = int.Parse(cnode.Name.Replace("REWARD_TYPE", "")) - 1;
                            while (data.RewardItems.Count <= index)
                            {
                                data.RewardItems.Add(new RewardItem());
                            }
                            data.RewardItems[index].Category = type;
                        }
                    }
                    else if (cnode.Name.Contains("REWARD_VALUE"))
                    {
                        int quantity = int.Parse(cnode.InnerText);
                        // Quantities of 0 or less are skipped, leaving Quantity at 0.
                        if (quantity > 0)
                        {
                            int index = int.Parse(cnode.Name.Replace("REWARD_VALUE", "")) - 1;
                            while (data.RewardItems.Count <= index)
                            {
                                data.RewardItems.Add(new RewardItem());
                            }
                            data.RewardItems[index].Quantity = quantity;
                        }
                    }
                }
                // remove null node
                {
                    removeQueue.Clear();

                    // Empty slots are collected first and removed afterwards, because removing
                    // inside this indexed loop would shift the entries still to be checked.
                    for (int count = 0; count < data.RewardItems.Count; count++)
                    {
                        if (data.RewardItems[count].TypeID == 0)
                        {
                            removeQueue.Enqueue(data.RewardItems[count]);
                        }
                    }
                    while (removeQueue.Count > 0)
                    {
                        // Remove finds each queued object by reference, since RewardItem does not
                        // override Equals. After removal the list is packed tight, so positions no
                        // longer match tag numbers. For example, slots [empty, id 500] become [id
                        // 500].
                        data.RewardItems.Remove(removeQueue.Dequeue());
                    }
                }
                // The key is built once all tags are read. When keys collide, the first record is
                // kept and each later one is logged and discarded.
                _tmpUnion.LevelID = data.LevelID;
                _tmpUnion.Wave = data.Wave;

                if (!Data.ContainsKey(_tmpUnion.UID))
                {
                    Data.Add(_tmpUnion.UID, data);
                }
                else
                {
                    CommonLogger.Error("ICRewardAttributeData have the same key. level_id: " + _tmpUnion.LevelID + " wave: " + _tmpUnion.Wave);
                }
            }
        }

        /// <summary>
        /// Shared scratch struct that turns a (LevelID, Wave) pair into a key. Every use overwrites
        /// both halves before reading UID.
        /// </summary>
        private static UIDUnion _tmpUnion = new UIDUnion();

        /// <summary>
        /// 检测是否存在
        /// </summary>
        public static bool TryGetValue(int levelID, int wave, out ICRewardAttributeData data)
        {
            // Packs the pair the same way as the parser, so it finds the key stored at load time.
            // It returns false without logging when the key is absent.
            _tmpUnion.LevelID = levelID;
            _tmpUnion.Wave = wave;

            return Data.TryGetValue(_tmpUnion.UID, out data);
        }
    }
}
