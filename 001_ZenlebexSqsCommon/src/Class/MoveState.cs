namespace Zenlebex.Sqs.Common.Class
{
    /// <summary>
    /// A forced move over Distance in Duration seconds; whoever handles the actor's
    /// EnterState moves it. Character holds its action lock meanwhile.
    /// </summary>
    public class MoveState : TimerState
    {
        public enum MoveType
        {
            Sprint,
            SprintBack,
            Knockback,
        }

        public MoveType Type { get; set; }

        public float Distance { get; set; }

        /// <summary>
        /// Whether the actor's collider is off during the move.
        /// </summary>
        public bool IsCloseCollider { get; set; }

        public MoveState(MoveType type, float distance, float duration)
            : base(duration)
        {
            StateType = STATE_TYPE.Move;
            Type = type;
            Distance = distance;
        }
    }
}
