/// <summary>
/// How a stage's spawn data is laid out: one list of points, or one group per wave.
/// </summary>
public enum SpawnModeType
{
    Normal,
    Wave,
}
