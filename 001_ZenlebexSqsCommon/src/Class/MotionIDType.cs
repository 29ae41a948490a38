namespace Zenlebex.Sqs.Common.Class
{
    /// <summary>
    /// Animation motions. A higher value takes over a lower one in StateManager.SetMotionState,
    /// and only motions up to 10 are cut by StateManager.InterruptStates, so the death motions
    /// start at 11.
    /// </summary>
    public enum MotionIDType
    {
        Idle = 0,
        IDLE = 1,
        IdleSp = 2,
        WAIT = 3,
        MODE = 4,
        Dash = 5,
        Special = 6,
        VICTORY = 7,
        Death = 11,
        Die = 12,
        /// <summary>
        /// Past every motion; the initial value of a state that plays none.
        /// </summary>
        LastType,
    }
}
