namespace Zenlebex.Framework
{
    /// <summary>
    /// Spawn pools, one per name (ResourceManager.InitPools). Player and UI keep their objects
    /// across scene changes.
    /// </summary>
    public enum PoolType
    {
        Default,
        Player,
        UI,
        LAYER_UI,
        Asset,
        Prefab,
        Unit,
        Follower,
        Mob,
        Effect,
        BATTLE,
        // The team and its heroes, reused from stage to stage: kept like the player's.
        RECYCLE = Player,
        TEMP,
    }
}
