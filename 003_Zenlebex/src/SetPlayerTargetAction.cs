/*
 * Makes the team leader target an actor found in the scene by name or path. ProcessAction looks up
 * the GameObject, takes the actor from its BaseActorComponent and assigns it to the leader's
 * client player. A missing object or component is only logged at debug level, and the action
 * finishes in every case.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using System.Xml;

/// <summary>
/// 动画时间轴动作
/// 设置玩家角色的攻击目标
/// Xml静态调用
/// </summary>
public class SetPlayerTargetAction : BaseAction
{
    /// <summary>
    /// 攻击对象名称, 对应合格场景上的 GameObject name
    /// </summary>
    private string _target;

    public SetPlayerTargetAction(BaseEvent ownEvent) : base(ownEvent)
    {
    }

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute node_attr in node.Attributes)
        {
            switch (node_attr.Name)
            {
                case "Target":
                    _target = node_attr.Value.Replace("\\", "/"); //支持全路径传入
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
        // GameObject.Find returns only active objects and treats "/" as a hierarchy separator,
        // which is why FromXml converts backslashes.
        GameObject target = GameObject.Find(_target);
        if (target != null)
        {
            BaseActorComponent actorComp = target.GetComponent<BaseActorComponent>();
            if (actorComp != null)
            {
                // The target is set on the leader's ClientPlayers entry, not on
                // GameNetwork.LocalPlayer.
                GameNetwork.PVETeam.ClientPlayers[GameNetwork.PVETeam.LeaderIndex].Target = actorComp.Actor;
            }
            else
            {
                Zenlebex.Framework.Logging.CommonLogger.Debug("[SetPlayerTargetAction.ProcessAction] GameObject Name : " + _target + " is not a actor.");
            }
        }
        else
        {
            Zenlebex.Framework.Logging.CommonLogger.Debug("[SetPlayerTargetAction.ProcessAction] GameObject Name : " + _target + " not found.");
        }
        // Reached on every path, so the action finishes whether or not a target was set.
        IsFinish = true;
    }
}
