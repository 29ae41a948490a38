namespace Zenlebex.Sqs.Common.Class
{
    /// <summary>
    /// A visual effect shown on the actor for Duration seconds.
    /// </summary>
    public class EffectState : BaseState
    {
        public string EffectID { get; private set; }

        /// <summary>
        /// Whether the effect is stopped when the state ends, or left to finish by itself.
        /// </summary>
        public bool StopEffectWhenLeave { get; private set; }

        public EffectState(string effectID, float duration, bool stopEffectWhenLeave)
            : base(duration)
        {
            EffectID = effectID;
            StopEffectWhenLeave = stopEffectWhenLeave;
        }
    }
}
