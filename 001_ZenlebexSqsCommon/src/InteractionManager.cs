/*
 * Lazily created singleton registry that links named triggers and named interactive objects to
 * game code. Triggers register themselves on construction and report events through
 * RaiseTriggerEvent. That method calls any callbacks registered under the trigger's name, then
 * always raises the static TriggerEventRaised hook. Interactive objects are driven by name through
 * ActInteractiveObject, which takes an untyped parameter array. Names are unique per registry:
 * registering under a taken name logs an error and is refused. ClearAll empties the three
 * dictionaries but leaves TriggerEventRaised subscribers in place.
 */
using System.Collections.Generic;
namespace Zenlebex.Sqs.Common
{
    public class InteractionManager
    {
        private static InteractionManager _instance;

        private Dictionary<string, Trigger> _triggerObjects;
        private Dictionary<string, IInteractiveObject> _interactiveObjects;
        /// <summary>
        /// Maps each trigger name to the combined delegate of all its registered callbacks; an
        /// entry may exist before, or without, a matching trigger.
        /// </summary>
        private Dictionary<string, System.Action<Trigger, TriggerEvent, float>> _triggerCallbacks;

        /// <summary>
        /// Fired for every raised trigger event, even when no trigger or callback is registered
        /// under the name.
        /// </summary>
        public static System.Action<string, TriggerEvent, float> TriggerEventRaised = delegate { };

        private static InteractionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InteractionManager();
                }
                return _instance;
            }
        }

        private InteractionManager()
        {
            _triggerObjects = new Dictionary<string, Trigger>();
            _interactiveObjects = new Dictionary<string, IInteractiveObject>();
            _triggerCallbacks = new Dictionary<string, System.Action<Trigger, TriggerEvent, float>>();
        }

        /// <summary>
        /// Nested so its members can reach the protected static AddTrigger and RemoveTrigger.
        /// </summary>
        public class Trigger
        {
            public string Name { get; private set; }

            public Trigger(string name)
            {
                Name = name;
                // If the name is taken, AddTrigger logs and returns false, and this instance stays
                // unregistered. Its raised events still reach callbacks for that name, which
                // receive the trigger that does hold the name, because lookup is by name.
                AddTrigger(this);
            }

            public void RaiseTriggerEvent(TriggerEvent triggerEvent, float time)
            {
                InteractionManager.RaiseTriggerEvent(Name, triggerEvent, time);
            }

            public void Remove()
            {
                // Removes whichever trigger is registered under this name, which is not
                // necessarily this instance.
                RemoveTrigger(Name);
            }

            public void OnTriggerObjectRemoved()
            { }
        }

        public enum TriggerEvent
        {
            None,
            Enter,
            Exit,
            Stay,
            Enable,
            Disable,
            On,
            Off
        }

        public interface IInteractiveObject
        {
            string Name { get; set; }
            void PlayMotion(Class.MotionIDType motionID);
            void ChangeTransform(UnityEngine.Vector3 pos, UnityEngine.Quaternion rot, float interval);
            void DestroyInteractiveObject(float delayTime);
            void OnInteractiveObjectRemoved();
            void AddToInteractionManager();
            void RemoveFromInteractionManager();
        }

        public enum InteractiveAction
        {
            PlayMotion,
            ChangeTransform,
            Destroy
        }

        public static bool AddInteractiveObject(IInteractiveObject interObject)
        {
            if (Instance._interactiveObjects.ContainsKey(interObject.Name))
            {
                Framework.Logging.CommonLogger.Error("There is a interactive object with Name : " + interObject.Name + " two interactive objects can't use the same name.");
                return false;
            }
            else
            {
                Instance._interactiveObjects.Add(interObject.Name, interObject);
                return true;
            }
        }

        public static void RemoveInteractiveObject(string name)
        {
            // The object is notified through OnInteractiveObjectRemoved before its entry is
            // dropped.
            if (Instance._interactiveObjects.ContainsKey(name))
            {
                Instance._interactiveObjects[name].OnInteractiveObjectRemoved();
                Instance._interactiveObjects.Remove(name);
            }
        }

        protected static bool AddTrigger(Trigger triggerObject)
        {
            if (Instance._triggerObjects.ContainsKey(triggerObject.Name))
            {
                Framework.Logging.CommonLogger.Error("There is a trigger with Name : " + triggerObject.Name + " two triggers can't use the same name.");
                return false;
            }
            else
            {
                Instance._triggerObjects.Add(triggerObject.Name, triggerObject);
                return true;
            }
        }

        protected static void RemoveTrigger(string name)
        {
            if (Instance._triggerObjects.ContainsKey(name))
            {
                Instance._triggerObjects[name].OnTriggerObjectRemoved();
                Instance._triggerObjects.Remove(name);
            }
        }

        public static void RegistTriggerCallback(string name, System.Action<Trigger, TriggerEvent, float> callback)
        {
            if(!Instance._triggerCallbacks.ContainsKey(name))
            {
                // Seeding an empty delegate lets the += below work on the first registration and
                // lets callbacks be registered before the trigger exists.
                Instance._triggerCallbacks.Add(name, delegate { });
            }
            Instance._triggerCallbacks[name] += callback;
        }

        public static void RemoveTriggerCallback(string name, System.Action<Trigger, TriggerEvent, float> callback)
        {
            if(Instance._triggerCallbacks.ContainsKey(name))
            {
                // The entry is kept even after all callbacks are removed.
                Instance._triggerCallbacks[name] -= callback;
            }
        }

        /// <summary>
        /// Expected param layout per action: PlayMotion takes a MotionIDType at index 0;
        /// ChangeTransform takes a Vector3 position, a Quaternion rotation and a float interval;
        /// Destroy takes a float delay. Values are unboxed, so a boxed int or double where a float
        /// is expected throws InvalidCastException.
        /// </summary>
        public static void ActInteractiveObject(string name, InteractiveAction action, object[] param)
        {
            IInteractiveObject target;
            if(Instance._interactiveObjects.TryGetValue(name, out target))
            {
                switch (action)
                {
                    case InteractiveAction.PlayMotion:
                        target.PlayMotion((Class.MotionIDType)param[0]);
                        break;
                    case InteractiveAction.ChangeTransform:
                        target.ChangeTransform((UnityEngine.Vector3)param[0], (UnityEngine.Quaternion)param[1], (float)param[2]);
                        break;
                    case InteractiveAction.Destroy:
                        target.DestroyInteractiveObject((float)param[0]);
                        break;
                }
            }
            else
            {
                Framework.Logging.CommonLogger.Debug("[InteractionManager.ActInteractiveObject] obj name " + name + " is not exits.");
            }
        }

        private static void RaiseTriggerEvent(string name, TriggerEvent triggerEvent, float time)
        {
            Trigger trigger;
            System.Action<Trigger, TriggerEvent, float> callback;
            // Callbacks run only when both a trigger and a callback entry exist for the name.
            if (Instance._triggerObjects.TryGetValue(name, out trigger) && Instance._triggerCallbacks.TryGetValue(name, out callback))
            {
                callback(trigger, triggerEvent, time);
            }
            TriggerEventRaised(name, triggerEvent, time);           
        }

        public static void ClearAll()
        {
            // Unlike RemoveTrigger and RemoveInteractiveObject, clearing does not call the removal
            // notifications.
            Instance._triggerObjects.Clear();
            Instance._interactiveObjects.Clear();
            Instance._triggerCallbacks.Clear();
        }
    }
}
