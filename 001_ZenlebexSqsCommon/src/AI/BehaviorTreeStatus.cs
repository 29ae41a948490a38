namespace Zenlebex.Sqs.Common.AI
{
	/// <summary>
	/// What a tick works on: the tree, the controlled actor, and the parameters of the node being
	/// ticked.
	/// </summary>
	public class BehaviorTreeStatus
	{
		public BehaviorTree Tree { get; private set; }
		public IBehaviorContext Context { get; private set; }
		public BehaviorParameterCollection Parameters { get; set; }

		/// <summary>
		/// Counts the ticks of the tree, from 1.
		/// </summary>
		public int UpdateId { get; set; }

		public BehaviorTreeStatus(BehaviorTree tree, IBehaviorContext context)
		{
			Tree = tree;
			Context = context;
		}
	}

	/// <summary>
	/// The actor a tree controls, and the skill the tree belongs to (0 for none).
	/// </summary>
	public class IBehaviorContext
	{
		public IBehavioral Controller { get; private set; }
		public int SkillID { get; set; }

		public IBehaviorContext(IBehavioral controller)
		{
			Controller = controller;
		}
	}
}
