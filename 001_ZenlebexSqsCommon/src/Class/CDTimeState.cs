using System;
using UnityEngine;

namespace Zenlebex.Sqs.Common.Class
{
    /// <summary>
    /// A skill cooldown. Setting Duration restarts it.
    /// </summary>
    public class CDTimeState : BaseState
    {
        public int SkillID { get; private set; }

        /// <summary>
        /// Seconds left, exactly 0 once the cooldown is over.
        /// </summary>
        public float CD
        {
            get { return Math.Max(0f, EndTime - Time.time); }
        }

        /// <summary>
        /// Part of the cooldown still left, from 1 down to 0; 0 for a zero duration.
        /// </summary>
        public float CDRatio
        {
            get { return Duration > 0f ? CD / Duration : 0f; }
        }

        public CDTimeState(int skillID, float duration)
            : base(duration)
        {
            SkillID = skillID;
        }

        protected CDTimeState(float duration)
            : base(duration)
        {
        }
    }
}
