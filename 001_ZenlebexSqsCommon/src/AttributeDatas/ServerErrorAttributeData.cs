/*
 * Loads server error message rows from XML into the shared Data table keyed by Message_ID, and
 * looks them up by that ID. Each child of the root becomes one row, and only the Message_ID and
 * Message elements are read, with element names matched case-sensitively.
 */
using System;
using System.Xml;
using Zenlebex.Framework;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class ServerErrorAttributeData : BaseData<int, ServerErrorAttributeData>
    {
        public int MessageID { get; private set; }
        public string Message { get; private set; }

        protected override void FileParser(System.IO.Stream streamData)
        {
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            xml.Load(streamData);
            System.Xml.XmlNode root = xml.DocumentElement;
            foreach (System.Xml.XmlNode node in root.ChildNodes)
            {
                ServerErrorAttributeData data = new ServerErrorAttributeData();

                foreach (System.Xml.XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name == "Message_ID")
                    {
                        data.MessageID = Int32.Parse(childNode.InnerText);
                    }
                    else if (childNode.Name == "Message")
                    {
                        data.Message = childNode.InnerText;
                    }
                }

                // A row without Message_ID is stored under 0, and no duplicate check is made
                // before the add.
                Data.Add(data.MessageID, data);
            }
        }

        /// <summary>
        /// Returns false when FileParser loaded no row with this ID.
        /// </summary>
        public static bool TryGetValue(int messageID, out ServerErrorAttributeData data)
        {
            return Data.TryGetValue(messageID, out data);
        }
    }
}
