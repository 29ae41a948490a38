/*
 * An event built from a LevelEvent XML node: its Conditions become child events and its Actions an
 * ordered action list, both created through EventSystem's utility. When satisfied, it disables
 * itself and queues its actions on the shared executor. Finishing the last action marks the event
 * finished, which announces completion through EventCenter and sets its player event flag. A
 * FlagID of -1 means the event tracks no flag.
 */
using System.Collections.Generic;
using System.Xml;
namespace Zenlebex.Sqs.Common
{
    public class LevelEvent : BaseEvent
    {
        private BaseAction[] _actions;
        private string _name;
        private int _eventFlag;
        private bool _completeWhenSatisfied;

        public BaseAction[] Actions { get { return _actions; } }
        public int EventFlag { get { return _eventFlag; } }

        public LevelEvent(uint owner, BaseEvent ownEvent) : base(ownEvent)
        {
            _owner = owner;
            // Stays -1 until FromXml reads FlagID.
            _eventFlag = - 1;
        }

        /// <summary>
        /// Leaves the owner unassigned, unlike the public constructor.
        /// </summary>
        protected LevelEvent(BaseEvent ownEvent) : base(ownEvent)
        {
            _eventFlag = -1;
        }

        public override BaseEvent FromXml(XmlNode xml)
        {
            _name = (xml.Attributes["Name"] as XmlNode).Value;
            // The Name, FlagID, CompleteWhenSatisfied and EnableOnStart attributes are required. A
            // missing one makes the lookup null and the Value access throw, and text that is not
            // an integer or boolean makes the parse throw.
            _eventFlag = int.Parse((xml.Attributes["FlagID"] as XmlNode).Value);

            string nodeName;
            List<BaseEvent> children = new List<BaseEvent>();
            List<BaseAction> actions = new List<BaseAction>();

            for (int index = 0; index < xml.ChildNodes.Count; index++)
            {
                nodeName = xml.ChildNodes[index].Name;
                switch (nodeName)
                {
                    case "Conditions":
                        XmlNode Conditions = xml.ChildNodes[index];
                        for (int childIndex = 0; childIndex < Conditions.ChildNodes.Count; childIndex++)
                        {
                            BaseEvent newChild = EventSystem.LoadChildFromXml(Conditions.ChildNodes[childIndex], this);
                            // Null results from the utility are dropped rather than stored.
                            if (newChild != null)
                            {
                                children.Add(newChild);
                            }
                        }
                        break;
                    case "Actions":
                        XmlNode Actions = xml.ChildNodes[index];
                        for (int actionIndex = 0; actionIndex < Actions.ChildNodes.Count; actionIndex++)
                        {

                            BaseAction action = EventSystem.LoadActionFromXml(Actions.ChildNodes[actionIndex], this);
                            if (action != null)
                            {
                                actions.Add(action);
                            }
                        }
                        break;
                }
            }

            _children = children.ToArray();
            _actions = actions.ToArray();

            if(_actions.Length > 0)
            {
                // Only the last action is hooked: the executor runs actions in order, and the last
                // one finishing marks the whole event finished.
                _actions[_actions.Length - 1].OnActionFinish += OnLastActionFinish;
            }
            _completeWhenSatisfied = bool.Parse((xml.Attributes["CompleteWhenSatisfied"] as XmlNode).Value);
            IsEnable = bool.Parse((xml.Attributes["EnableOnStart"] as XmlNode).Value);

            // With EnableOnStart true, conditions are checked at load time, so an event with no
            // conditions is satisfied at once.
            if(IsEnable)
            {
                CheckSatisfied();
            }

            return this;
        }

        public override bool CheckSatisfied()
        {
            // No conditions counts as satisfied; otherwise the base class decides from the
            // children.
            if(Children == null || Children.Length == 0)
            {
                IsSatisfied = true;
                return IsSatisfied;
            }
            return base.CheckSatisfied();
        }

        public override void Reset()
        {
            for(int index = 0; index < Actions.Length; index++)
            {
                Actions[index].Reset();
            }
            base.Reset();
            // Re-enables the event regardless of the EnableOnStart attribute, so it can fire
            // again.
            IsEnable = true;
        }

        public void Skip()
        {
            for(int index = 0; index < _actions.Length; index++)
            {
                _actions[index].Skip();
            }
        }

        private void StartActions()
        {
            // With no actions, the event finishes immediately instead of queueing an empty batch.
            if(_actions != null && _actions.Length > 0)
            {
                EventSystem.ExcuteAction(_actions);
            }
            else
            {
                OnLastActionFinish();
            }
        }

        private void OnLastActionFinish()
        {
            IsFinish = true;
        }

        public override void Remove()
        {
            base.Remove();
            for (int index = 0; index < _actions.Length; index++)
            {
                _actions[index].Remove();
            }
        }

        protected override void OnSatisfied()
        {
            // The event disables itself before queueing its actions. With CompleteWhenSatisfied,
            // the flag is written here, before any action has run.
            IsEnable = false;
            StartActions();
            if(_completeWhenSatisfied && _eventFlag != -1)
            {
                EventSystem.Utility.SetPlayerEventFlag(_eventFlag, true);
            }
        }

        protected override void OnFinishStateChanged()
        {
            if(IsFinish)
            {
                // Completion is announced by event name before the flag is set and before the base
                // handling runs.
                EventCenter.InvokeEventCompleteEvent(_name);
                if (_eventFlag != -1)
                {
                    EventSystem.Utility.SetPlayerEventFlag(_eventFlag, true);
                }
            }
            base.OnFinishStateChanged();
        }
    }
}
