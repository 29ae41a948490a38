/*
 * Sends the team leader toward a fixed point read from XML and finishes at once, without waiting
 * for the leader to arrive.
 */
using Zenlebex.Sqs.Common;
using System.Xml;
using UnityEngine;
using Zenlebex.Sqs.Common.Class;

public class MovePlayerAction : BaseAction
{
    /// <summary>
    /// 移动的目标位置
    /// </summary>
    private Vector3 _position;

    public MovePlayerAction(BaseEvent ownEvent) : base(ownEvent)
    {
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute node_attr in node.Attributes)
        {
            switch (node_attr.Name)
            {
                case "Position":
                    _position = CommonUtility.ParseStringToVector3(node_attr.Value);
                    break;
                default:
                    break;
            }
        }
        return base.FromXml(node);
    }

    public override void ProcessAction()
    {
        // Move is called on the leader's entry in ClientPlayers. Only when it returns true does
        // the code clear the local player's target, place and show the move marker at the
        // destination, and turn off ClientPVEPlayer auto control.
        if (GameNetwork.PVETeam.ClientPlayers[GameNetwork.PVETeam.LeaderIndex].Move(_position, 0f))
        {
            GameNetwork.LocalPlayer.Target = null;
            MovementController mc = GameNetwork.PVETeam.TeamController.GetComponent<MovementController>();
            mc.MoveTarget.transform.position = _position;
            mc.MoveTarget.SetActive(true);
            ClientPVEPlayer.EnableAutoControl = false;
        }
        IsFinish = true;
    }

    /// <summary>
    /// Only the finish flag is cleared; the position read from XML is kept for a later run.
    /// </summary>
    public override void Reset()
    {

        IsFinish = false;
    }
}
