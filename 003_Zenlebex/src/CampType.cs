/// <summary>
/// The side a spawned actor fights on; its value is the actor's Camp. Camp2 is the player's side
/// (followers are camp 1), Camp3 the mobs' side (camp 2), Camp1 neither.
/// </summary>
public enum CampType
{
    Camp1,
    Camp2,
    Camp3,
}
