/*
 * Builds the controlled player's behavior tree, with a strict-priority root holding two branches.
 * The automatic branch is gated by CheckAutoAttack. It then looks for the nearest target or else
 * the spawn goal point, and runs AutoUseSkill. The semi-automatic branch lists CheckUseSkill
 * first, for a skill already enabled on the character, followed by a loop of CheckTarget and
 * SemiUseSkill. Handlers are named as type, assembly and static method strings.
 */
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.Class;

public class PlayerBehaviorTree : CommonBehavior
{
    public PlayerBehaviorTree(Character character)
        : base(character)
    {

    }

    public override string DefaultState { get { return "InitialState"; } }

    protected override Behavior[] CreateTree()
    {
        Behavior[] children = new Behavior[1];

        PrioritySelector tree = new PrioritySelector("InitialState") { Priority = PriorityType.Strict };
        //自動攻撃分析
        {
            LoopSelector autoSelector = new LoopSelector("CheackAuto");
            autoSelector.Add(
                new Action("CheckAutoAttack", "PlayerBehaviorHandler, Assembly-CSharp:CheckAutoAttack"));

            LoopSelector autoControl = new LoopSelector("AutoControl");

            // GetNearestTarget is added before TargetGoalPoint, which returns Success whenever a
            // goal point exists, even for non-leaders.
            PrioritySelector checkAnyTarget = new PrioritySelector("CheckAnyTarget");
            checkAnyTarget.Add(new Action("GetNearestTarget", "BehaviorHandler, Assembly-CSharp:GetNearestTarget"));
            checkAnyTarget.Add(new Action("TargetGoalPoint", "PlayerBehaviorHandler, Assembly-CSharp:TargetGoalPoint"));
            autoControl.Add(checkAnyTarget);
            autoControl.Add(new Action("AutoUseSkill", "PlayerBehaviorHandler, Assembly-CSharp:AutoUseSkill"));
            autoSelector.Add(autoControl);

            tree.Add(autoSelector);
        }
        //半自動攻撃分析
        {
                PrioritySelector semiAutoSelector = new PrioritySelector("SemiAuto") { Priority = PriorityType.Strict };

                semiAutoSelector.Add(new Action("CheckUseSkill",
                    "PlayerBehaviorHandler, Assembly-CSharp:CheckUseSkill"));

                // SemiUseSkill continues the last skill while it is still enabled; otherwise it
                // scans skill indices 4 down to 0 for one off cooldown.
                LoopSelector TargetSelector = new LoopSelector("checkTarget");
                TargetSelector.Add(new Action("CheckTarget", "BehaviorHandler, Assembly-CSharp:CheckTarget"));

                PrioritySelector normalAttackSelector = new PrioritySelector("NormalAttack") { Priority = PriorityType.Strict };
                normalAttackSelector.Add(new Action("SemiUseSkill",
                    "PlayerBehaviorHandler, Assembly-CSharp:SemiUseSkill"));
                TargetSelector.Add(normalAttackSelector);

                semiAutoSelector.Add(TargetSelector);

                tree.Add(semiAutoSelector);
        }

        children[0] = tree;

        return children;
    }
}
