/*
 * Builds the PVP behavior tree. The root selector holds an attack loop, which runs GetPVPTarget
 * and then a selector over PVPUseSkill and AutoUseSkill. After that loop comes TracePlayer toward
 * the party leader.
 */
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.Class;

public class PVPBehaviorTree : CommonBehavior
{
    public PVPBehaviorTree(Character character)
        : base(character)
    {

    }

    /// <summary>
    /// Must match the name given to the root selector in CreateTree.
    /// </summary>
    public override string DefaultState { get { return "InitialState"; } }

    protected override Behavior[] CreateTree()
    {
        Behavior[] children = new Behavior[1];

        PrioritySelector tree = new PrioritySelector("InitialState");

        {
            LoopSelector autoAttack = new LoopSelector("Attack");
            autoAttack.Add(
                new Action("GetPVPTarget",
                    "BehaviorHandler, Assembly-CSharp:GetPVPTarget"));

            // Unlike the follower tree, this selector sets no Priority and has no normal-attack
            // child.
            PrioritySelector attackSelector = new PrioritySelector("useSkill");

            attackSelector.Add(new Action("PVPUseSkill",
                "PlayerBehaviorHandler, Assembly-CSharp:PVPUseSkill"));

            attackSelector.Add(new Action("AutoUseSkill",
                "PlayerBehaviorHandler, Assembly-CSharp:AutoUseSkill"));

            autoAttack.Add(attackSelector);

            tree.Add(autoAttack);
        }

        tree.Add(new Action("TracePlayer", "PlayerBehaviorHandler, Assembly-CSharp:TracePlayer"));

        children[0] = tree;

        return children;
    }
}
