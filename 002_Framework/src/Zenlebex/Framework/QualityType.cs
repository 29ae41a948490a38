namespace Zenlebex.Framework
{
    /// <summary>
    /// Graphics quality setting; the value is also the engine's quality level index.
    /// </summary>
    public enum QualityType
    {
        Low,
        Medium,
        High,
        Best,
        Best_RealShadow,
    }
}
