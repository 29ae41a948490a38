namespace Zenlebex.Framework
{
    /// <summary>
    /// Lifetime bucket of a cached asset: kept for the whole run, until the scene is released, or
    /// until the stage ends. The other names are the same buckets as the game code calls them.
    /// </summary>
    public enum ResourceStoreType
    {
        StoreForPermanent,
        StoreForScene,
        StoreForStage,
        Permanent = StoreForPermanent,
        Persistent = StoreForPermanent,
        UnityBundle = StoreForStage,
        Temporary = StoreForStage,
    }
}
