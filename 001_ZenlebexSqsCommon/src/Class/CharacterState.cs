namespace Zenlebex.Sqs.Common.Class
{
    /// <summary>
    /// Combat state of a character, kept on Character and PlayerCharacter.
    /// </summary>
    public enum CharacterState
    {
        NotDeath,
        /// <summary>
        /// Dodging: bullets pass through.
        /// </summary>
        Evading,
    }
}
