namespace Zenlebex.Sqs.Common.Class
{
    /// <summary>
    /// The cooldown before a player may switch back to a character.
    /// </summary>
    public class CharacterCDTimeState : CDTimeState
    {
        public ulong CharID { get; private set; }

        public CharacterCDTimeState(ulong charID, float duration)
            : base(duration)
        {
            CharID = charID;
        }
    }
}
