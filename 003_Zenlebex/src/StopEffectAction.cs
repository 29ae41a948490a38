/*
 * Stops a looping effect started earlier, found by its unique name in the static
 * CreateEffectAction.LoopEffects table. ProcessAction and Remove both stop the effect and delete
 * its entry. As a result the effect also ends when the action is removed before it runs, and
 * whichever runs second finds no entry.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using System.Xml;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework;

/// <summary>
/// 动画时间轴动作
/// 停止指定特效 xml静态调用
/// </summary>
public class StopEffectAction : BaseAction
{
    /// <summary>
    /// 特效的唯一标志 用于和CreateEffectAction配对
    /// </summary>
    private string _uniqueName;

    public StopEffectAction(BaseEvent ownEvent) : base(ownEvent)
    {
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute node_attr in node.Attributes)
        {
            switch (node_attr.Name)
            {
                case "UniqueName":
                    _uniqueName = node_attr.Value;
                    break;
                default:
                    break;
            }
        }
        return base.FromXml(node);
    }

    public override void ProcessAction()
    {
        EffectController effect = null;
        // A missing key is logged as an error and the action still finishes. After a successful
        // stop the key is gone, so running this action again logs the error.
        if (CreateEffectAction.LoopEffects.TryGetValue(_uniqueName, out effect))
        {
            EffectManager.Instance.StopEffect(effect);
            CreateEffectAction.LoopEffects.Remove(_uniqueName);
        }
        else
        {
            CommonLogger.Error("[StopEffectAction.ProcessAction] Effecte Key" + _uniqueName + " not found.");
        }
        IsFinish = true;
        base.ProcessAction();
    }

    public override void Remove()
    {
        EffectController effect = null;
        // No error is logged here, because after ProcessAction the key is already gone and nothing
        // is left to stop.
        if (CreateEffectAction.LoopEffects.TryGetValue(_uniqueName, out effect))
        {
            EffectManager.Instance.StopEffect(effect);
            CreateEffectAction.LoopEffects.Remove(_uniqueName);
        }
        base.Remove();
    }
}
