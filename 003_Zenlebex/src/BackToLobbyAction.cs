/*
 * Event action that reads a CanSkip flag from its XML attributes. When processed, it marks itself
 * finished and, unless _isSkip is set, sends the client back to the lobby through GameNetwork.
 */
using System.Xml;
using Zenlebex.Sqs.Common;

/// <summary>
/// 战斗回
/// </summary>
public class BackToLobbyAction : BaseAction
{
    public BackToLobbyAction(BaseEvent ownEvent)
        : base(ownEvent)
    {
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute attr in node.Attributes)
        {
            switch (attr.Name)
            {
                case "CanSkip":
                    // bool.Parse accepts only "true" or "false", in any case, and throws on other
                    // text.
                    this._canSkip = bool.Parse(attr.Value);
                    break;
                default:
                    break;
            }
        }
        return base.FromXml(node);
    }

    public override void ProcessAction()
    {
        IsFinish = true;
        if (!_isSkip)
        {
            GameNetwork.BackToLobby();
        }
    }
}
