using System.Collections.Generic;

/// <summary>
/// Tuning constants of the battle, by code.
/// 11000002: HP ratio under which an auto-controlled hero is swapped for the fittest one.
/// </summary>
public static class Gconst
{
    private static readonly Dictionary<uint, float> _codes = new Dictionary<uint, float>
    {
        { 11000002, 0.3f },
    };

    public static float Code(uint code)
    {
        return _codes[code];
    }
}
