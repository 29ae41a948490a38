/*
 * Loads system parameter rows from XML into the static Data table, keyed by Type; each row carries
 * up to ten integer parameters. The row whose Type is 33 (VersionIndex) is handled differently:
 * its Parameter1 text is kept whole in ApplicationVersion and stored as the integer formed by its
 * digits. TryGetParameterAttribute is the lookup, and it logs any miss.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using System;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// 系統數據
    /// </summary>
    public class ParameterAttributeData : BaseData<UInt32, ParameterAttributeData>
    {
        /// <summary>
        /// Set as a side effect of parsing the version row; it stays null until that row is read.
        /// </summary>
        public static string ApplicationVersion { get; set; }

        /// <summary>
        /// 成員的欄位
        /// </summary>
        public const Int32 MemberDefaultDataIndex = 3;
        /// <summary>
        /// 自動恢復設定
        /// </summary>
        public const Int32 AutoRecoverySettingIndex = 31;
        /// <summary>
        /// 版版號
        /// </summary>
        public const Int32 VersionIndex = 33;

        /// <summary>
        /// 0 means no usable key, and rows left at 0 are not stored.
        /// </summary>
        public UInt32 TypeID { get; private set; }
        public Int32 Parameter1 { get; private set; }
        public Int32 Parameter2 { get; private set; }
        public Int32 Parameter3 { get; private set; }
        public Int32 Parameter4 { get; private set; }
        public Int32 Parameter5 { get; private set; }
        public Int32 Parameter6 { get; private set; }
        public Int32 Parameter7 { get; private set; }
        public Int32 Parameter8 { get; private set; }
        public Int32 Parameter9 { get; private set; }
        public Int32 Parameter10 { get; private set; }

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
                var newData = new ParameterAttributeData();

                foreach (XmlNode subNode in dataNode.ChildNodes)
                {
                    // Type has to come before Parameter1 inside a row, because the version check
                    // reads TypeID at the moment Parameter1 is parsed. If Type comes later,
                    // Parameter1 is parsed as a plain integer, and a version text such as 1.2.3
                    // throws.
                    if (subNode.Name == "Type")
                    {
                        UInt32 pkeyTypeID = UInt32.Parse(subNode.InnerText);

                        // A repeated Type is logged and TypeID stays 0, so the row is dropped by
                        // the TypeID > 0 check and its Parameter1 is not treated as a version.
                        if (Data.ContainsKey(pkeyTypeID))
                        {
                            CommonLogger.Error("ParameterAttributeData have the same key. typeid: " + pkeyTypeID);
                        }
                        else
                        {
                            newData.TypeID = pkeyTypeID;
                        }
                    }
                    else if (subNode.Name == "Parameter1")
                    {
                        // 若為Application Version則要多處理
                        newData.Parameter1 = newData.TypeID == VersionIndex ? HandleApplicationVersion(subNode.InnerText) : Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "Parameter2")
                    {
                        newData.Parameter2 = Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "Parameter3")
                    {
                        newData.Parameter3 = Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "Parameter4")
                    {
                        newData.Parameter4 = Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "Parameter5")
                    {
                        newData.Parameter5 = Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "Parameter6")
                    {
                        newData.Parameter6 = Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "Parameter7")
                    {
                        newData.Parameter7 = Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "Parameter8")
                    {
                        newData.Parameter8 = Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "Parameter9")
                    {
                        newData.Parameter9 = Int32.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "Parameter10")
                    {
                        newData.Parameter10 = Int32.Parse(subNode.InnerText);
                    }
                }

                // 加入新的資料行
                if (newData.TypeID > 0)
                    Data.Add(newData.TypeID, newData);
            }
        }


        /// <summary>
        /// 以指定的typeid取得ParameterAttributeData
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool TryGetParameterAttribute(UInt32 typeID, out ParameterAttributeData data)
        {
            data = null;

            // A miss is logged at error level before returning false, even when the caller only
            // wants to test for presence.
            if (!Data.TryGetValue(typeID, out data))
            {
                CommonLogger.Error("[ParameterAttributeData.TryGetParameterAttribute] cannot found id = " + typeID);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the raw text in ApplicationVersion before parsing, so the property keeps it even
        /// if the parse throws. Every non-digit is removed and the rest is read as one number:
        /// "1.2.3" gives 123 and "1.10.0" gives 1100. Text with no digits throws FormatException,
        /// and more than ten digits can overflow Int32.
        /// </summary>
        private Int32 HandleApplicationVersion(string data)
        {
            CommonLogger.Debug("ParameterAttributeData Get Application Version=" + data);
            ApplicationVersion = data;
            return Int32.Parse(Regex.Replace(ApplicationVersion, @"[^0-9]", String.Empty));
        }
    }
}
