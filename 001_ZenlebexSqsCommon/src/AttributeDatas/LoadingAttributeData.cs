/*
 * Loads texture rows from XML into two views. Data holds every row under a sequential index, and a
 * static map groups distinct texture names by loading ID. GetPicNameList reads the grouped view,
 * so FileParser must run first.
 */
namespace Zenlebex.Sqs.Common.AttributeDatas
{
    using System.Collections.Generic;
    using System.Xml;
    using Zenlebex.Framework;
    using Zenlebex.Framework.Logging;


    public class LoadingAttributeData : BaseData<uint, LoadingAttributeData>
    {
        /// <summary>
        /// PictureList (貼圖名稱列表)
        /// </summary>
        private static Dictionary<uint, List<string>> _picsName = new Dictionary<uint, List<string>>();

        /// <summary>
        /// 取得資料編號ID
        /// </summary>
        public uint DataIndex { get; private set; }

        /// <summary>
        /// 取得編號 ID 
        /// </summary>
        public uint LoadingID { get; private set; }

        /// <summary>
        /// 取得圖片名稱
        /// </summary>
        public string TextureName { get; private set; }

        /// <summary>
        /// 解析 XML 資料
        /// </summary>
        /// <param name="streamData">XML資料</param>
        protected override void FileParser(System.IO.Stream streamData)
        {
            XmlDocument document = new XmlDocument();
            document.Load(streamData);
            XmlNode root = document.DocumentElement;

            uint dataCounter = 0;
            foreach (XmlNode node in root.ChildNodes)
            {
                LoadingAttributeData data = new LoadingAttributeData();
                foreach (XmlNode subNode in node.ChildNodes)
                {
                    if (subNode.Name == "ID")
                    {
                        uint key = uint.Parse(subNode.InnerText);
                        data.LoadingID = key;
                    }
                    else if (subNode.Name == "TEXTURE_NAME")
                    {
                        data.TextureName = subNode.InnerText;
                    }
                }

                // Only a row with a positive ID and a non-empty texture joins the grouped map. A
                // row failing this test is logged but is still stored in Data below.
                if (data.LoadingID > 0 && string.IsNullOrEmpty(data.TextureName) == false) 
                {
                    if (_picsName.ContainsKey(data.LoadingID))
                    {
                        // Names within one ID stay distinct, and a repeat is logged and skipped.
                        // Example: rows (3, A), (3, B), (3, A) give [A, B] for ID 3, while Data
                        // still receives all three rows at indexes 0, 1 and 2.
                        if (!_picsName[data.LoadingID].Contains(data.TextureName))
                        {
                            _picsName[data.LoadingID].Add(data.TextureName);

                        }
                        else
                        {
                            CommonLogger.Error("LoadingAttributeData have the same key. TextureName: " + data.TextureName);
                        }

                    }
                    else
                    {
                        _picsName.Add(data.LoadingID, new List<string>());
                        _picsName[data.LoadingID].Add(data.TextureName);
                    }
                }
                else
                {
                    CommonLogger.Error("LoadingAttributeData LoadingID <= 0 or  data.TextureName is empty.");
                }

                // Keys come from a counter that restarts at 0 on every call, not from the XML ID,
                // so several rows may share a LoadingID. DataIndex is set after Add, but the
                // stored object is the same reference, so it still gets the value.
                Data.Add(dataCounter, data);
                data.DataIndex = dataCounter;
                dataCounter++;
            }
        }

        /// <summary>
        /// 取得貼圖名稱
        /// </summary>
        /// <param name="loadingID">loading編號ID</param>
        /// <returns>貼圖名稱集合</returns>
        public static List<string> GetPicNameList(uint loadingID)
        {
            List<string> _picNameList;
            if (_picsName.TryGetValue(loadingID, out _picNameList))
            {
                // Returns the live list, so changes made by the caller alter the shared map. An
                // unknown ID gives null.
                return _picNameList;
            }

            return null;
        }
    }
}
