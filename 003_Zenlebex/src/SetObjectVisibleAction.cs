/*
 * Shows or hides an object found by a path set in XML, through UIManager, and finishes in the same
 * call.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using System.Xml;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// 动画时间轴ation
/// 设置物体是否可见
/// </summary>
public class SetObjectVisibleAction : BaseAction
{
    /// <summary>
    /// 全路径, 例如 UIRoot/CommonUI/Node是Canvas下某节点
    /// </summary>
    private string _fullPath;
    private bool _visible;

    public SetObjectVisibleAction(BaseEvent ownEvent) : base(ownEvent)
    {
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute node_attr in node.Attributes)
        {
            switch (node_attr.Name)
            {
                case "FullPath":
                    // Backslashes become forward slashes, so the path reaches UIManager with "/"
                    // separators only.
                    _fullPath = node_attr.Value.Replace("\\", "/");
                    break;
                case "Visible":
                    // bool.Parse accepts "true" or "false" in any letter case and throws on
                    // anything else. If the attribute is absent, _visible stays false and the
                    // object is hidden.
                    _visible = bool.Parse(node_attr.Value);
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
        // When skipped, the object's visibility is left as it is.
        if (_isSkip)
        {
            IsFinish = true;
            return;
        }
        UIManager.Instance.SetGameObjectVisible(_fullPath, _visible);
        IsFinish = true;
    }
}
