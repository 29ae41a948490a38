/*
 * Static action handlers that the player, follower and PVP trees call by name; each takes the tree
 * status and the running Action and returns a BehaviorResult. The skill handlers share one slot,
 * the "Skill" entry of the tree's SubBehaviorTrees. On the action's first tick, when RunningID is
 * 0, they pick a skill, reset its behavior tree and store it there. On every tick they update that
 * stored tree and remove the entry once its result is no longer Running. CheckUseSkill, UseSkill
 * and PVPUseSkill set EnabledSkill back to SkillAttack0 when the skill ends or no tree is found.
 */
#region

using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

#endregion

public static class PlayerBehaviorHandler
{
    /// <summary>
    ///     use skill
    /// </summary>
    /// <param name="behaviorStatus"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static BehaviorResult CheckUseSkill(
        BehaviorTreeStatus behaviorStatus,
        Action action)
    {
        var controller = (Character) behaviorStatus.Context.Controller;
        // RunningID 0 marks a fresh start of this action; on later ticks the stored Skill tree is
        // continued instead of choosing again.
        if (action.RunningID == 0)
        {
            var type = controller.EnabledSkill;
            // SkillAttack0 counts as no requested skill, so nothing new is stored and an existing
            // Skill entry, if any, is still updated.
            if (type != Character.AttackType.SkillAttack0)
            {
                BehaviorTree behavior = controller.GetSkillBehavior(type);
                if (behavior != null)
                    behavior.Reset();
                else
                    CommonLogger.Warn(
                        "[PlayerBehaviorHandler::CheckUseSkill] cannot found player skill behavior(" +
                        type + ")");
                // Stored even when null; a null entry makes the check below fall through to
                // Failed.
                behaviorStatus.Tree.SubBehaviorTrees["Skill"] = behavior;
            }
        }
        if (behaviorStatus.Tree.SubBehaviorTrees.ContainsKey("Skill"))
        {
            BehaviorTree skillTree = behaviorStatus.Tree.SubBehaviorTrees["Skill"];
            if (skillTree != null)
            {
                // Listeners are notified before each tick of the skill tree.
                if (controller.OnBehaviourTreeMessage != null)
                {
                    controller.OnBehaviourTreeMessage(Character.BehaviourTreeMsgType.CheckUseSkill,
                        behaviorStatus, action);
                }
                skillTree.Update();
                BehaviorResult result = skillTree.GetResult();
                if (result != BehaviorResult.Running)
                {
                    if (result == BehaviorResult.Success)
                    {
                        // EnabledSkill still holds the finished skill at this point, since it is
                        // cleared only just after.
                        EventCenter.InvokeSkillUsedEvent(controller.ID, controller.EnabledSkill);
                    }
                    behaviorStatus.Tree.SubBehaviorTrees.Remove("Skill");
                    controller.EnabledSkill = Character.AttackType.SkillAttack0;
                }
                return result;
            }
        }
        // Reached when there is no Skill entry or it is null.
        controller.EnabledSkill = Character.AttackType.SkillAttack0;

        return BehaviorResult.Failed;
    }

    public static BehaviorResult DoNrmAttack(
        BehaviorTreeStatus behaviorStatus,
        Action action)
    {
        var controller = (Character) behaviorStatus.Context.Controller;
        // Always loads the SkillAttack0 behavior; unlike the other skill handlers, this one leaves
        // EnabledSkill unchanged.
        if (action.RunningID == 0)
        {
            BehaviorTree behavior = controller.GetSkillBehavior(Character.AttackType.SkillAttack0);
            behavior.Reset();
            behaviorStatus.Tree.SubBehaviorTrees["Skill"] = behavior;
        }

        if (behaviorStatus.Tree.SubBehaviorTrees.ContainsKey("Skill"))
        {
            BehaviorTree skillTree = behaviorStatus.Tree.SubBehaviorTrees["Skill"];
            if (skillTree != null)
            {
                skillTree.Update();
                BehaviorResult result = skillTree.GetResult();
                if (result != BehaviorResult.Running)
                    behaviorStatus.Tree.SubBehaviorTrees.Remove("Skill");
                return result;
            }
        }
        return BehaviorResult.Failed;
    }

    public static BehaviorResult CheckAutoAttack(BehaviorTreeStatus behaviorStatus, Action action)
    {
        // Succeeds if the controller is a ClientPlayer with auto control on, or if the type-level
        // ClientPVEPlayer flag is set, whatever the controller is.
        var clientPlayer = behaviorStatus.Context.Controller as ClientPlayer;

        if (clientPlayer != null && clientPlayer.EnableAutoControl)
        {
            return BehaviorResult.Success;
        }
        if (ClientPVEPlayer.EnableAutoControl)
        {
            return BehaviorResult.Success;
        }
        return BehaviorResult.Failed;
    }

    public static BehaviorResult TargetGoalPoint(BehaviorTreeStatus behaviorStatus, Action action)
    {
        if (SpawnManager.Instance.GoalPoint != null)
        {
            var controller = (ClientCharacter) behaviorStatus.Context.Controller;
            // Only the leader walks to the goal point, but any character gets Success once a goal
            // point exists.
            if (controller.IsLeader)
            {
                controller.Move(SpawnManager.Instance.GoalPoint.Position, 0f);
                return BehaviorResult.Success;
            }
            return BehaviorResult.Success;
        }
        return BehaviorResult.Failed;
    }

    public static BehaviorResult CheckAutoSkill(
        BehaviorTreeStatus behaviorStatus,
        Action action)
    {
        var controller = (Character) behaviorStatus.Context.Controller;
        if (controller.EnableAutoSkill)
            return BehaviorResult.Success;

        return BehaviorResult.Failed;
    }

    public static BehaviorResult AutoUseSkill(
        BehaviorTreeStatus behaviorStatus,
        Action action)
    {
        var controller = (Character) behaviorStatus.Context.Controller;

        // The last skill is continued only while it is still the enabled one. For example, if the
        // last skill is 3 and EnabledSkill is also 3, skill 3 keeps updating. Otherwise a new scan
        // of indices 4 down to 0 runs.
        int skillID = Utility.GetCharaLastSkill(controller);

        if (skillID > -1 && controller.EnabledSkill == (Character.AttackType) skillID)
            return UseSkill(behaviorStatus, action, (Character.AttackType) skillID);

        return UseSkillByRange(behaviorStatus, action, 4,
            0, true);
    }

    public static BehaviorResult SemiUseSkill(
        BehaviorTreeStatus behaviorStatus,
        Action action)
    {
        var controller = (Character) behaviorStatus.Context.Controller;

        // Same steps as AutoUseSkill.
        int skillID = Utility.GetCharaLastSkill(controller);

        if (skillID > -1 && controller.EnabledSkill == (Character.AttackType) skillID)
            return UseSkill(behaviorStatus, action, (Character.AttackType) skillID);

        return UseSkillByRange(behaviorStatus,
            action,
            4,
            0,
            true);
    }

    private static BehaviorResult UseSkillByRange(
        BehaviorTreeStatus behaviorStatus,
        Action action,
        int max,
        int min,
        bool beFilterMaxSkill)
    {
        var enabledType = Character.AttackType.SkillAttack0;

        var controller = (Character) behaviorStatus.Context.Controller;

        int lastSkillID = -1;
        if (beFilterMaxSkill)
            lastSkillID = Utility.GetCharaLastSkill(controller);

        // The scan runs only on the first tick. Later ticks pass SkillAttack0 to UseSkill, which
        // skips its setup then and just continues the stored Skill tree.
        if (action.RunningID == 0)
        {
            // Walks from max down to min, skipping lastSkillID, and stops at the first type whose
            // cooldown state exists with CD 0. Example: with max 4, min 0, last skill 4 and skill
            // 3 at CD 0, index 4 is skipped and 3 is chosen. If none is ready, enabledType keeps
            // the last index tried (0, or 1 when 0 was skipped), and UseSkill then stores nothing
            // new.
            for (var i = max; i >= min; --i)
            {
                if (beFilterMaxSkill && i == lastSkillID)
                    continue;
                enabledType = (Character.AttackType) i;
                CDTimeState tmpState = controller.GetSkillCDTime(enabledType);
                if (tmpState != null && tmpState.CD == 0)
                    break;
            }
        }

        return UseSkill(behaviorStatus, action, enabledType);
    }

    private static BehaviorResult UseSkill(
        BehaviorTreeStatus behaviorStatus,
        Action action,
        Character.AttackType atkType)
    {
        var controller = (Character) behaviorStatus.Context.Controller;
        if (action.RunningID == 0)
        {
            // Only a skill with a cooldown state and CD 0 is started; otherwise no new tree is
            // stored on this first tick.
            CDTimeState cdtimeState = controller.GetSkillCDTime(atkType);
            if (cdtimeState != null && cdtimeState.CD == 0)
            {
                controller.EnabledSkill = atkType;
                BehaviorTree behavior = controller.GetSkillBehavior(atkType);
                if (behavior != null)
                    behavior.Reset();
                else
                    CommonLogger.Warn(
                        "[PlayerBehaviorHandler::CheckUseSkill] cannot found player skill behavior(" +
                        atkType + ")");
                behaviorStatus.Tree.SubBehaviorTrees["Skill"] = behavior;
            }
        }
        if (behaviorStatus.Tree.SubBehaviorTrees.ContainsKey("Skill"))
        {
            BehaviorTree skillTree = behaviorStatus.Tree.SubBehaviorTrees["Skill"];
            if (skillTree != null)
            {
                skillTree.Update();
                BehaviorResult result = skillTree.GetResult();
                // Running keeps the entry for the next tick; any other result ends the skill and
                // clears EnabledSkill.
                if (result != BehaviorResult.Running)
                {
                    behaviorStatus.Tree.SubBehaviorTrees.Remove("Skill");
                    controller.EnabledSkill = Character.AttackType.SkillAttack0;
                }
                return result;
            }
        }
        controller.EnabledSkill = Character.AttackType.SkillAttack0;

        return BehaviorResult.Failed;
    }

    public static BehaviorResult PVPUseSkill(
        BehaviorTreeStatus behaviorStatus,
        Action action)
    {
        // The controller must be a ClientPVPPlayer; the explicit cast throws otherwise.
        var controller = (ClientPVPPlayer) behaviorStatus.Context.Controller;

        AITypeEnum aiType = controller.AIType;

        if (action.RunningID == 0)
        {
            bool enableSkill = false;
            // Scans enum indices from 1 up to the number of AttackType names minus one, so index 0
            // is never chosen here. Skills without attribute data are skipped.
            for (var i = 1;
                i < typeof (Character.AttackType).GetEnumNames().Length;
                ++i)
            {
                var skillType = (Character.AttackType) i;
                CDTimeState tmpState = controller.GetSkillCDTime(skillType);
                var skillAttributeData =
                    SkillAttributeData.GetSkillAttribute(controller.GetSkillID(skillType));

                if (skillAttributeData == null)
                    continue;

                int sickType = skillAttributeData.SkillType;

                // A ready skill is taken only if its SkillType matches the AI type: 0 for Normal,
                // 1 for any other AIType. Example: with Normal AI, a ready index 1 of type 1 and a
                // ready index 2 of type 0, index 1 is passed over and index 2 is chosen.
                if (tmpState != null && tmpState.CD == 0)
                {
                    if (aiType == AITypeEnum.Normal)
                    {
                        if (sickType == 0)
                        {
                            controller.EnabledSkill = skillType;
                            enableSkill = true;
                        }
                    }
                    else
                    {
                        if (sickType == 1)
                        {
                            controller.EnabledSkill = skillType;
                            enableSkill = true;
                        }
                    }
                }
                // enableSkill turns true only on a match, so the first matching index wins and the
                // loop stops.
                if (enableSkill)
                {
                    BehaviorTree behavior = controller.GetSkillBehavior(skillType);
                    if (behavior != null)
                        behavior.Reset();
                    else
                        CommonLogger.Warn(
                            "[PlayerBehaviorHandler::CheckUseSkill] cannot found player skill behavior(" +
                            skillType + ")");
                    behaviorStatus.Tree.SubBehaviorTrees["Skill"] = behavior;
                    break;
                }
            }
        }
        if (behaviorStatus.Tree.SubBehaviorTrees.ContainsKey("Skill"))
        {
            BehaviorTree skillTree = behaviorStatus.Tree.SubBehaviorTrees["Skill"];
            if (skillTree != null)
            {
                skillTree.Update();
                BehaviorResult result = skillTree.GetResult();
                if (result != BehaviorResult.Running)
                {
                    behaviorStatus.Tree.SubBehaviorTrees.Remove("Skill");
                    controller.EnabledSkill = Character.AttackType.SkillAttack0;
                }
                return result;
            }
        }
        controller.EnabledSkill = Character.AttackType.SkillAttack0;

        return BehaviorResult.Failed;
    }

    static public BehaviorResult TracePlayer(BehaviorTreeStatus behaviorStatus, Action action)
    {
        var Owner = (Character)behaviorStatus.Context.Controller;

        // Follows the PVE team leader's position. Because of the &&, Move is called only when
        // farther than 5 units. At 7 units, Move is tried with 2f and its return value decides
        // Success; at 4 units the result is Failed without moving.
        if (Vector3.Distance(GameNetwork.PVETeam.ClientPlayers[GameNetwork.PVETeam.LeaderIndex].Position, Owner.Position) > 5.0f && 
                        Owner.Move(GameNetwork.PVETeam.ClientPlayers[GameNetwork.PVETeam.LeaderIndex].Position, 2f))
        {
            return BehaviorResult.Success;
        }

        return BehaviorResult.Failed;
    }
}
