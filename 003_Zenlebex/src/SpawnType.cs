/// <summary>
/// What a spawn point places; stored by name in the spawn data. The editor's names for the same
/// kinds share their values.
/// </summary>
public enum SpawnType
{
    Mob,
    Player,
    Friend,
    Goal,
    RandomPlayer,
    Destructible,
    Bullet,
    SpawnPoint = Mob,
    FriendStartPoint = Friend,
    GoalPoint = Goal,
    Treasure = Destructible,
    Interact = Bullet,
}
