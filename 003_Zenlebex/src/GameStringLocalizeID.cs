/// <summary>
/// SystemMessage ids of the battle's own texts.
/// </summary>
public enum GameStringLocalizeID : uint
{
    /// <summary>
    /// The stage-clear message shown after the boss falls.
    /// </summary>
    G_SCORE_MSSION_CHC = 2408,
    /// <summary>
    /// Title before the world boss damage total.
    /// </summary>
    WORLD_BOSS_ROUND = 9926,
}
