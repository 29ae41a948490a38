/// <summary>
/// Types of the entities the game server creates in the lobby sync tree, as the byte sent with
/// each entity.
/// </summary>
public static class EntityType
{
    /// <summary>
    /// The logged-in player's lobby agent.
    /// </summary>
    public const byte ServerPlayer = 0;
}
