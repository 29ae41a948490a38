/*
 * Loads forbidden-word rows from an XML stream into the keyed Data table and also into one static
 * list of distinct word strings. Each child of the root element is a row: its ID child becomes the
 * key and its FORBIDDENWORDS child becomes the text. GetWords then hands out that shared list.
 */
namespace Zenlebex.Sqs.Common.AttributeDatas
{
    using Zenlebex.Framework;
    using Zenlebex.Framework.Logging;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// 關鍵字資料封裝
    /// </summary>
    public class ForbiddenWordAttributeData : BaseData<uint, ForbiddenWordAttributeData>
    {
        /// <summary>
        /// This list is shared by every instance and is never cleared here, so each FileParser call
        /// adds to it. It holds each word text once, in first-seen order, including words from rows
        /// whose ID was rejected.
        /// </summary>
        private static List<string> _wordTable = new List<string>();

        /// <summary>
        /// 取得關鍵字ID
        /// </summary>
        public uint WordID { get; private set; }

        /// <summary>
        /// 取得關鍵字內容
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// 解析 XML 資料並存入 Data 中
        /// </summary>
        /// <param name="streamData">XML資料</param>
        protected override void FileParser(System.IO.Stream streamData)
        {
            XmlDocument document = new XmlDocument();
            document.Load(streamData);
            XmlNode root = document.DocumentElement;

            foreach (XmlNode node in root.ChildNodes)
            {
                ForbiddenWordAttributeData data = new ForbiddenWordAttributeData();
                bool hasKey = false;

                foreach (XmlNode subNode in node.ChildNodes)
                {
                    if (subNode.Name == "ID")
                    {
                        // uint.Parse throws on an empty, negative or non-numeric ID, which ends
                        // the whole load instead of skipping the row.
                        uint key = uint.Parse(subNode.InnerText);
                        if (Data.ContainsKey(key))
                        {
                            // On a repeated ID, WordID stays 0 and the row is not added. A row
                            // with no ID is not added either.
                            CommonLogger.Error("ForbiddenWordAttributeData have the same key. wordID: " + key);
                        }
                        else
                        {
                            data.WordID = key;
                            hasKey = true;
                        }
                    }
                    else if (subNode.Name == "FORBIDDENWORDS")
                    {
                        data.Description = subNode.InnerText;
                        // List.Contains is a linear scan, so building the table costs time that
                        // grows with the square of the number of distinct words.
                        if (!_wordTable.Contains(data.Description))
                        {
                            _wordTable.Add(data.Description);
                        }
                    }
                }
                if (hasKey)
                {
                    Data.Add(data.WordID, data);
                }
            }
        }

        /// <summary>
        /// 取得文字表格
        /// </summary>
        /// <returns>字串集合</returns>
        public static List<string> GetWords()
        {
            if (_wordTable.Count > 0)
            {
                // Returns the live shared list, not a copy, so a caller that changes it changes
                // what every later caller sees. An empty table gives null instead.
                return _wordTable;
            }

            return null;
        }
    }
}
