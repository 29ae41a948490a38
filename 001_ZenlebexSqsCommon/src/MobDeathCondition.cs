/*
 * Counts deaths of a configured set of mob IDs and marks the condition satisfied once the tally
 * reaches a target. FromXml reads the ID list, target count and self-kill flag from attributes.
 * OnEnable subscribes OnMobDeath once per configured ID and OnDisable unsubscribes the same way,
 * so FromXml must have filled the ID list before either runs. Reset zeroes the tally before the
 * base reset so counting can start over.
 */
using System;
using System.Xml;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// 怪物死亡事件条件
    /// </summary>
    public class MobDeathCondition : BaseCondition
    {
        /// <summary>
        /// 要达成条件的怪物
        /// </summary>
        private uint[] _mobIDs;

        /// <summary>
        /// Target number of qualifying deaths; it stays 0 if the Count attribute is absent, and
        /// then the first qualifying death satisfies the condition.
        /// </summary>
        private int _count;

        /// <summary>
        /// 是否玩家自己击杀
        /// </summary>
        private bool _selfKill;

        /// <summary>
        /// 已达成的数量
        /// </summary>
        private int _processingCount;

        public MobDeathCondition(BaseEvent ownEvent) : base(ownEvent) { }

        public override BaseEvent FromXml(XmlNode xml)
        {
            _children = null;

            if (xml.Attributes["MobIds"] != null)
            {
                // Splits on both comma and space and drops empty pieces, so "101, 102" yields two
                // IDs; a non-numeric piece makes uint.Parse throw.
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


        private void OnMobDeath(uint mobId, uint attacker, bool isBoss)
        {
            // When self-kill is required, a death credited to any attacker other than the owner is
            // ignored.
            if (_selfKill && _owner != attacker)
            {
                return;
            }

            bool isContained = false;
            // Membership is checked again here rather than relying on how the event center routes
            // events to the per-ID registrations.
            for (int i = 0; i < _mobIDs.Length; i++)
            {
                if (_mobIDs[i] == mobId)
                {
                    isContained = true;
                    break;
                }
            }
            if (!isContained)
            {
                return;
            }

            _processingCount += 1;
            // The >= test keeps the condition satisfied after further deaths; with Count 3 it
            // becomes satisfied on the third matching death.
            if (_processingCount >= _count)
            {
                IsSatisfied = true;
            }
        }

        protected override void OnEnable()
        {
            for (int i = 0; i < _mobIDs.Length; i++)
            {
                EventCenter.RegisterMobDeathEvent(_mobIDs[i], OnMobDeath);
            }
        }

        protected override void OnDisable()
        {
            for (int i = 0; i < _mobIDs.Length; i++)
            {
                EventCenter.DeregisterMobDeathEvent(_mobIDs[i], OnMobDeath);
            }
        }
    }
}
