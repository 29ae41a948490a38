/*
 * Counts occurrences of a chosen event type on a named trigger and becomes satisfied once the
 * count is reached. FromXml needs the TriggerName, TargetEventType, Time and Count attributes.
 * When the target is Stay, a stay counts only once it has lasted at least Time, and only once per
 * visit; an Exit rearms it. For any other target type, every matching event counts.
 */
using System.Xml;

namespace Zenlebex.Sqs.Common
{
    public class TriggerEventCondition : BaseCondition
    {
        private string _triggerName;
        private InteractionManager.TriggerEvent _targetEventType;

        private float _time;
        private int _count;
        private int _completeTime;

        /// <summary>
        /// Starts true so that the first long-enough stay counts; Reset restores it.
        /// </summary>
        private bool _hasExited = true;

        public TriggerEventCondition(BaseEvent ownEvent)
            : base(ownEvent) { }

        public override BaseEvent FromXml(XmlNode xml)
        {
            _children = null;

            _triggerName = xml.Attributes["TriggerName"].Value;
            _targetEventType = (InteractionManager.TriggerEvent)System.Enum.Parse(
                typeof(InteractionManager.TriggerEvent), xml.Attributes["TargetEventType"].Value);

            _time = float.Parse(xml.Attributes["Time"].Value);
            _count = int.Parse(xml.Attributes["Count"].Value);

            return this;
        }

        public override void Reset()
        {
            _hasExited = true;
            _completeTime = 0;
            base.Reset();
        }

        private void OnTriggerEventRaised(string name, InteractionManager.TriggerEvent triggerEvent, float time)
        {
            if (name == _triggerName)
            {
                if (_targetEventType == InteractionManager.TriggerEvent.Stay)
                {
                    if (triggerEvent == InteractionManager.TriggerEvent.Exit)
                    {
                        _hasExited = true;
                    }

                    if (triggerEvent == InteractionManager.TriggerEvent.Stay)
                    {
                        // Stays shorter than _time are ignored. With _time 2, a stay report at 1.5
                        // adds nothing, and one at 2.0 counts if the trigger was exited since the
                        // last count.
                        if (time < _time)
                        {
                            return;
                        }
                        else if (_hasExited)
                        {
                            _completeTime += 1;
                            // Cleared so that further stay reports in the same visit add nothing
                            // until an Exit arrives.
                            _hasExited = false;
                        }
                    }
                }
                else if (triggerEvent == _targetEventType)
                {
                    _completeTime += 1;
                }

                // Checked for every event on this trigger that gets this far, so with Count 0 the
                // first such event satisfies the condition.
                if (_completeTime >= _count)
                {
                    IsSatisfied = true;
                }
            }
        }

        protected override void OnEnable()
        {
            EventCenter.RegisterTriggerEvent(_triggerName, OnTriggerEventRaised);
        }

        protected override void OnDisable()
        {
            EventCenter.DeregisterTriggerEvent(_triggerName, OnTriggerEventRaised);
        }
    }
}
