/*
 * Finishes only once a chosen system UI opens. ProcessAction registers OnUIOpend with EventCenter
 * for that UI type, and the callback sets IsFinish when the reported type matches. OnFinish, Reset
 * and Remove each deregister the callback if _isProcessing shows it was registered.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using System.Xml;
using System;

/// <summary>
/// 动画时间轴动作
/// 等待指定UI打开时完成
/// </summary>
public class WaitForOpenUIAction : BaseAction
{
    private UIManager.SystemUIType _uiType;

    public WaitForOpenUIAction(BaseEvent ownEvent) : base(ownEvent)
    {
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute node_attr in node.Attributes)
        {
            switch (node_attr.Name)
            {
                case "UIType":
                    // Enum.Parse throws on a name that is not a SystemUIType member, so a bad
                    // UIType makes loading this action fail.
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
        if (_isSkip)
        {
            IsFinish = true;
            return;
        }
        // The callback is registered under the enum's integer value, and OnUIOpend compares
        // against that same value.
        EventCenter.RegisterOpenUIEvent((int)_uiType, OnUIOpend);
        _isProcessing = true;
    }

    public override void Reset()
    {
        if (_isProcessing)
        {
            EventCenter.DeregisterOpenUIEvent((int)_uiType, OnUIOpend);
        }
        // Cleared so that a later Reset or Remove does not deregister again before ProcessAction
        // has run.
        _isProcessing = false;
        IsFinish = false;
    }

    public override void Remove()
    {
        if (_isProcessing)
        {
            EventCenter.DeregisterOpenUIEvent((int)_uiType, OnUIOpend);
        }
        base.Remove();
    }

    private void OnUIOpend(int uiType)
    {
        // The type is compared again because the callback receives the opened UI's type id as its
        // argument.
        if ((int)_uiType == uiType)
        {
            IsFinish = true;
        }
    }

    protected override void OnFinish()
    {
        if (_isProcessing)
        {
            EventCenter.DeregisterOpenUIEvent((int)_uiType, OnUIOpend);
        }
        base.OnFinish();
    }
}
