/*
 * Builds the suit table from an XML stream: each child of the root element becomes one
 * SuitAttributeData, filled from its child elements and stored in the shared Data table under its
 * ID. Equipment IDs and the buffs keyed 2, 3 and 4 are collected per row, with zero values
 * skipped. A row whose UID is still 0 after its elements are read is never stored.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Zenlebex.Framework;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class SuitAttributeData : BaseData<uint, SuitAttributeData>
    {
        #region Public Properties
        public uint UID { get; private set; }
        public string Name { get; private set; }
        public List<uint> Equipments { get; private set; }
        public Dictionary<int, int> Suit_Buffs { get; private set; }
        #endregion

        #region Protected Methods

        protected override void FileParser(Stream streamData)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(streamData);

            XmlNode root = xmlDocument.DocumentElement;
            foreach (XmlNode node in root.ChildNodes)
            {
                // Each row gets fresh collections, so a row with no equipment or buff elements
                // still has empty, non-null Equipments and Suit_Buffs.
                SuitAttributeData data = new SuitAttributeData();
                data.Equipments = new List<uint>();
                data.Suit_Buffs = new Dictionary<int, int>();
                
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.Name == "ID")
                    {
                        uint id = uint.Parse(childNode.InnerText);
                        // On a repeated ID the continue only moves on to the next child element,
                        // so UID is left unset; unless a later ID element sets it, the row keeps
                        // UID 0 and is dropped by the check at the end.
                        if (Data.ContainsKey(id))
                        {
                            Zenlebex.Framework.Logging.CommonLogger.Error("SuitAttributeData have the same key. ID: " + id);
                            continue;
                        }
                        data.UID = id;
                    }
                    else if (childNode.Name == "name")
                    {
                        data.Name = childNode.InnerText;
                    }
                    else if (childNode.Name.Contains("equipment"))
                    {
                        uint value = uint.Parse(childNode.InnerText);
                        if (value != 0)
                        {
                            data.Equipments.Add(value);
                        }
                    }
                    else if (childNode.Name == "Suit2_buff")
                    {
                        int buffID = int.Parse(childNode.InnerText);
                        if (buffID != 0)
                        {
                            // The key is the number in the element name; Dictionary.Add throws if
                            // one row repeats a Suit2_buff element, and the same holds for the 3
                            // and 4 keys.
                            data.Suit_Buffs.Add(2, buffID);
                        }
                    }
                    else if (childNode.Name == "Suit3_buff")
                    {
                        int buffID = int.Parse(childNode.InnerText);
                        if (buffID != 0)
                        {
                            data.Suit_Buffs.Add(3, buffID);
                        }
                    }
                    else if (childNode.Name == "Suit4_buff")
                    {
                        int buffID = int.Parse(childNode.InnerText);
                        if (buffID != 0)
                        {
                            data.Suit_Buffs.Add(4, buffID);
                        }
                    }
                }

                // Zero means no usable ID was read, which also covers rows whose ID was rejected
                // as a duplicate above.
                if (data.UID != 0)
                {
                    Data.Add(data.UID, data);
                }
            }
        }
        #endregion
    }
}
