namespace Zenlebex.Sqs.Common.Class
{
    /// <summary>
    /// The time an actor lies dead. With ReviveWhenLeave a character revives when it ends.
    /// </summary>
    public class DeathState : TimerState
    {
        public bool ReviveWhenLeave { get; set; }

        public DeathState(float duration, bool reviveWhenLeave)
            : base(duration)
        {
            StateType = STATE_TYPE.Death;
            ReviveWhenLeave = reviveWhenLeave;
        }

        public override void OnLeaveState(Actor actor)
        {
            base.OnLeaveState(actor);
            if (ReviveWhenLeave && actor is Character)
            {
                ((Character)actor).OnRevive();
            }
        }
    }
}
