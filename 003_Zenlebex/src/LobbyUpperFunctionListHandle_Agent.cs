/// <summary>
/// The upper bar's reaction to the agent's property changes.
/// </summary>
public partial class LobbyUpperFunctionListHandle
{
    /// <summary>
    /// Redraws the value of the changed property: gold, gems, friend points or energy.
    /// </summary>
    private void AgentPropertyChangeHandler(byte propID, object value)
    {
        switch ((LobbyAgent.Prop)propID)
        {
            case LobbyAgent.Prop.GamePoint:
                GoldValueLabel.text = Server.Agent.GamePoint.ToString();
                break;
            case LobbyAgent.Prop.MallPoint:
                GemValueLabel.text = Server.Agent.MallPoint.ToString();
                break;
            case LobbyAgent.Prop.FriendPoint:
                HeartValueLabel.text = Server.Agent.FriendPoint.ToString();
                break;
            case LobbyAgent.Prop.Energy:
                LobbyUIManager.Instance.CurrentEnergy = Server.Agent.Energy;
                RefreshEnergy();
                break;
        }
    }
}
