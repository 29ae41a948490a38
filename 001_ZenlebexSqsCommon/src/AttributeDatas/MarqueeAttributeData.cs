/*
 * Parses marquee-message rows from an XML stream into the shared Data table, keyed by
 * MarqueeTypes. GetMarqueeMessage then uses a row's Description as a String.Format template to
 * build the broadcast text. FileParser must have filled Data before GetMarqueeMessage is called,
 * because that method indexes Data directly and throws KeyNotFoundException for a type with no
 * row.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

using System;
using System.IO;
using System.Xml;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// 跑馬燈AttributeData
    /// </summary>
    public class MarqueeAttributeData : BaseData<MarqueeTypes, MarqueeAttributeData>
    {
        /// <summary>
        /// 跑馬燈ID
        /// </summary>
        public MarqueeTypes MarqueeID { get; private set; }
        /// <summary>
        /// 訊息顯示優先度
        /// 數字越大越先撥，相同優先度比較先後順序
        /// </summary>
        public Int32 Priority { get; private set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; private set; }

        protected override void FileParser(Stream streamData)
        {
            // 將資料展開為XML
            var doc = new XmlDocument();
            doc.Load(streamData);

            // 取得Root Node
            var rootNode = doc.DocumentElement;

            // 逐列處理
            foreach (XmlNode dataNode in rootNode.ChildNodes)
            {
                // 新增一筆資料
                var newData = new MarqueeAttributeData();


                foreach (XmlNode subNode in dataNode.ChildNodes)
                {
                    if (subNode.Name == "MARQUEE_ID")
                    {
                        // Enum.Parse matches the element text against MarqueeTypes member names or
                        // numeric text, case-sensitively. It throws on anything else, which stops
                        // the whole load.
                        MarqueeTypes pkeyMarqueeID = (MarqueeTypes)Enum.Parse(typeof(MarqueeTypes), subNode.InnerText);

                        // A repeated ID is logged and not assigned, so the row keeps its default
                        // enum value, and the None check below decides whether it is stored.
                        if (Data.ContainsKey(pkeyMarqueeID))
                        {
                            CommonLogger.Error("BulletAttributeData have the same key. ID: " + pkeyMarqueeID);
                        }
                        else
                        {
                            newData.MarqueeID = pkeyMarqueeID;
                        }
                    }
                    else if (subNode.Name == "PRIORITY")
                    {
                        newData.Priority = Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "DESCRIPTION")
                    {
                        newData.Description = subNode.InnerText;
                    }
                }

                // 加入新的資料行
                if (newData.MarqueeID != MarqueeTypes.None)
                    Data.Add(newData.MarqueeID, newData);
            }
        }

        /// <summary>
        /// Each case fills a fixed number of placeholders from param. Mission and Boss take two;
        /// Item, Equip, Character, Strengthen and Evolution take three; Event takes one; the two
        /// maintenance types take none. Passing fewer arguments throws IndexOutOfRangeException,
        /// and extra ones are ignored. Example: Mission with the template "{0} cleared {1}" and
        /// param ("A", "B") gives "A cleared B".
        /// </summary>
        public static string GetMarqueeMessage(MarqueeTypes type, params string[] param)
        {
            // Any type without a case, such as MarqueeTypes.None, returns this empty string.
            string strData = "";

            switch (type)
            {
                case MarqueeTypes.Mission:
                    // String.Format throws FormatException if the template references a higher
                    // index than the arguments passed here, such as {2} in the Mission row.
                    strData = String.Format(Data[MarqueeTypes.Mission].Description, param[0], param[1]);
                    break;

                case MarqueeTypes.Item:
                    strData = String.Format(Data[MarqueeTypes.Item].Description, param[0], param[1], param[2]);
                    break;

                case MarqueeTypes.Equip:
                    strData = String.Format(Data[MarqueeTypes.Equip].Description, param[0], param[1], param[2]);
                    break;

                case MarqueeTypes.Character:
                    strData = String.Format(Data[MarqueeTypes.Character].Description, param[0], param[1], param[2]);
                    break;

                case MarqueeTypes.Strengthen:
                    strData = String.Format(Data[MarqueeTypes.Strengthen].Description, param[0], param[1], param[2]);
                    break;

                case MarqueeTypes.Evolution:
                    strData = String.Format(Data[MarqueeTypes.Evolution].Description, param[0], param[1], param[2]);
                    break;

                case MarqueeTypes.Boss:
                    strData = String.Format(Data[MarqueeTypes.Boss].Description, param[0], param[1]);
                    break;

                case MarqueeTypes.Event:
                    strData = String.Format(Data[MarqueeTypes.Event].Description, param[0]);
                    break;

                case MarqueeTypes.RegularMaintenance:
                    // Maintenance templates are returned unformatted, so any braces in them appear
                    // literally.
                    strData = Data[MarqueeTypes.RegularMaintenance].Description;
                    break;

                case MarqueeTypes.EmergencyMaintenance:
                    strData = Data[MarqueeTypes.EmergencyMaintenance].Description;
                    break;
            }

            return strData;
        }
    }
}
