/*
 * Loads NPC friend rows from an XML stream into the shared Data table keyed by UID, and offers a
 * lookup by that key. FileParser reads each child element of the root as one row and copies the
 * PRIORITY, UID, DISPLAY_NAME and LEVEL elements into a new instance. Other element names are
 * ignored, and Int32.Parse and UInt32.Parse throw on text that is not a number.
 */
using System;
using Zenlebex.Framework;

namespace Zenlebex.Sqs.Common.AttributeDatas {
    public class NpcFriendsAttributeData : BaseData<uint, NpcFriendsAttributeData>
    {
        private static readonly uint NumDigitPlace = (uint)Math.Pow(10, 2);

        public int Priority { get; private set; }
        public uint UID { get; private set; }
        public string DisplayName { get; private set; }
        public int Level { get; private set; }

        protected override void FileParser(System.IO.Stream streamData)
        {
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            xml.Load(streamData);
            System.Xml.XmlNode root = xml.DocumentElement;
            foreach (System.Xml.XmlNode node in root.ChildNodes)
            {
                NpcFriendsAttributeData data = new NpcFriendsAttributeData();

                foreach (System.Xml.XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name == "PRIORITY")
                    {
                        data.Priority = Int32.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "UID")
                    {
                        data.UID = UInt32.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "DISPLAY_NAME")
                    {
                        data.DisplayName = childNode.InnerText;
                    }
                    else if (childNode.Name == "LEVEL")
                    {
                        data.Level = Int32.Parse(childNode.InnerText);
                    }

                }

                // A row without a UID element is stored under key 0. Rows are added in document
                // order with no duplicate check before the add.
                Data.Add(data.UID, data);
            }
        }

        /// <summary>
        /// Returns false when FileParser loaded no row with this UID, so the data must be loaded
        /// before lookups.
        /// </summary>
        public static bool TryGetValue(uint uid, out NpcFriendsAttributeData data)
        {
            return Data.TryGetValue(uid, out data);
        }
    }
}
