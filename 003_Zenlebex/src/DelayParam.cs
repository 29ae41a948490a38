/// <summary>
/// 延遲參數
/// </summary>
public struct DelayParam
{
    #region member
    /// <summary>
    /// Delay length, set by the constructor or Reset.
    /// </summary>
    public float TimeToWait;
    /// <summary>
    /// Zeroed by the constructor and Reset; nothing in this struct advances it.
    /// </summary>
    public float During;
    #endregion
    #region property
    public bool Starting
    {
        get;
        private set;
    }

    public uint TargetID
    {
        get;
        private set;
    }
    #endregion
    #region method
    public DelayParam(float timeToWait) : this()
    {
        TimeToWait = timeToWait;
        During = 0;
        Starting = false;
    }

    /// <summary>
    /// Marks the delay as started for targetID without touching During; calling it on a copy leaves
    /// the original unchanged.
    /// </summary>
    public void StartDelay(uint targetID)
    {
        Starting = true;
        TargetID = targetID;
    }

    /// <summary>
    /// Same reset as the constructor, for reuse of an existing value.
    /// </summary>
    public void Reset(float timeToWait)
    {
        TimeToWait = timeToWait;
        During = 0;
        Starting = false;
    }
    #endregion
}
