/*
 * A reusable timer state that plays a motion on the actor it was built with: entering plays the
 * current MotionID and leaving stops the motion. Assigning MotionID plays the new motion at once.
 */
namespace Zenlebex.Sqs.Common.Class
{
    /// <summary>
    /// ??須狀態
    /// </summary>
    public class MotionState : TimerState
    {
        private Actor _actor;

        private MotionIDType _motionID;
        /// <summary>
        /// 动作ID
        /// </summary>
        public MotionIDType MotionID
        {
            get { return _motionID; }
            set
            {
                _motionID = value;
                OnEnterState(_actor);
            }
        }

        public MotionState(Actor actor, MotionIDType motionID, float duration)
            : base(duration)
        {
            StateType = STATE_TYPE.Motion;
            _motionID = motionID;
            _actor = actor;
        }

        public override void OnEnterState(Actor actor)
        {
            // Uses the stored actor, not the argument passed in.
            _actor.PlayMotion(MotionID);
        }

        public override void OnLeaveState(Actor actor)
        {
            _actor.StopMotion();
        }

    }
}
