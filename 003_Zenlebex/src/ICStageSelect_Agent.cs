/// <summary>
/// The infinite-challenge select's reaction to the agent's property changes.
/// </summary>
public partial class ICStageSelect
{
    /// <summary>
    /// The join count or its maximum changed.
    /// </summary>
    private void AgentPropertyChangeHandler(byte propID, object value)
    {
        RefreshCanChallengeCount();
    }
}
