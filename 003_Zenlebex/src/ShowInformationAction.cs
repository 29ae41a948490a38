/*
 * Shows an information box with a line of conversation text, or hides the box, as one instant
 * timeline step. The text is looked up by the TextID and TextIndex pair. UIManager then either
 * shows it with the given reveal interval and effect name, or hides the box.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using System.Xml;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// 动画时间轴动作
/// 显示或隐藏信息框
/// Xml静态调用
/// </summary>
public class ShowInformationAction : BaseAction
{
    /// <summary>
    /// 文本ID
    /// </summary>
    private int _textId;
    /// <summary>
    /// Position of the line within the conversation named by _textId; both values are passed to
    /// ConversationAttributeData.GetConversation.
    /// </summary>
    private int _textIdx;
    /// <summary>
    /// 字体显示间隔 从左到右逐渐显示
    /// </summary>
    private float _interval;
    /// <summary>
    /// 特效名称 在UIManager-SequenceFrameDB.asset中
    /// </summary>
    private string _effect;
    /// <summary>
    /// 显示或隐藏
    /// </summary>
    private bool _show;

    public ShowInformationAction(BaseEvent ownEvent) : base(ownEvent)
    {
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute node_attr in node.Attributes)
        {
            switch (node_attr.Name)
            {
                case "Show":
                    _show = bool.Parse(node_attr.Value);
                    break;
                case "TextID":
                    _textId = int.Parse(node_attr.Value);
                    break;
                case "TextIndex":
                    _textIdx = int.Parse(node_attr.Value);
                    break;
                case "Interval":
                    // float.Parse uses the current culture, so the decimal separator written in
                    // the XML must match that culture.
                    _interval = float.Parse(node_attr.Value);
                    break;
                case "Effect":
                    _effect = node_attr.Value;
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
        if (_isSkip)
        {
            IsFinish = true;
            return;
        }
        // The text is fetched before the show-or-hide choice; when hiding, the fetched text is not
        // used.
        string text = ConversationAttributeData.GetConversation(_textId, _textIdx);
        if (_show)
        {
            // _interval and _effect are passed unchanged; if their attributes are absent they are
            // 0 and null.
            UIManager.Instance.ShowInformation(text, _interval, _effect);
        }
        else
        {
            UIManager.Instance.HideInformation();
        }
        IsFinish = true;
    }
}
