namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// A character's role, the ABILITY_TYPE byte of its row; 0 is a row without one.
    /// </summary>
    public enum CharacterAbilityType
    {
        Attack = 1,
        Defense,
        Subsidiary,
    }
}
