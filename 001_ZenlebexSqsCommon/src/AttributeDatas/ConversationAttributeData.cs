/*
 * Loads dialogue lines from XML and groups them by conversation ID. Rows with the same ID,
 * wherever they appear, feed one instance in the shared Data table. That instance's own dictionary
 * maps each INDEX to a speaker and text pair. GetConversation and GetSpeaker read that pair and
 * return null when the ID or the index is absent.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class ConversationAttributeData : BaseData<int, ConversationAttributeData>
    {
        public class ConversationData
        {
            public string SpeakerName;
            public string Convesation;

            public ConversationData(string name, string conversation)
            {
                SpeakerName = name;
                Convesation = conversation;
            }
        }

        /// <summary>
        /// Maps each index to its line for this conversation ID; it is filled only by FileParser.
        /// </summary>
        Dictionary<int, ConversationData> _conversationAttribute = new Dictionary<int, ConversationData>();

        public Dictionary<int, ConversationData> ConversationAttribute
        {
            get
            {
                return _conversationAttribute;
            }
            private set
            {
                _conversationAttribute = value;
            }
        }

        public int ID
        {
            get;
            private set;
        }
        
        protected override void FileParser(Stream streamData)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(streamData);
            XmlNode xRoot = xDoc.DocumentElement;
            foreach (XmlNode node in xRoot.ChildNodes)
            {
                // A value of -1 marks a missing ID, which skips the row, or a missing INDEX, which
                // stores the line under index -1. Missing SPEAKER or CONVERSATION text stays
                // empty.
                int id = -1;
                int index = -1;
                string conversation = "";
                string speakerName = "";
                foreach (XmlNode item in node.ChildNodes)
                {
                    if (item.Name == "ID")
                    {
                        id = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "SPEAKER")
                    {
                        speakerName = item.InnerText;
                    }
                    else if (item.Name == "INDEX")
                    {
                        index = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "CONVERSATION")
                    {
                        conversation = item.InnerText;
                    }
                }
                if (id != -1)
                {
                    ConversationAttributeData tmpData;
                    // The first row for an ID creates that ID's instance.
                    if(!Data.TryGetValue(id,out tmpData))
                    {
                        Data.Add(id, new ConversationAttributeData());
                    }

                    // Reading from Data again gives the stored instance in both the new and the
                    // existing case. After a failed TryGetValue, tmpData is null.
                    tmpData = Data[id];
                    // A repeated index within one ID is logged, and the first line is kept.
                    if (tmpData.ConversationAttribute.ContainsKey(index) == true)
                    {
                        CommonLogger.Error("[ConversationAttributeData.FileParser] Repeat INDEX " + index + " of ID " + id);
                    }
                    else
                    {
                        tmpData.ConversationAttribute.Add(index, new ConversationData(speakerName,conversation));
                    }
                }
            }
        }

        /// <summary>
        /// Both checks are needed, because a known ID may still lack the index. Null is returned in
        /// either case.
        /// </summary>
        public static string GetConversation(int id,int index)
        {
            if(Data.ContainsKey(id) && Data[id].ConversationAttribute.ContainsKey(index))
            {
                return Data[id].ConversationAttribute[index].Convesation;
            }
            return null;
        }

        /// <summary>
        /// Performs the same lookup as GetConversation but returns the speaker instead.
        /// </summary>
        public static string GetSpeaker(int id, int index)
        {
            if (Data.ContainsKey(id) && Data[id].ConversationAttribute.ContainsKey(index))
            {
                return Data[id].ConversationAttribute[index].SpeakerName;
            }
            return null;
        }
    }
}
