/*
 * Reads item definitions from XML into Data, keyed by item type ID, and holds fixed IDs for
 * particular items. While loading, it also copies the price of one specific item into
 * RandomBuffPrice and collects the IDs of every BuffItem-category item. The static helpers use
 * that loaded state to sort items into the bag, draw a random buff item, and look up records or
 * categories. RandBuffItem can return an item only after a load that found at least one
 * BuffItem-category item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// 道具数据类
    /// </summary>
    public class ItemAttributeData : BaseData<uint, ItemAttributeData>
    {
        /// <summary>
        /// 通关券ID
        /// </summary>
        public static readonly uint PassLevelTicketID = 20001000;
        /// <summary>
        /// GamePointID, MallPointID, FriendPointID and EnergyID are the four IDs that
        /// BeClassifiedToItemBag keeps out of the bag even when their category would allow it.
        /// </summary>
        public static readonly uint GamePointID = 20000000;
        public static readonly uint MallPointID = 20000001;
        public static readonly uint FriendPointID = 20000005;
        public static readonly uint EnergyID = 20000006;
        public static readonly uint EggTicketID = 20000007;
        public static readonly uint HighEggTicketID = 20000008;
        public static readonly uint PvPIncTimesTick = 20000003;
        public static readonly uint PvPRestCDTimeTick = 20000002;
        public static readonly uint PvPRankChallengeTick = 20000004;

        /// <summary>
        /// 使用技能BUFF的ID
        /// </summary>
        public static readonly uint AutoUseSkillID = 20001009;

        /// <summary>
        /// 每个角色背包中装备数量
        /// </summary>
        public static readonly uint CharBagCount = 20000009;

        /// <summary>
        /// 角色装备栏中装备数量
        /// </summary>
        public static readonly uint EquipBagCount = 20000010;

        /// <summary>
        /// 背包中材料数量
        /// </summary>
        public static readonly uint MaterialBagCount = 20000011;

        /// <summary>
        /// 购买WB次数
        /// </summary>
        public static readonly uint WBIncPlayTimes = 20000012;

        /// <summary>
        /// 购买IC次数
        /// </summary>
        public static readonly uint ICIncPlayTimes = 20000013;

        /// <summary>
        /// 自动技能BUFF价格
        /// </summary>
        public static readonly ulong AutoSkillBuffPrice = 500;

        /// <summary>
        /// This list is null until the first parse and is rebuilt from scratch on every parse.
        /// </summary>
        private static List<uint> _buffItems;

        /// <summary>
        /// When the item with this ID is loaded, its Price replaces RandomBuffPrice. If it never
        /// appears, RandomBuffPrice keeps its starting value of 1000.
        /// </summary>
        private static readonly uint RandomBuffItemID = 20001003;

        /// <summary>
        /// 随机BUFF价格
        /// </summary>
        public static ulong RandomBuffPrice = 1000;

        /// <summary>
        /// Only records whose ID ends above 0 are stored. A duplicate ID leaves this at 0.
        /// </summary>
        public uint ItemTypeID { get; private set; }

        /// <summary>
        /// 道具名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 道具增益提示
        /// </summary>
        public string Comment { get; private set; }

        /// <summary>
        /// 材料合成提示
        /// </summary>
        public string StuffTip { get; private set; }

        /// <summary>
        /// 道具等级
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// 道具品质
        /// </summary>
        public int Quality { get; private set; }

        /// <summary>
        /// 道具分类
        /// </summary>
        public int Category { get; private set; }

        /// <summary>
        /// 道具最高装配数
        /// </summary>
        public int MaxStack { get; private set; }

        /// <summary>
        /// 道具模型名
        /// </summary>
        public string Model { get; private set; }

        /// <summary>
        /// 道具打击特效
        /// </summary>
        public string HitEffect { get; private set; }

        /// <summary>
        /// 道具图标原字符串名
        /// </summary>
        public string IconAtlas { get; private set; }

        /// <summary>
        /// 道具图标名
        /// </summary>
        public string IconSprite { get; private set; }

        /// <summary>
        /// 出售添付
        /// </summary>
        public ulong Price { get; private set; }

        /// <summary>
        /// 作用BUFFID
        /// </summary>
        public int BuffID { get; private set; }

        /// <summary>
        /// 使用CD时间
        /// </summary>
        public int CDTime { get; private set; }

        /// <summary>
        /// 累积的经验值
        /// </summary>
        public ulong EXP { get; private set; }



        protected override void FileParser(Stream streamData)
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(streamData);
            XmlNode root = xd.DocumentElement;
            // A new list on each call, so a repeated load does not keep buff IDs from an earlier
            // one.
            _buffItems = new List<uint>();

            foreach (XmlNode node in root.ChildNodes)
            {
                ItemAttributeData data = new ItemAttributeData();
                // Records without a MAX_STACK tag end with MaxStack 0.
                data.MaxStack = 0;

                foreach (XmlNode cnode in node.ChildNodes)
                {
                    if (cnode.Name == "ID")
                    {
                        uint key = uint.Parse(cnode.InnerText);
                        if (Data.ContainsKey(key))
                        {
                            // The duplicate is only logged here. ItemTypeID stays 0, the other
                            // tags are still read, and the record is dropped by the check below.
                            CommonLogger.Error("ItemAttributeData have the same key. itemIndex: " + key);
                        }
                        else
                        {
                            data.ItemTypeID = key;
                        }
                    }
                    else if (cnode.Name == "MAX_STACK")
                    {
                        data.MaxStack = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "NAME")
                    {
                        data.Name = cnode.InnerText;
                    }
                    else if (cnode.Name == "COMMENT")
                    {
                        data.Comment = cnode.InnerText;
                    }
                    else if (cnode.Name == "StuffTip")
                    {
                        // Tag matching is case-sensitive, so the mixed-case names "StuffTip",
                        // "Price" and "Buff_ID" must appear exactly as written.
                        data.StuffTip = cnode.InnerText;
                    }
                    else if (cnode.Name == "LEVEL")
                    {
                        data.Level = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "QUALITY")
                    {
                        data.Quality = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "CATEGORY")
                    {
                        data.Category = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "MODEL")
                    {
                        data.Model = cnode.InnerText;
                    }
                    else if (cnode.Name == "HIT_EFFECT")
                    {
                        data.HitEffect = cnode.InnerText;
                    }
                    else if (cnode.Name == "ICON_ATLAS")
                    {
                        data.IconAtlas = cnode.InnerText;
                    }
                    else if (cnode.Name == "ICON_SPRITE")
                    {
                        data.IconSprite = cnode.InnerText;
                    }
                    else if (cnode.Name == "Price")
                    {
                        data.Price = ulong.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "Buff_ID")
                    {
                        data.BuffID = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "CD_TIME")
                    {
                        data.CDTime = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "EXP")
                    {
                        data.EXP = ulong.Parse(cnode.InnerText);
                    }
                }

                if (data.ItemTypeID > 0)
                {
                    // This runs only for records that get stored. Because duplicates are dropped,
                    // the first record with this ID sets the price.
                    if (data.ItemTypeID == RandomBuffItemID)
                    {
                        RandomBuffPrice = data.Price;
                    }
                    Data.Add(data.ItemTypeID, data);

                    // Only items stored in Data are added, so RandBuffItem can return only IDs
                    // that can be looked up.
                    if (data.Category == (int)ItemType.BuffItem)
                    {
                        _buffItems.Add(data.ItemTypeID);
                    }
                }
            }
        }



        /// <summary>
        /// 是否属于道具
        /// </summary>
        public static bool HasItemType(int itemType)
        {
            // Returns true for 0 up to ItemType.Last - 1. Last itself and negative values are
            // rejected.
            if (itemType > -1 && itemType < (int)ItemType.Last)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否为背包道具
        /// </summary>
        public static bool BeClassifiedToItemBag(uint itemTypeID)
        {
            // Returns false for unknown IDs and for every category except Item and Materials.
            // Items in those two categories return true unless they are one of the four point or
            // energy IDs. For example, EnergyID with category Item returns false.
            ItemAttributeData data = null;
            Data.TryGetValue(itemTypeID, out data);
            if (data != null)
            {
                switch ((ItemType)data.Category)
                {
                    case ItemType.Item:
                    case ItemType.Materials:
                        {
                            if (itemTypeID == GamePointID || itemTypeID == MallPointID
                                || itemTypeID == FriendPointID || itemTypeID == EnergyID)
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    default:
                        {
                            return false;
                        }
                }
            }

            return false;
        }

        /// <summary>
        /// 物品唯一ID是否存在
        /// </summary>
        public static bool HasItem(uint itemIndex)
        {
            // True only for IDs stored during loading, which are always above 0.
            return Data.ContainsKey(itemIndex);
        }

        /// <summary>
        /// One generator is created at type initialization and shared by every call to
        /// RandBuffItem.
        /// </summary>
        private static Random RandInst = new Random();

        /// <summary>
        /// 随机获取一个BUFF道具
        /// </summary>
        public static bool RandBuffItem(ref uint itemID)
        {
            // Returns false before any load, or when no BuffItem-category item was loaded. In
            // those cases itemID keeps its incoming value.
            if (null == _buffItems || _buffItems.Count == 0)
            {
                return false;
            }

            // The upper bound of Next is exclusive, so index runs from 0 to Count − 1. With 4 buff
            // items, each is picked with chance 1/4.
            int index = RandInst.Next(0, _buffItems.Count);
            itemID = _buffItems[index];
            return true;
        }

        /// <summary>
        /// 获取物品属性
        /// </summary>
        public static ItemAttributeData GetItemAttribute(uint itemTypeID)
        {
            ItemAttributeData iad = null;

            // Unknown IDs return null and write only a debug-level log line, so callers must check
            // for null.
            Data.TryGetValue(itemTypeID, out iad);
            if (iad == null)
            {
                CommonLogger.Debug("[ItemAttributeData.GetItemAttribute]cannot found item. type_id = " + itemTypeID);
            }

            return iad;
        }

        /// <summary>
        /// 获取物品类别
        /// </summary>
        public static ItemType GetItemCategory(uint itemID)
        {
            // Returns ItemType.None for unknown IDs. For known IDs it casts the stored integer
            // Category directly, so a number with no ItemType member comes back as is.
            ItemAttributeData data;
            bool isHasItem = Data.TryGetValue(itemID, out data);
            if (false == isHasItem)
            {
                return ItemType.None;
            }

            return (ItemType)data.Category;
        }
    }
}
