/*
 * Keeps one owner's events keyed by unique name; EventSystem creates one per owner ID. Adding a
 * name that is already taken logs an error and returns false without replacing the existing event.
 * Removing calls the event's Remove before dropping it, and reset, skip and lookup act only on
 * stored events.
 */
using System.Collections.Generic;

namespace Zenlebex.Sqs.Common
{
    public class EventCollection
    {
        /// <summary>
        /// Owner ID; within this class it is read only for log messages.
        /// </summary>
        private uint _owner;
        public uint Owner
        {
            get
            {
                return _owner;
            }
            private set
            {
                _owner = value;
            }
        }
        private Dictionary<string, BaseEvent> _events = new Dictionary<string, BaseEvent>();

        
        public EventCollection(uint owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Add a Event into collection, event name cannot be same, then return is successfully added or not.
        /// </summary>
        /// <param name="eventName">Event Name</param>
        /// <param name="eventData">Event Content</param>
        /// <returns>Check if event add is successfully</returns>
        public bool AddEvent(string eventName, BaseEvent eventData)
        {
            if (!_events.ContainsKey(eventName))
            {
                _events.Add(eventName, eventData);
                return true;
            }
            else
            {
                Framework.Logging.CommonLogger.Error("[EventCollection.AddEvent] Player " + _owner + " already have " + eventName + " Event.");
                return false;
            }
        }

        public void RemoveEvent(string eventName)
        {
            if (_events.ContainsKey(eventName))
            {
                Framework.Logging.CommonLogger.Debug("[EventCollection.RemoveEvent] Player " + _owner + " remove " + eventName + " Event.");
                // The event's Remove runs while it is still in the dictionary, and only then is
                // the entry dropped.
                _events[eventName].Remove();
                _events.Remove(eventName);
            }
            else
            {
                Framework.Logging.CommonLogger.Debug("[EventCollection.RemoveEvent] Player " + _owner + " don't have " + eventName + " Event.");
            }
        }

        public void ResetEvent(string eventName)
        {
            // Unknown names are ignored silently, unlike RemoveEvent, which logs them.
            if (_events.ContainsKey(eventName))
            {
                _events[eventName].Reset();
            }
        }

        public void SkipActions()
        {
            // Iterating a copied array keeps the loop independent of the dictionary, so entries
            // removed while skipping cannot break the enumeration.
            BaseEvent[] events = new BaseEvent[_events.Count];
            _events.Values.CopyTo(events, 0);
            for (int index = 0; index < events.Length; index++)
            {
                (events[index] as LevelEvent).Skip();
            }
        }

        public BaseEvent GetEvent(string eventName)
        {
            // Returns null when no event has this name.
            BaseEvent ret = null;
            _events.TryGetValue(eventName, out ret);

            return ret;
        }
    }
}
