/*
 * A timer state for waiting that adds LockMove and LockRot flags; StateManager.SetWaitingState
 * sets the duration and both flags each time.
 */
namespace Zenlebex.Sqs.Common.Class
{
    public class WaitingState : TimerState
    {
        public bool LockMove { get; set; }

        public bool LockRot { get; set; }

        public WaitingState(float duration, bool lockMove, bool lockRot)
            : base(duration)
        {
            StateType = STATE_TYPE.Waiting;
            LockMove = lockMove;
            LockRot = lockRot;
        }
    }
}
