/*
 * Reads evolution requirement records from XML into Data under a 64-bit key that packs EvoID and
 * Quality together through an explicit-layout struct. Material slots are built from numbered
 * StuffN and QuantityN tags, padding the list so each number maps to a list position. Two lookups
 * are offered: one by the already-packed key and one by the (evoID, quality) pair, which is packed
 * the same way the parser packs it. Both the parser and the pair lookup write into one shared
 * static scratch struct.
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
    /// One material requirement: an item type and how many are needed. ToString prints them as
    /// "(id,qty)".
    /// </summary>
    public class EvolutionStuff
    {
        public uint ItemTypeID;
        public int Quantity;
        public override string ToString()
        {
            return "(" + ItemTypeID + "," + Quantity + ")";
        }
    }

    /// <summary>
    /// 进化属性数据类
    /// </summary>
    public class EvolutionAttributeData : BaseData<ulong, EvolutionAttributeData>
    {
        /// <summary>
        /// 进化索引
        /// </summary>
        public int EvoID { get; private set; }
        /// <summary>
        /// 品质
        /// </summary>
        public int Quality { get; private set; }
        /// <summary>
        /// VIP等级
        /// </summary>
        public int VIPLv { get; private set; }
        /// <summary>
        /// 角色等级
        /// </summary>
        public int CharLv { get; private set; }
        /// <summary>
        /// 升级等级
        /// </summary>
        public int UpgradeLv { get; private set; }
        /// <summary>
        /// 金币个数
        /// </summary>
        public ulong Money { get; private set; }

        /// <summary>
        /// 进化材料
        /// </summary>
        public List<EvolutionStuff> Stuffs { get; private set; }

        /// <summary>
        /// EvoID occupies bytes 0–3 and Quality occupies bytes 4–7, overlapping the 8 bytes of UID,
        /// so reading UID yields both numbers as one key. On a little-endian machine, EvoID 3 with
        /// Quality 2 gives UID = 2 × 2^32 + 3 = 8589934595.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct UIDUnion
        {
            [FieldOffset(0)]
            public int EvoID;
            [FieldOffset(4)]
            public int Quality;

            [FieldOffset(0)]
            public ulong UID;
        }


        protected override void FileParser(Stream streamData)
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(streamData);
            XmlNode root = xd.DocumentElement;

            foreach (XmlNode node in root.ChildNodes)
            {
                EvolutionAttributeData data = new EvolutionAttributeData();
                // The list has to exist before any StuffN or QuantityN tag indexes into it.
                data.Stuffs = new List<EvolutionStuff>();

                foreach (XmlNode cnode in node.ChildNodes)
                {
                    if (cnode.Name == "EvoID")
                    {
                        data.EvoID = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "Quality")
                    {
                        data.Quality = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "CharLV")
                    {
                        data.CharLv = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "UpgradeLV")
                    {
                        data.UpgradeLv = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "Money")
                    {
                        // The text is parsed as uint, so Money must fit in 0..4294967295 even
                        // though the property is ulong.
                        data.Money = uint.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name.Contains("Stuff"))
                    {
                        uint type_id = uint.Parse(cnode.InnerText);
                        if (type_id > 0)
                        {
                            int index = int.Parse(cnode.Name.Replace("Stuff", "")) - 1;
                            // The list is padded with empty entries up to the slot, so Stuff and
                            // Quantity tags can appear in any order. Skipped slots stay as entries
                            // with ItemTypeID 0 and Quantity 0.
                            while (data.Stuffs.Count <= index)
                            {
                                data.Stuffs.Add(new EvolutionStuff());
                            }
                            data.Stuffs[index].ItemTypeID = type_id;
                        }
                    }
                    else if (cnode.Name.Contains("Quantity"))
                    {
                        int num = int.Parse(cnode.InnerText);
                        // Quantities of 0 or less are skipped, and the slot's Quantity stays 0.
                        if (num > 0)
                        {
                            int index = int.Parse(cnode.Name.Replace("Quantity", "")) - 1;
                            while (data.Stuffs.Count <= index)
                            {
                                data.Stuffs.Add(new EvolutionStuff());
                            }
                            data.Stuffs[index].Quantity = num;
                        }
                    }
                }
                // The key is built only after every tag of the record has been read, so the order
                // of the EvoID and Quality tags does not matter. A record missing both tags gets
                // key 0.
                _tmpUnion.EvoID = data.EvoID;
                _tmpUnion.Quality = data.Quality;

                // When two records share a key, the first one is kept and each later one is logged
                // and discarded.
                if (!Data.ContainsKey(_tmpUnion.UID))
                {
                    Data.Add(_tmpUnion.UID, data);
                }
                else
                {
                    CommonLogger.Error("EvolutionAttributeData have the same key. Quality: " + _tmpUnion.Quality + " EvoID: " + _tmpUnion.EvoID);
                }
            }
        }

        /// <summary>
        /// Shared scratch struct that turns an (EvoID, Quality) pair into a key. Every use
        /// overwrites both halves before reading UID.
        /// </summary>
        private static UIDUnion _tmpUnion = new UIDUnion();

        /// <summary>
        /// 检测是否存在
        /// </summary>
        public static bool TryGetValue(ulong uid, out EvolutionAttributeData data)
        {
            // Expects a key already packed in the same layout as UIDUnion.UID.
            return Data.TryGetValue(uid, out data);
        }

        /// <summary>
        /// 检测是否存在
        /// </summary>
        public static bool TryGetValue(int evoID, int quality, out EvolutionAttributeData data)
        {
            // Packs the pair exactly as the parser does, so the key matches the one stored at load
            // time.
            _tmpUnion.EvoID = evoID;
            _tmpUnion.Quality = quality;

            return Data.TryGetValue(_tmpUnion.UID, out data);
        }
    }
}
