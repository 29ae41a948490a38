/// <summary>
/// The arena screen's reaction to the agent's property changes.
/// </summary>
public partial class PVPMainFunctionHandle
{
    /// <summary>
    /// The daily join count or the challenge cooldown changed.
    /// </summary>
    private void AgentPropertyChangeHandler(byte propID, object value)
    {
        if ((LobbyAgent.Prop)propID == LobbyAgent.Prop.PvPRemainCount)
        {
            ReFreshPredayJoinCountLabel();
        }
        else
        {
            ChallengeCDTimer.ResetTimer(Timer.TimerType.Reciprocal, (float)Server.Agent.PvPCDTime.TotalSeconds);
            if (Server.Agent.PvPCDTime.Ticks != 0)
            {
                _isInChallengeCD = true;
            }
            RefreshChallengeButtonStatus();
        }
    }
}
