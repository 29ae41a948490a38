/*
 * Loads collision shape settings from XML into the shared Data table, keyed by collision type.
 * Each row starts from the constructor's defaults and overwrites the parameters and offsets it
 * names. A row is stored unless its type ended as 0.
 */
using System.Globalization;
using System.IO;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class CollisionAttributeData : BaseData<byte, CollisionAttributeData>
    {
        #region property
        public byte CollisionType
        {
            get;
            private set;
        }

        public float CollisionParam1
        {
            get;
            private set;
        }

        public float CollisionParam2
        {
            get;
            private set;
        }

        public float CollisionParam3
        {
            get;
            private set;
        }

        public float CollisionOffsetX
        {
            get;
            private set;
        }
        public float CollisionOffsetY
        {
            get;
            private set;
        }
        public float CollisionOffsetZ
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// These defaults apply to missing elements. CollisionType defaults to 1, so a row without
        /// COLLISION_TYPE is stored under key 1 without being checked against an existing entry
        /// there.
        /// </summary>
        public CollisionAttributeData()
        {
            CollisionType = 1;
            CollisionParam1 = 0.0f;
            CollisionParam2 = 0.0f;
            CollisionParam3 = 2.0f;
            CollisionOffsetX = 0.0f;
            CollisionOffsetY = 0.0f;
            CollisionOffsetZ = 0.0f;
        }

        protected override void FileParser(Stream streamData)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(streamData);
            XmlNode xRoot = xDoc.DocumentElement;
            // Each child of the root is one row. Its child elements are matched by exact name, and
            // unknown ones are ignored.
            foreach (XmlNode _node in xRoot.ChildNodes)
            {
                CollisionAttributeData tmpData = new CollisionAttributeData();
                foreach (XmlNode item in _node.ChildNodes)
                {
                    if (item.Name == "COLLISION_TYPE")
                    {
                        // byte.Parse accepts 0 to 255 and throws above that. A file value of 0
                        // also causes the row to be dropped.
                        byte _uid = byte.Parse(item.InnerText);
                        // On a duplicate, the type is set to 0 so the check below drops the row,
                        // and break stops reading its remaining elements. The first row with that
                        // type is kept.
                        if (Data.ContainsKey(_uid))
                        {
                            CommonLogger.Error("CollisionAttributeData have the same key. ID: " + _uid);
                            tmpData.CollisionType = 0;
                            break;
                        }
                        tmpData.CollisionType = _uid;
                    }
                    else if (item.Name == "COLLISION_PARAM_1")
                    {
                        // float.Parse reads the text with the invariant culture's decimal separator.
                        tmpData.CollisionParam1 = float.Parse(item.InnerText, CultureInfo.InvariantCulture);
                    }
                    else if (item.Name == "COLLISION_PARAM_2")
                    {
                        tmpData.CollisionParam2 = float.Parse(item.InnerText, CultureInfo.InvariantCulture);
                    }
                    else if (item.Name == "COLLISION_PARAM_3")
                    {
                        tmpData.CollisionParam3 = float.Parse(item.InnerText, CultureInfo.InvariantCulture);
                    }
                    else if (item.Name == "COLLISION_OFFECT_X")
                    {
                        // Like the other float fields, offsets parse with the invariant culture,
                        // so "0.5" is read the same under any system locale.
                        tmpData.CollisionOffsetX = float.Parse(item.InnerText, CultureInfo.InvariantCulture);
                    }
                    else if (item.Name == "COLLISION_OFFECT_Y")
                    {
                        tmpData.CollisionOffsetY = float.Parse(item.InnerText, CultureInfo.InvariantCulture);
                    }
                    else if (item.Name == "COLLISION_OFFECT_Z")
                    {
                        tmpData.CollisionOffsetZ = float.Parse(item.InnerText, CultureInfo.InvariantCulture);
                    }
                }
                // Type 0 marks a dropped row, so 0 can never be a key in Data.
                if (tmpData.CollisionType != 0)
                {
                    Data.Add(tmpData.CollisionType, tmpData);
                }
            }
        }
    }
}
