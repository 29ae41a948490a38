/*
 * Loads shop goods from an XML stream: each child of the root is one row, read field by field into
 * a new instance and stored in Data under its GOODS_ID. Parsing also fills static side tables
 * (day-limited IDs, timed-sale IDs, and two index-aligned arrays pairing goods IDs with SDK
 * product IDs), which the static getters hand back. The currency amount is held as raw text until
 * the whole row is read, because CURRENCY_ITEM decides whether it is parsed as a real-money float
 * or a whole ulong. Instance methods then answer per-goods questions: sale time left, real-money
 * pricing and service-type goods.
 */
namespace Zenlebex.Sqs.Common.AttributeDatas
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using Zenlebex.Framework;
    using Zenlebex.Framework.Logging;
    using ItemTypeEnum = ItemType;

    public class ItemMallAttributeData : BaseData<uint, ItemMallAttributeData>
    {
        /// <summary>
        /// Currency item ID that marks a goods row as priced in real-world money; IsUsingRealCash
        /// compares CurrencyItem against it.
        /// </summary>
        private static readonly uint _realCashID = 20000014;
        public static readonly uint PvPIncTimesTickMallID = 31000024;
        public static readonly uint PvPRestCDTimeTickMallID = 31000023;
        public static readonly uint PvPRankChallengeTickMallID = 31000025;
        public static readonly uint WBChallengeTickMallID = 31000026;
        public static readonly uint InfTickMallID = 31000027;
        public static readonly uint EnergyMallID = 31000018;
        public static readonly uint CharBagMaxMallID = 31000019;
        public static readonly uint EquipBagMaxMallID = 31000020;
        public static readonly uint MaterialBagMallID = 31000021;
        public static readonly uint[] GoldMallID = new uint[] { 34000000, 34000001, 34000002, 34000003, 34000004 };

        /// <summary>
        /// FileParser fills this with the IDs of stored rows that have a sale window. This list and
        /// the next are static and are not cleared between parses.
        /// </summary>
        private static List<uint> _onTimeItems = new List<uint>();    // list of onTime items' key
        private static List<uint> _dayLimitedItem = new List<uint>();  // list of day limited items' key
        /// <summary>
        /// Both arrays are set together at the end of each parse from lists built in XML order, so
        /// entry i of one pairs with entry i of the other. Both stay null until a parse finishes.
        /// </summary>
        private static uint[] _cashItemIDs;
        private static string[] _productIDs;

        public enum CategoryType
        {
            None = 0,
            LuckySquare = 1,        // 福袋類 
            GamePoint = 2,          // 遊戲點數類
            MallPoint = 3,          // 商城點數類
            DiamondGaCha = 101,     // 彩鑽轉蛋類
            LotteryGaCha = 102,		// 奇颯轉蛋類
            FriendPointGacha = 103,	// 好友點數轉蛋類
            Last = 104              // end of list
        };


        /// <summary>
        /// 取得商品道具 ID ( xml 設定 )
        /// </summary>
        public uint ItemMallID { get; private set; }

        /// <summary>
        /// 道具在 bag 內的 ItemTypeID
        /// </summary>
        public uint ItemTypeID { get; private set; }

        /// <summary>
        /// 商品道具類型
        /// </summary>
        public uint Category { get; private set; }

        /// <summary>
        /// 顯示優先度
        /// </summary>
        public int Priority { get; private set; }

        /// <summary>
        /// 物品類型
        /// ItemType.Item
        /// ItemType.Equip
        /// ItemType.Char
        /// ItemType.ContentService
        /// </summary>
        public int ItemType { get; private set; }

        /// <summary>
        /// 道具數量
        /// </summary>
        public ulong ItemAmount { get; private set; }

        /// <summary>
        /// 金錢種類
        /// </summary>
        public uint CurrencyItem { get; private set; }

        /// <summary>
        /// 金錢數量
        /// </summary>
        public ulong CurrencyAmount { get; private set; }

        /// <summary>
        /// 真實世界貨幣數量
        /// </summary>
        public float RealWorldCurrencyAmount { get; private set; }

        /// <summary>
        /// 購買限制
        /// </summary>
        public int LimitedAmount { get; private set; }

        /// <summary>
        /// 商品名稱
        /// </summary>
        public string ItemName { get; private set; }

        /// <summary>
        /// 說明Tag: Comment  
        /// </summary>
        public string Comment { get; private set; }

        /// <summary>
        /// 熱門推薦
        /// </summary>
        public bool IsHot { get; private set; }

        /// <summary>
        /// 特賣
        /// </summary>
        public float OnSellRate { get; private set; }

        /// <summary>
        /// 隱藏ItemTypeID
        /// </summary>
        public bool IsHide { get; private set; }

        /// <summary>
        /// 圖示集合ID
        /// </summary>
        public string IconAtlas { get; private set; }

        /// <summary>
        /// 圖示集合內ID
        /// </summary>
        public string IconSprite { get; private set; }

        /// <summary>
        /// 上架時間
        /// </summary>
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// 下架時間
        /// </summary>
        public DateTime EndTime { get; private set; }

        /// <summary>
        /// 是否時間限制商品
        /// </summary>
        public bool IsOnTimeItem { get; private set; }

        /// <summary>
        ///  是否每天限購商品
        /// </summary>
        public bool IsDayLimitedItem { get; private set; }

        /// <summary>
        /// SDK產品ID
        /// </summary>
        public string ProductID { get; private set; }

        private char[] DelDateTime = { ' ', '/', ':' }; // 刪除符號 "年 月 日 時 分 秒"          


        /// <summary>
        /// Hands out the shared arrays themselves, not copies; both are null if FileParser has not
        /// completed.
        /// </summary>
        public static void GetCashItemList(out uint[] cashItems, out string[] productIDs)
        {
            cashItems = _cashItemIDs;
            productIDs = _productIDs;
        }
        /// <summary>
        /// 解析 xml 資料
        /// </summary>
        /// <param name="streamData"> 資料 </param>
        protected override void FileParser(System.IO.Stream streamData)
        {
            XmlDocument document = new XmlDocument();
            document.Load(streamData);
            XmlNode root = document.DocumentElement;

            List<uint> cashItemList = new List<uint>();
            List<string> productIDList = new List<string>();

            foreach (XmlNode node in root.ChildNodes)       //  每筆商品資料
            {
                ItemMallAttributeData data = new ItemMallAttributeData();
                // new DateTime() is DateTime.MinValue, which is used below as the marker for a
                // missing or unparsable sale time.
                data.StartTime = new DateTime();
                data.EndTime = new DateTime();                
                // Stays null if the row has no CURRENCY_AMOUNT; the Parse call after the loop then
                // throws and the load stops.
                string currencyAmountStr = null;
                foreach (XmlNode subNode in node.ChildNodes)
                {
                    if (subNode.Name == "GOODS_ID")
                    {
                        data.ItemMallID = uint.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "ITEM_ID")
                    {
                        data.ItemTypeID = uint.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "ITEM_NAME")
                    {
                        data.ItemName = subNode.InnerText;
                    }
                    else if (subNode.Name == "CATEGORY")
                    {
                        data.Category = uint.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "PRIORITY")
                    {
                        data.Priority = int.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "ITEM_TYPE")
                    {
                        data.ItemType = int.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "ITEM_AMOUNT")
                    {
                        data.ItemAmount = ulong.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "CURRENCY_ITEM")
                    {
                        data.CurrencyItem = uint.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "CURRENCY_AMOUNT")
                    {
                        currencyAmountStr = subNode.InnerText;
                    }
                    else if (subNode.Name == "LIMITED_PURCHASE")
                    {
                        // Any number other than 1 leaves the row not day-limited, and a
                        // non-numeric value makes int.Parse throw.
                        data.IsDayLimitedItem = (int.Parse(subNode.InnerText) == 1 ? true : false);
                    }
                    else if (subNode.Name == "LIMITED_AMOUNT")
                    {
                        data.LimitedAmount = int.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "COMMENT")
                    {
                        data.Comment = subNode.InnerText;
                    }
                    else if (subNode.Name == "IS_HOT")
                    {
                        // Only the exact text "1" counts as true; any other text, including
                        // "true", reads as false.
                        data.IsHot = (subNode.InnerText == "1" ? true : false);
                    }
                    else if (subNode.Name == "IS_SELL")
                    {
                        data.OnSellRate = float.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "HIDE_ITEM")
                    {
                        data.IsHide = (subNode.InnerText == "1" ? true : false);
                    }
                    else if (subNode.Name == "ICON_ATLAS")
                    {
                        data.IconAtlas = subNode.InnerText;
                    }
                    else if (subNode.Name == "ICON_SPRITE")
                    {
                        data.IconSprite = subNode.InnerText;
                    }
                    else if (subNode.Name == "SALE_START")
                    {
                        data.StartTime = StringToDateTime(subNode.InnerText);
                    }
                    else if (subNode.Name == "SALE_END")
                    {
                        data.EndTime = StringToDateTime(subNode.InnerText);
                    }
                    else if (subNode.Name == "PRODUCT_ID")
                    {
                        data.ProductID = subNode.InnerText;
                        // Uses ItemMallID as read so far, so GOODS_ID must come before PRODUCT_ID
                        // within the row or the pair is recorded with 0. The pair is recorded even
                        // if the row is later rejected as a duplicate or for a zero ID.
                        cashItemList.Add(data.ItemMallID);
                        productIDList.Add(data.ProductID);
                    }
                }

                // 金錢種類 : currencyAmountStr 變數接收原始文字資料
                // 20000014 : 著客幣( real_cash )
                if (data.IsUsingRealCash() == true)
                {
                    // Real-money prices keep their fraction, so they go into the float field and
                    // CurrencyAmount is zeroed. Every other currency is a whole count in
                    // CurrencyAmount with the float zeroed, so at most one of the two is non-zero.
                    data.RealWorldCurrencyAmount = float.Parse(currencyAmountStr);
                    data.CurrencyAmount = 0;
                }
                else
                {
                    // ulong.Parse throws on a decimal point or minus sign, so a fractional price
                    // is accepted only for the real-money currency.
                    data.CurrencyAmount = ulong.Parse(currencyAmountStr);
                    data.RealWorldCurrencyAmount = 0;
                }

                // 時間解析
                if (data.StartTime == new DateTime() || data.EndTime == new DateTime())
                {
                    // A window needs both ends. If either time is missing or failed to parse, both
                    // are reset to MinValue and the goods are not treated as timed.
                    data.IsOnTimeItem = false;
                    data.StartTime = new DateTime();
                    data.EndTime = new DateTime();
                }
                else
                {
                    data.IsOnTimeItem = true;                    
                }


                // 將商品加入 Item_Data
                if (data.ItemMallID > 0)
                {
                    // Day-limited IDs are recorded before the duplicate check, so a repeated
                    // GOODS_ID can appear here more than once even though only its first row is
                    // stored.
                    if (data.IsDayLimitedItem == true)
                    {
                        _dayLimitedItem.Add(data.ItemMallID);
                    }
                    // A row whose GOODS_ID is already in Data is logged and dropped, so the first
                    // row with that ID wins. The side-list entries made above still remain.
                    if (Data.ContainsKey(data.ItemMallID) == true)
                    {
                        CommonLogger.Error("[ItemMallAttributeData.FileParser]  already has item_type_id = " + data.ItemTypeID +
                                     " category = " + data.Category + "");
                    }
                    else
                    {                    
                        Data.Add(data.ItemMallID, data);
                        if (data.IsOnTimeItem == true)
                        {
                            _onTimeItems.Add(data.ItemMallID);
                        }
                    }
                }
            }
            // Replaces the previous arrays wholesale, so unlike the day-limited and timed lists
            // these reflect only the latest parse.
            _cashItemIDs = cashItemList.ToArray();
            _productIDs = productIDList.ToArray();
        }

        /// <summary>
        /// 取得每天限制的道具的 ItemMallID
        /// </summary>
        /// <returns>itemMallID 集合</returns>
        public static List<uint>.Enumerator GetDayLimitedItems()
        {
            // Returns an enumerator over the live list. Adding to the list, as another parse
            // would, makes a later MoveNext throw InvalidOperationException.
            return _dayLimitedItem.GetEnumerator();
        }

        /// <summary>
        /// 取得所有商品
        /// </summary>
        /// <returns>ItemMallAttributeData 集合</returns>
        public static Dictionary<uint, ItemMallAttributeData>.Enumerator GetItems()
        {
            // Enumerates the live Data dictionary, so Data must not change while the caller
            // iterates.
            return Data.GetEnumerator();
        }

        /// <summary>
        /// 取得剩餘時間
        /// </summary>
        /// <param name="now">現在時間</param>
        /// <returns>剩餘時間</returns>
        public TimeSpan GetRemainTime(DateTime now)
        {
            // The default TimeSpan is zero, and it is returned whenever now lies outside StartTime
            // to EndTime. For goods with no sale window both ends are MinValue, so the result is
            // zero for any ordinary now. Example: with now past StartTime and EndTime three hours
            // after now, the result is three hours.
            TimeSpan timespan = new TimeSpan();
            if (now >= StartTime && now <= EndTime) {
                timespan = EndTime - now;
            }
           return timespan;
        }
        public static bool TryGetItemMallAttribute(uint itemMallID, out ItemMallAttributeData data)
        {
            data = null;
            // On a miss, TryGetValue leaves data null and returns false.
            return Data.TryGetValue(itemMallID, out data);
        }

        /// <summary>
        /// True when the goods are priced in the real-money currency. FileParser calls this only
        /// after the row is fully read, so CurrencyItem is already set.
        /// </summary>
        public bool IsUsingRealCash()
        {
            return CurrencyItem == _realCashID;
        }

        public bool IsService()
        {
            // ItemType is cast to MallServieceEnum and checked against four service kinds. The
            // second check covers content-service goods by their ItemTypeID. Both arrays are built
            // again on each call.
            MallServieceEnum[] mall = new MallServieceEnum[] { MallServieceEnum.Energy, MallServieceEnum.CharBagSize, MallServieceEnum.EquipBagSize, MallServieceEnum.ItemBagSize };

            if (mall.Contains((MallServieceEnum)ItemType)) return true;
            if (ItemType == (int)ItemTypeEnum.ContentService)
            { 
                uint[] service = new uint[] { ItemAttributeData.WBIncPlayTimes, ItemAttributeData.ICIncPlayTimes, ItemAttributeData.PvPIncTimesTick, ItemAttributeData.PvPRestCDTimeTick };
                if (service.Contains(ItemTypeID))
                    return true;
            }
            return false;
        }

        private DateTime StringToDateTime(string timeStr)
        {
            // An empty time string and every later format failure log the same message and return
            // MinValue, which FileParser reads as no time set.
            if(timeStr.Length == 0) {
                CommonLogger.Error("[ItemMallAttributeData.StringToDateTime] wrong time_string format(" + timeStr + ")");
                return new DateTime();
            }
            // Splitting on space, slash and colon must give exactly six parts, in the order year,
            // month, day, hour, minute, second. A doubled separator adds an empty part and fails
            // the count check.
            string[] timeArr = timeStr.Split(DelDateTime);
            if (timeArr.Length != 6)
            {
                CommonLogger.Error("[ItemMallAttributeData.StringToDateTime] wrong time_string format(" + timeStr + ")");
                return new DateTime();
            }
            int year = 0; int month = 0; int day = 0; int hour = 0; int minute = 0; int second = 0;
            if (!int.TryParse(timeArr[0], out year))
            {
                CommonLogger.Error("[ItemMallAttributeData.StringToDateTime] wrong time_string format(" + timeStr + ")");
                return new DateTime();
            }
            if (!int.TryParse(timeArr[1], out month))
            {
                CommonLogger.Error("[ItemMallAttributeData.StringToDateTime] wrong time_string format(" + timeStr + ")");
                return new DateTime();
            }
            if (!int.TryParse(timeArr[2], out day))
            {
                CommonLogger.Error("[ItemMallAttributeData.StringToDateTime] wrong time_string format(" + timeStr + ")");
                return new DateTime();
            }
            if (!int.TryParse(timeArr[3], out hour))
            {
                CommonLogger.Error("[ItemMallAttributeData.StringToDateTime] wrong time_string format(" + timeStr + ")");
                return new DateTime();
            }
            if (!int.TryParse(timeArr[4], out minute))
            {
                CommonLogger.Error("[ItemMallAttributeData.StringToDateTime] wrong time_string format(" + timeStr + ")");
                return new DateTime();
            }
            if (!int.TryParse(timeArr[5], out second))
            {
                CommonLogger.Error("[ItemMallAttributeData.StringToDateTime] wrong time_string format(" + timeStr + ")");
                return new DateTime();
            }
            // The checks above only ensure each part is an integer. Out-of-range values such as a
            // month of 13 make the DateTime constructor throw ArgumentOutOfRangeException instead
            // of returning MinValue.
            return new DateTime(year, month, day, hour, minute, second);
        }
    }
}
