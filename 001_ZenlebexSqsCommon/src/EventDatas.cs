/*
 * Stores the event definitions loaded by EventSystem.Init as XML. Whole level-group documents are
 * kept by group name, and individual LevelEvent nodes by their Name attribute. Lookups return null
 * for unknown names instead of throwing.
 */
using System.Collections.Generic;
using System.Xml;
namespace Zenlebex.Sqs.Common
{
    public class EventDatas
    {
        private Dictionary<string, XmlNode> _levelEvents = new Dictionary<string, XmlNode>();
        private Dictionary<string, XmlNode> _singleEvents = new Dictionary<string, XmlNode>();

        public XmlNode GetEventGroup(string eventFileName)
        {
            if (_levelEvents.ContainsKey(eventFileName))
            {
                return _levelEvents[eventFileName];
            }
            else
            {
                return null;
            }
        }

        public XmlNode GetSingleEvent(string eventName)
        {
            if (_singleEvents.ContainsKey(eventName))
            {
                return _singleEvents[eventName];
            }
            else
            {
                return null;
            }
        }

        public void AddEventGroup(string name, XmlNode eventGroup)
        {
            // Dictionary.Add throws ArgumentException if two groups share a name.
            _levelEvents.Add(name, eventGroup);
        }

        public void AddSingleEvents(XmlNode eventGroup)
        {
            // Events are read from the children of the node's first child, which is the root
            // element of a loaded document provided it has no XML declaration or other leading
            // node.
            for (int index = 0; index < eventGroup.ChildNodes[0].ChildNodes.Count; index++)
            {
                XmlNode eventXML = eventGroup.ChildNodes[0].ChildNodes[index];
                string eventName = (eventXML.Attributes["Name"] as XmlNode).Value;
                switch (eventXML.Name)
                {
                    case "LevelEvent":
                        // On a duplicate name the first definition is kept and the later one is
                        // only logged.
                        if (_singleEvents.ContainsKey(eventName))
                        {
                            Framework.Logging.CommonLogger.Error("[EventDatas.AddSingleEvents] There are two Events have the same name : " + eventName + ".");
                        }
                        else
                        {
                            _singleEvents.Add(eventName, eventXML);
                        }
                        break;
                    default:
                        Framework.Logging.CommonLogger.Error("[EventDatas.AddSingleEvents] Node " + eventXML.Name + " is not defined.");
                        // Any element other than LevelEvent logs an error and returns, so the
                        // remaining siblings in that document are not registered.
                        return;
                }
            }
        }
    }
}
