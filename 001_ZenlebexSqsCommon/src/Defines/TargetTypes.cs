namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// What a schedule row's TARGET_ID points at, read by name from TARGET_TYPE. None is a row
    /// that gave no TARGET_TYPE.
    /// </summary>
    public enum TargetTypes
    {
        None,
        /// <summary>
        /// TARGET_ID is a FunctionAttributeData ID.
        /// </summary>
        Function,
    }
}
