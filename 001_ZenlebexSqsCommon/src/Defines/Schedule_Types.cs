namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// How a schedule row's window repeats, read by name from SCHEDULE_TYPE.
    /// </summary>
    public enum Schedule_Types
    {
        /// <summary>
        /// Once, from START_DATE START_TIME to END_DATE END_TIME.
        /// </summary>
        Date,
        /// <summary>
        /// Every day from START_TIME to END_TIME.
        /// </summary>
        Everyday,
        /// <summary>
        /// From START_WEEK to END_WEEK, from START_TIME to END_TIME on each of those days.
        /// </summary>
        Weekly,
        /// <summary>
        /// From the day of START_DATE to the day of END_DATE each month, within the times.
        /// </summary>
        Monthly,
    }
}
