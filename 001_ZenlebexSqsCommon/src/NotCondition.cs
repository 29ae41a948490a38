/*
 * Negates a single child condition. FromXml loads the children from the XML node but keeps only
 * the first that loads successfully. CheckSatisfied then reports true only when that child is not
 * satisfied, and stores the result in IsSatisfied.
 */
using System.Collections.Generic;
using System.Xml;

namespace Zenlebex.Sqs.Common
{
    public class NotCondition : LogicCondition
    {
        public NotCondition(BaseEvent ownEvent)
            : base(ownEvent) { }

        public override BaseEvent FromXml(XmlNode xml)
        {
            // A wrong child count is only logged, and loading carries on.
            if (xml.ChildNodes.Count != 1)
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[NotCondition.FromXml] Not condition should have exactly one child condition, please check.");
            }

            List<BaseEvent> children = new List<BaseEvent>();

            for (int i = 0; i < xml.ChildNodes.Count; i++)
            {
                BaseEvent subEvent = EventSystem.LoadChildFromXml(xml.ChildNodes[i], this);

                if (subEvent != null)
                {
                    children.Add(subEvent);
                    // Loading stops at the first child that loads, so any further children are
                    // discarded.
                    break;
                }
            }

            _children = children.ToArray();

            return this;
        }

        public override bool CheckSatisfied()
        {
            bool isAllSatisfied = true;

            // With no children the loop never runs, and the result is true.
            for (int i = 0; i < Children.Length; i++)
            {
                if (Children[i].CheckSatisfied())
                {
                    isAllSatisfied = false;
                    break;
                }
            }

            IsSatisfied = isAllSatisfied;
            return IsSatisfied;
        }
    }
}
