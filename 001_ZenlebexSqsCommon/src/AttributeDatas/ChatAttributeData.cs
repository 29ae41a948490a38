/*
 * Loads chat message descriptions from XML keyed by ChatType and returns them through
 * GetChatMessage. Each row parses CHAT_ID as a ChatType name or number, and the first row stored
 * for each key is kept.
 */
using System;
using System.IO;
using System.Xml;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework;
using UnityEngine;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class ChatAttributeData : BaseData<ChatType, ChatAttributeData>
    {
        #region PROPERTIES
        /// <summary>
        /// Chat ID
        /// </summary>
        public ChatType ChatID
        {
            get;
            private set;
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get;
            private set;
        }
        #endregion

        #region PROTECTED_METHOD_DEFINITION
        protected override void FileParser(Stream streamData)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(streamData);
            XmlNode xRoot = xDoc.DocumentElement;
            foreach (XmlNode _node in xRoot.ChildNodes)
            {
                ChatAttributeData tmpData = new ChatAttributeData();
                foreach (XmlNode item in _node.ChildNodes)
                {
                    if (item.Name == "CHAT_ID")
                    {
                        // Enum.Parse is case-sensitive here. It throws for text that is neither a
                        // member name nor a number, which stops the rest of the load.
                        ChatType _uid = (ChatType)Enum.Parse(typeof(ChatType), item.InnerText);
                        if (Data.ContainsKey(_uid))
                        {
                            CommonLogger.Error("BulletAttributeData have the same key. ID: " + _uid);
                        }
                        else
                        {
                            tmpData.ChatID = _uid;
                        }
                    }
                    else if (item.Name == "DESCRIPTION")
                    {
                        tmpData.Description = item.InnerText;
                    }
                }
                // A row with no CHAT_ID, or one whose ID was a duplicate, keeps the zero value of
                // ChatType. It is stored under that value if the key is still free.
                if (!Data.ContainsKey(tmpData.ChatID))
                {
                    Data.Add(tmpData.ChatID, tmpData);
                }
            }
        }
        #endregion
        /// <summary>
        /// Returns string.Empty for a type that has no row. A row that had no DESCRIPTION element
        /// yields null.
        /// </summary>
        public static string GetChatMessage(ChatType type)
        {
            if (Data.ContainsKey(type))
                return Data[type].Description;
            else
                return string.Empty;
        }
    }
}
