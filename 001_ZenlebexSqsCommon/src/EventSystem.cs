/*
 * Lazily created singleton that loads event definitions from XML, builds LevelEvent instances per
 * owner and drives them each frame. Init must run first. It reads an index document whose child
 * nodes give File, Type and Name, and loads each file into EventDatas. It then stores the
 * IEventSystemUtility used for player flags and for building conditions and actions. Only after
 * that does Update start invoking the registered update callbacks and the shared ActionExecutor.
 * AddEvent and AddEventGroup check the utility's player event flags to skip already-completed
 * events, and they keep live events in one EventCollection per owner ID, created on first add.
 */
using System.Collections.Generic;
namespace Zenlebex.Sqs.Common
{
    public class EventSystem
    {
        /// <summary>
        /// Parsed by name from each index entry's Type attribute. Level files are registered both
        /// as a named group and as single events; Global files only as single events.
        /// </summary>
        public enum EventType
        {
            Level,
            Global
        }

        private static EventSystem _instance;

        /// <summary>
        /// Starts as an empty delegate so Update can invoke it with no subscribers.
        /// </summary>
        private System.Action<float> _updateCallbacks = delegate { };
        private IEventSystemUtility _eventSystemUtility;
        /// <summary>
        /// One executor is shared by every owner, so queued actions from different events run
        /// strictly one after another.
        /// </summary>
        private ActionExecutor _actionExcutor = new ActionExecutor();
        private Dictionary<uint, EventCollection> _playersEvents = new Dictionary<uint, EventCollection>();
        private EventDatas _eventDatas;
        /// <summary>
        /// Set only at the end of Init; until then Update does nothing.
        /// </summary>
        private bool _isInit = false;

        private static EventSystem Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EventSystem();
                }
                return _instance;
            }
        }

        public static IEventSystemUtility Utility { get { return Instance._eventSystemUtility; } }

        public static void Init(Framework.IFileLoader fileloader, string path, IEventSystemUtility eventSystemUtility)
        {
            Instance._eventDatas = new EventDatas();

            System.IO.Stream stream = fileloader.GetStream(path);
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(stream);
            System.Xml.XmlNode node = doc.DocumentElement;
            for (int index = 0; index < node.ChildNodes.Count; index++)
            {
                System.Xml.XmlDocument eventfile = new System.Xml.XmlDocument();
                stream = fileloader.GetStream((node.ChildNodes[index].Attributes["File"] as System.Xml.XmlNode).Value);
                eventfile.Load(stream);

                // Enum.Parse throws ArgumentException for a Type value that is neither Level nor
                // Global.
                EventType eventType = (EventType)System.Enum.Parse(typeof(EventType), (node.ChildNodes[index].Attributes["Type"] as System.Xml.XmlNode).Value);
                switch (eventType)
                {
                    case EventType.Level:
                        Instance._eventDatas.AddEventGroup((node.ChildNodes[index].Attributes["Name"] as System.Xml.XmlNode).Value, eventfile);
                        Instance._eventDatas.AddSingleEvents(eventfile);
                        break;
                    case EventType.Global:
                        Instance._eventDatas.AddSingleEvents(eventfile);
                        break;
                }
            }
            // The utility is assigned after the files are loaded; loading only stores XML, so it
            // does not need the utility yet.
            Instance._eventSystemUtility = eventSystemUtility;
            Instance._isInit = true;
        }

        public static BaseEvent LoadChildFromXml(System.Xml.XmlNode xml, BaseEvent ownEvent)
        {
            return Instance._eventSystemUtility.LoadChildFromXml(xml, ownEvent);
        }

        public static BaseAction LoadActionFromXml(System.Xml.XmlNode xml, BaseEvent ownEvent)
        {
            return Instance._eventSystemUtility.LoadActionFromXml(xml, ownEvent);
        }

        public static System.Xml.XmlNode GetSingleEvent(string eventName)
        {
            return Instance._eventDatas.GetSingleEvent(eventName);
        }

        public static bool AddEvent(uint owner, string eventName)
        {
            if (!Instance._playersEvents.ContainsKey(owner))
            {
                Instance._playersEvents.Add(owner, new EventCollection(owner));
            }

            EventCollection eventCollection = Instance._playersEvents[owner];
            // Created with no parent event, making it a top-level event for this owner.
            LevelEvent newEvent = new LevelEvent(owner, null);
            System.Xml.XmlNode eventXML = GetSingleEvent(eventName);
            // A FlagID of -1 means the event has no completion flag. Otherwise, a set flag means
            // the event was already completed, so nothing is built and true is returned.
            int eventFlagID = int.Parse((eventXML.Attributes["FlagID"] as System.Xml.XmlNode).Value);
            if (eventFlagID != -1)
            {
                bool eventFlag = Utility.GetPlayerEventFlag(owner, new int[] { eventFlagID })[0];
                if (eventFlag)
                {
                    return true;
                }
            }
            newEvent.FromXml(eventXML);

            // FromXml may already have enabled and checked the event. If its flag is set by now,
            // Remove releases what it hooked up and the event is not stored, and true is still
            // returned.
            if (newEvent.EventFlag != -1)
            {
                bool eventFlag = Utility.GetPlayerEventFlag(owner, new int[] { newEvent.EventFlag })[0];
                if (eventFlag)
                {
                    newEvent.Remove();
                    return true;
                }
            }

            // Returns false when the owner already holds an event of this name.
            return eventCollection.AddEvent(eventName, newEvent);
        }

        public static void RemoveEvent(uint owner, string eventName)
        {
            // Unknown owners are logged at debug level and otherwise ignored.
            if (!Instance._playersEvents.ContainsKey(owner))
            {
                Framework.Logging.CommonLogger.Debug("[EventSystem.RemoveEvent] Player " + owner + " doesn't have event.");
                return;
            }

            EventCollection eventCollection = Instance._playersEvents[owner];
            eventCollection.RemoveEvent(eventName);
        }

        public static bool AddEventGroup(uint owner, string eventGroupName)
        {
            System.Xml.XmlNode eventGroup = Instance._eventDatas.GetEventGroup(eventGroupName);

            if (eventGroup == null)
            {
                Framework.Logging.CommonLogger.Error("[EventSystem.AddEventGroup] EventGroup " + eventGroupName + " is not exits.");
                return false;
            }
            if (!Instance._playersEvents.ContainsKey(owner))
            {
                Instance._playersEvents.Add(owner, new EventCollection(owner));
            }

            EventCollection playerEvents = Instance._playersEvents[owner];

            // Stays true unless an event's name was already held by this owner. The loop continues
            // after such a clash, so the rest of the group is still added.
            bool addComplete = true;

            for (int index = 0; index < eventGroup.ChildNodes[0].ChildNodes.Count; index++)
            {
                System.Xml.XmlNode eventXML = eventGroup.ChildNodes[0].ChildNodes[index];

                string eventName = (eventXML.Attributes["Name"] as System.Xml.XmlNode).Value;
                int eventFlagID = int.Parse((eventXML.Attributes["FlagID"] as System.Xml.XmlNode).Value);
                // Already-completed events are skipped and do not affect the result.
                if (eventFlagID != -1)
                {
                    bool eventFlag = Utility.GetPlayerEventFlag(owner, new int[] { eventFlagID })[0];
                    if (eventFlag)
                    {
                        continue;
                    }
                }

                LevelEvent eventData = new LevelEvent(owner, null);
                eventData.FromXml(eventXML);

                if (!playerEvents.AddEvent(eventName, eventData))
                {
                    addComplete = false;
                    continue;
                }
            }

            return addComplete;
        }

        public static void RemoveEventGroup(uint owner, string eventGroupName)
        {
            System.Xml.XmlNode eventGroup = Instance._eventDatas.GetEventGroup(eventGroupName);

            if (eventGroup == null)
            {
                Framework.Logging.CommonLogger.Error("[EventSystem.RemoveEventGroup] EventGroup " + eventGroupName + " is not exits.");
                return;
            }

            // Event names come from the group's XML, so removal targets the same names
            // AddEventGroup used; names the owner no longer holds are just logged by
            // EventCollection.
            EventCollection playerEvents = Instance._playersEvents[owner];
            for (int index = 0; index < eventGroup.ChildNodes[0].ChildNodes.Count; index++)
            {
                string eventName = (eventGroup.ChildNodes[0].ChildNodes[index].Attributes["Name"] as System.Xml.XmlNode).Value;
                playerEvents.RemoveEvent(eventName);
            }
        }

        public static void ExcuteAction(BaseAction[] actions)
        {
            // Actions are queued behind any already pending from other events, and the executor
            // starts them on later Update calls.
            Instance._actionExcutor.Enqueue(actions);
        }

        public static void AddUpdateCallbacks(System.Action<float> callback)
        {
            Instance._updateCallbacks += callback;
        }

        public static void RemoveUpdateCallbacks(System.Action<float> callback)
        {
            Instance._updateCallbacks -= callback;
        }

        public static bool ResetEvent(uint owner, string eventName)
        {
            if (!Instance._playersEvents.ContainsKey(owner))
            {
                Framework.Logging.CommonLogger.Error("[EventSystem.ResetEvent] Player " + owner + " doesn't have event.");
                return false;
            }

            EventCollection eventCollection = Instance._playersEvents[owner];
            eventCollection.ResetEvent(eventName);
            return true;
        }

        /// <summary>
        /// Skips the actions of every event this owner holds; returns false only when the owner has
        /// no collection.
        /// </summary>
        public static bool SkipActions(uint owner)
        {
            if (!Instance._playersEvents.ContainsKey(owner))
            {
                Framework.Logging.CommonLogger.Error("[EventSystem.SkipActions] Player " + owner + " doesn't have event.");
                return false;
            }

            EventCollection eventCollection = Instance._playersEvents[owner];
            eventCollection.SkipActions();
            return true;
        }

        public static void Update(float delta)
        {
            // Callbacks run before the executor checks its queue, so actions queued by a callback
            // can start in the same call.
            if (Instance._isInit)
            { 
                Instance._updateCallbacks(delta);
                Instance._actionExcutor.Update();
            }
        }
    }
}
