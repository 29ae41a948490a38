/*
 * Satisfied when every player event flag listed in FlagIDs is set for the owner. FromXml parses
 * the flag IDs. CheckSatisfied queries the flags once and caches the answer until Reset clears the
 * cache. While the condition is enabled, flag-change events for the owner query the flags again
 * and update IsSatisfied directly.
 */
using Zenlebex.Framework.Logging;
using System.Xml;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// 前置条件(玩家对象的flag数组中对应项全部为true时满足）
    /// </summary>
    public class PreCondition : BaseCondition
    {
        private int[] _flagIDs;

        /// <summary>
        /// Set once IsSatisfied has been computed, so later CheckSatisfied calls return the cached
        /// value without querying flags.
        /// </summary>
        private bool _isInit;

        public PreCondition(BaseEvent ownEvent) : base(ownEvent) { }

        public override BaseEvent FromXml(XmlNode xml)
        {
            _children = null;

            if (xml.Attributes["FlagIDs"] != null)
            {
                string[] strs = xml.Attributes["FlagIDs"].Value.Split(", ".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

                // If no IDs remain after splitting, the array is empty and the condition is marked
                // satisfied at once.
                if (strs.Length > 0)
                {
                    _flagIDs = new int[strs.Length];
                    for (int i = 0; i < strs.Length; i++)
                    {
                        _flagIDs[i] = int.Parse(strs[i]);
                    }
                }
                else
                {
                    _flagIDs = new int[0];
                    IsSatisfied = true;
                }
            }

            return this;
        }


        public override bool CheckSatisfied()
        {
            if (_isInit)
            {
                return IsSatisfied;
            }

            IsSatisfied = CheckAttributeSatisfied();
            _isInit = true;

            return IsSatisfied;
        }

        public override void Reset()
        {
            // The cache is cleared first so the CheckSatisfied call at the end queries the flags
            // again instead of returning the old value. The condition is re-enabled and
            // re-evaluated here, so it has a current result right after reset without waiting for
            // a flag change.
            _isInit = false;
            base.Reset();
            IsEnable = true;
            CheckSatisfied();
        }

        private void OnEventFlagChanged(bool[] eventFlag)
        {
            // The array passed in by the event is not used; flags are fetched again for just the
            // configured IDs, and _isInit is left untouched.
            IsSatisfied = CheckAttributeSatisfied();
        }

        private bool CheckAttributeSatisfied()
        {
            bool[] playerFlag = EventSystem.Utility.GetPlayerEventFlag(_owner, _flagIDs);
            bool isAllSatisfied = true;

            if (playerFlag != null)
            {
                // Every returned flag must be true, so an empty result passes, while a missing
                // flag array is logged and treated as not satisfied.
                for (int i = 0; i < playerFlag.Length; i++)
                {
                    if (!playerFlag[i])
                    {
                        isAllSatisfied = false;
                        break;
                    }
                }
                return isAllSatisfied;
            }
            else
            {
                CommonLogger.Error("[PreCondition.CheckAttributeSatisfied]Can't find player's eventFlag!");
                return false;
            }
        }

        protected override void OnEnable()
        {
            EventCenter.RegisterEventFlagChangedEvent(_owner, OnEventFlagChanged);
        }

        protected override void OnDisable()
        {
            EventCenter.DeregisterEventFlagChangedEvent(_owner, OnEventFlagChanged);
        }
    }
}
