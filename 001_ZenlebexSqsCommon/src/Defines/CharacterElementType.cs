namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// A character's element, the ELEMENT byte of its row; None is drawn as wood.
    /// </summary>
    public enum CharacterElementType
    {
        None,
        Element_Water,
        Element_Fire,
        Element_Light,
        Element_Dark,
    }
}
