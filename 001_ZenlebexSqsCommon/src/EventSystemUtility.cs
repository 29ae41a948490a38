/*
 * Builds event-system objects from XML by element name. LoadChildFromXml creates child events and
 * conditions, and LoadActionFromXml creates actions. Each new object gets ownEvent as its parent,
 * fills itself through its own FromXml, and that result is returned. Unknown child names log an
 * error and return null, while unknown action names return null silently. Every method is virtual,
 * so a derived class can add element names or supply real player data in place of the defaults.
 */
using System.Xml;

using Zenlebex.Sqs.Common.Class;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common
{
    public class EventSystemUtility : IEventSystemUtility
    {
        /// <summary>
        /// Matching on xml.Name is exact and case-sensitive. Callers must handle a null result for
        /// any unlisted element.
        /// </summary>
        public virtual BaseEvent LoadChildFromXml(XmlNode xml, BaseEvent ownEvent)
        {
            switch (xml.Name)
            {
                case "LevelEvent":
                    // Unlike the conditions, LevelEvent also takes ownEvent.Owner, so this case
                    // reads a member of ownEvent before construction.
                    LevelEvent levelEvent = new LevelEvent(ownEvent.Owner, ownEvent);
                    return levelEvent.FromXml(xml);

                case "AndCondition":
                    AndCondition andCondition = new AndCondition(ownEvent);
                    return andCondition.FromXml(xml);

                case "OrCondition":
                    OrCondition orCondition = new OrCondition(ownEvent);
                    return orCondition.FromXml(xml);

                case "NotCondition":
                    NotCondition notCondition = new NotCondition(ownEvent);
                    return notCondition.FromXml(xml);

                case "PreCondition":
                    PreCondition preCondition = new PreCondition(ownEvent);
                    return preCondition.FromXml(xml);

                case "LevelCondition":
                    LevelCondition levelCondition = new LevelCondition(ownEvent);
                    return levelCondition.FromXml(xml);

                case "ButtonClickCondition":
                    ButtonClickCondition buttonClickCondition = new ButtonClickCondition(ownEvent);
                    return buttonClickCondition.FromXml(xml);

                case "TriggerEventCondition":
                    TriggerEventCondition triggerEventCondition = new TriggerEventCondition(ownEvent);
                    return triggerEventCondition.FromXml(xml);

                case "EventCompleteCondition":
                    EventCompleteCondition eventCompleteCondition = new EventCompleteCondition(ownEvent);
                    return eventCompleteCondition.FromXml(xml);

                case "MobDestroyCondition":
                    MobDestroyCondition mobDestroyCondition = new MobDestroyCondition(ownEvent);
                    return mobDestroyCondition.FromXml(xml);

                case "MobDeathCondition":
                    MobDeathCondition mobDeathCondition = new MobDeathCondition(ownEvent);
                    return mobDeathCondition.FromXml(xml);

                case "AttributeCompareCondition":
                    AttributeCompareCondition attributeCompareCondition = new AttributeCompareCondition(ownEvent);
                    return attributeCompareCondition.FromXml(xml);

                case "UseSkillCondition":
                    UseSkillCondition useSkillCondition = new UseSkillCondition(ownEvent);
                    return useSkillCondition.FromXml(xml);

                default:
                    CommonLogger.Error($"[BaseEvent.FromXml] Node Name {xml.Name} doesn't defined.");
                    return null;
            }
        }

        /// <summary>
        /// Has no default branch or logging. An unknown action element yields null just like a
        /// recognised one whose FromXml returns null.
        /// </summary>
        public virtual BaseAction LoadActionFromXml(XmlNode xml, BaseEvent ownEvent)
        {
            switch (xml.Name)
            {
                case "ControlInteractiveObjAction":
                    ControlInteractiveObjAction controlInteractiveObjAction = new ControlInteractiveObjAction(ownEvent);
                    return controlInteractiveObjAction.FromXml(xml);

                case "WaitAction":
                    WaitAction waitAction = new WaitAction(ownEvent);
                    return waitAction.FromXml(xml);

                case "LogAction":
                    LogAction logAction = new LogAction(ownEvent);
                    return logAction.FromXml(xml);

                case "ResetEventAction":
                    ResetEventAction resetEventAction = new ResetEventAction(ownEvent);
                    return resetEventAction.FromXml(xml);

                case "WaitButtonClickAction":
                    WaitButtonClickAction waitButtonClickAction = new WaitButtonClickAction(ownEvent);
                    return waitButtonClickAction.FromXml(xml);
            }

            return null;
        }

        /// <summary>
        /// The base version finds no player for any id.
        /// </summary>
        public virtual Player GetPlayer(uint id)
        {
            return null;
        }

        /// <summary>
        /// Returns an empty array whatever indexs holds. For example, three requested indexes still
        /// give length 0, so callers must check the length before indexing.
        /// </summary>
        public virtual bool[] GetPlayerEventFlag(uint id, int[] indexs)
        {
            return new bool[0];
        }

        /// <summary>
        /// The base version ignores the write.
        /// </summary>
        public virtual void SetPlayerEventFlag(int index, bool value)
        {
        }
    }
}
