namespace Zenlebex.Framework
{
    /// <summary>
    /// Config "LocalizeVersion": the language version; its name is the folder of the localized
    /// prefabs and the suffix of the localized bundles.
    /// </summary>
    public enum LocalizeVersionType
    {
        CH,
        Chinese_Simple,
    }
}
