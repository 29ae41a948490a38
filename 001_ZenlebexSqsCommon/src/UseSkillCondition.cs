/*
 * Becomes satisfied the first time the owner uses a skill of the attack type named in the
 * AttackType attribute. The subscription to skill-used events is added in OnEnable and removed in
 * OnDisable.
 */
using AttackType = Zenlebex.Sqs.Common.Class.Character.AttackType;
using System.Xml;

namespace Zenlebex.Sqs.Common
{
    public class UseSkillCondition : BaseCondition
    {

        private AttackType _attackType;

        public UseSkillCondition(BaseEvent ownEvent)
            : base(ownEvent) { }

        public override BaseEvent FromXml(XmlNode xml)
        {
            _children = null;
            _attackType = (AttackType)System.Enum.Parse(typeof(AttackType), xml.Attributes["AttackType"].Value);

            return this;
        }

        private void OnSkillUsed(uint id, AttackType attackType)
        {
            // The registration is not keyed by user, so events from other IDs are dropped here.
            if (id != _owner)
            {
                return;
            }

            // A matching type sets the condition satisfied, and nothing in this handler clears it
            // again.
            if (attackType == _attackType)
            {
                IsSatisfied = true;
            }
        }

        protected override void OnEnable()
        {
            EventCenter.RegisterSkillUsedEvent(OnSkillUsed);
        }

        protected override void OnDisable()
        {
            EventCenter.DeregisterSkillUsedEvent(OnSkillUsed);
        }
    }
}
