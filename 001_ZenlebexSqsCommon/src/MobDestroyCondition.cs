/*
 * Uses the same counting scheme as the death condition, but it is driven by mob-destroy events.
 * FromXml parses MobIds, Count and SelfKill. OnEnable and OnDisable add and remove OnMobDestroyed
 * for each configured ID. Each matching destroy advances a tally until it reaches the target, and
 * Reset clears the tally so the condition can be counted again.
 */
using System;
using System.Linq;
using System.Xml;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// 怪物销毁事件条件
    /// </summary>
    public class MobDestroyCondition : BaseCondition
    {

        /// <summary>
        /// Parsed from the MobIds attribute and left null when that attribute is missing.
        /// </summary>
        private uint[] _mobIDs;
        private int _count;

        /// <summary>
        /// 是否玩家自己击杀
        /// </summary>
        private bool _selfKill;
        private int _processingCount;

        public MobDestroyCondition(BaseEvent ownEvent) : base(ownEvent) { }

        public override BaseEvent FromXml(XmlNode xml)
        {
            _children = null;

            if (xml.Attributes["MobIds"] != null)
            {
                // Comma and space both separate IDs and empty pieces are dropped, so "7,,8" gives
                // two IDs.
                string[] strs = xml.Attributes["MobIds"].Value.Split(", ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                _mobIDs = new uint[strs.Length];

                for (int i = 0; i < _mobIDs.Length; i++)
                {
                    _mobIDs[i] = uint.Parse(strs[i]);
                }
            }

            if (xml.Attributes["Count"] != null)
            {
                _count = int.Parse(xml.Attributes["Count"].Value);
            }

            if (xml.Attributes["SelfKill"] != null)
            {
                _selfKill = bool.Parse(xml.Attributes["SelfKill"].Value);
            }
            return this;
        }

        public override void Reset()
        {
            _processingCount = 0;
            base.Reset();
        }


        private void OnMobDestroyed(uint mobId, uint attacker, bool isBoss)
        {
            // When self-kill is required, only destroys whose attacker equals the owner are
            // counted.
            if (_selfKill && _owner != attacker)
            {
                return;
            }

            // Membership is tested with LINQ Contains over the configured IDs.
            if (!_mobIDs.Contains(mobId))
            {
                return;
            }

            _processingCount += 1;
            // With Count 2 and IDs {7, 8}, destroying 7 and then 8 raises the tally to 2 and
            // satisfies the condition.
            if (_processingCount >= _count)
            {
                IsSatisfied = true;
            }
        }

        protected override void OnEnable()
        {
            for (int i = 0; i < _mobIDs.Length; i++)
            {
                EventCenter.RegisterMobDestroyEvent(_mobIDs[i], OnMobDestroyed);
            }
        }

        protected override void OnDisable()
        {
            for (int i = 0; i < _mobIDs.Length; i++)
            {
                EventCenter.DeregisterMobDestroyEvent(_mobIDs[i], OnMobDestroyed);
            }
        }
    }
}
