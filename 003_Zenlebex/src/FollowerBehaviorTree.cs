/*
 * Builds the behavior tree for a follower character. A single root selector has two children. The
 * first is an attack loop that runs CheckTarget and then a skill selector. The second is
 * TracePlayer, which moves the follower toward the party leader. Each Action names its handler as
 * a type, an assembly and a static method, matching methods in PlayerBehaviorHandler or
 * BehaviorHandler.
 */
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// Follower behavior tree
/// </summary>
public class FollowerBehaviorTree : CommonBehavior
{
    public FollowerBehaviorTree(Character character)
        : base(character)
    {

    }

    /// <summary>
    /// Must match the root selector's name given in CreateTree.
    /// </summary>
    public override string DefaultState { get { return "InitialState"; } }

    protected override Behavior[] CreateTree()
    {
        Behavior[] children = new Behavior[1];

        PrioritySelector tree = new PrioritySelector("InitialState");

        {
            LoopSelector autoAttack = new LoopSelector("Attack");
            autoAttack.Add(
                new Action("CheckTarget", "BehaviorHandler, Assembly-CSharp:CheckTarget"));

            // Strict priority, with children added as CheckUseSkill, the AutoSkill loop, then
            // DoNrmAttack, so a requested skill comes first and the normal attack last.
            PrioritySelector skillSelector = new PrioritySelector("SkillSelector") { Priority = PriorityType.Strict };

            LoopSelector autoSkill = new LoopSelector("AutoSkill");
            autoSkill.Add(new Action("CheckAutoSkill",
                "PlayerBehaviorHandler, Assembly-CSharp:CheckAutoSkill"));
            autoSkill.Add(new Action("AutoUseSkill",
                "PlayerBehaviorHandler, Assembly-CSharp:AutoUseSkill"));


            skillSelector.Add(new Action("CheckUseSkill",
                "PlayerBehaviorHandler, Assembly-CSharp:CheckUseSkill"));

            skillSelector.Add(autoSkill);

            skillSelector.Add(new Action("DoNrmAttack",
                "PlayerBehaviorHandler, Assembly-CSharp:DoNrmAttack"));

            autoAttack.Add(skillSelector);

            tree.Add(autoAttack);
        }

        tree.Add(new Action("TracePlayer", "PlayerBehaviorHandler, Assembly-CSharp:TracePlayer"));

        children[0] = tree;

        return children;
    }
}
