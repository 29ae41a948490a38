namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// AI type enumeration.
    /// </summary>
    public enum AITypeEnum : byte
    {
        /// <summary>
        /// Attack AI.
        /// </summary>
        Attack = 0, //攻擊型

        /// <summary>
        /// Defence AI.
        /// </summary>
        Defence = 1, //防禦型

        /// <summary>
        /// Support AI.
        /// </summary>
        Support = 2, //輔助型

        /// <summary>
        /// No AI style: a hero the player leads.
        /// </summary>
        Normal = 3,
    }
}
