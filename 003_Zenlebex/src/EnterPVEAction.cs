/*
 * Unless skipped, asks GameNetwork to enter the PVE level given by LevelID, passing zeros and null
 * for the remaining arguments. It finishes in the same call either way.
 */
using System.Xml;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

public class EnterPVEAction : BaseAction
{
    private int _levelID;

    public EnterPVEAction(BaseEvent ownEvent)
        : base(ownEvent)
    {
        // Empty
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute attribute in node.Attributes)
        {
            switch (attribute.Name)
            {
                case "LevelID":
                    // Parsed with int.Parse, so a LevelID that is not a number throws while the
                    // XML is read.
                    _levelID = int.Parse(attribute.Value);
                    break;
                case "CanSkip":
                    _canSkip = bool.Parse(attribute.Value);
                    break;
                default:
                    break;
            }
        }

        return base.FromXml(node);
    }

    public override void ProcessAction()
    {
        if (!_isSkip)
        {
            GameNetwork.EnterGame(_levelID, 0, 0, null);
        }

        IsFinish = true;
    }
}
