namespace Zenlebex.Framework
{
    /// <summary>
    /// Config "ResourceMode": Emulator (0) loads from the Resources folder, Remote from downloaded
    /// bundles.
    /// </summary>
    public enum ResourceModeType
    {
        Emulator,
        Remote,
    }
}
