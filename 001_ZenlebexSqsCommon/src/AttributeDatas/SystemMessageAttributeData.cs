/*
 * Loads system message rows from XML and keys each by a UID built from its SYSTEM_ID and
 * MESSAGE_ID, so callers look a message up by that combined number. The key is computed after all
 * of a row's elements are read, so their order within the row does not matter.
 */
using System;
using System.Xml;
using Zenlebex.Framework;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class SystemMessageAttributeData : BaseData<uint, SystemMessageAttributeData>
    {
        /// <summary>
        /// Equals 100, the multiplier that places SystemID above the last two decimal digits of the
        /// key.
        /// </summary>
        private static readonly uint NumDigitPlace = (uint)Math.Pow(10, 2);

        public uint UID { get; private set; }

        public uint SystemID { get; private set; }

        public uint MessageID { get; private set; }

        public string Description { get; private set; }

        protected override void FileParser(System.IO.Stream streamData)
        {
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            xml.Load(streamData);
            System.Xml.XmlNode root = xml.DocumentElement;
            foreach (System.Xml.XmlNode node in root.ChildNodes)
            {
                SystemMessageAttributeData data = new SystemMessageAttributeData();

                foreach (System.Xml.XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name == "SYSTEM_ID")
                    {
                        data.SystemID = UInt32.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "MESSAGE_ID")
                    {
                        data.MessageID = UInt32.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "DESCRIPTION")
                    {
                        data.Description = childNode.InnerText;
                    }
                }

                // Only the last two digits of MessageID survive. SystemID 12 with MessageID 345
                // gives 12 * 100 + 45 = 1245, the same key as MessageID 45.
                data.UID = data.SystemID * NumDigitPlace + data.MessageID % NumDigitPlace;

                Data.Add(data.UID, data);
            }
        }

        /// <summary>
        /// Callers must pass the combined SystemID * 100 + MessageID % 100 value, not the raw
        /// MessageID.
        /// </summary>
        public static bool TryGetValue(uint uid, out SystemMessageAttributeData data)
        {
            return Data.TryGetValue(uid, out data);
        }
    }
}
