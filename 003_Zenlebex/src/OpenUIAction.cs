/*
 * Opens one system UI screen named in XML and finishes in the same call.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using System.Xml;

/// <summary>
/// 动画时间轴动作
/// 打开指定UI
/// </summary>
public class OpenUIAction : BaseAction
{
    private UIManager.SystemUIType _uiType;

    public OpenUIAction(BaseEvent ownEvent) : base(ownEvent)
    {
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute node_attr in node.Attributes)
        {
            switch (node_attr.Name)
            {
                case "UIType":
                    // Enum.Parse is case-sensitive and throws when the text matches no
                    // SystemUIType member, so an unknown UIType makes loading this action fail.
                    _uiType = (UIManager.SystemUIType)System.Enum.Parse(typeof(UIManager.SystemUIType), node_attr.Value);
                    break;
                case "CanSkip":
                    _canSkip = bool.Parse(node_attr.Value);
                    break;
                default:
                    break;
            }
        }
        return base.FromXml(node);
    }

    public override void ProcessAction()
    {
        // A skipped action finishes without opening the UI.
        if (_isSkip)
        {
            IsFinish = true;
            return;
        }
        UIManager.Instance.OpenUI(_uiType, true);
        IsFinish = true;
    }
}
