namespace Zenlebex.Sqs.Common.AI
{
	public enum CompositeType
	{
		Sequence,
		Selector,
	}

	/// <summary>
	/// Strict re-checks the higher children on every tick; otherwise a running child is resumed.
	/// </summary>
	public enum PriorityType
	{
		Normal,
		Strict,
	}

	/// <summary>
	/// Runs its children in order until one does not succeed, resuming a running child on the
	/// next tick. Succeeds when all of them succeed.
	/// </summary>
	public class LoopSelector : Composite
	{
		public LoopSelector(string name) : base(name)
		{
		}

		public override CompositeType CompositeType
		{
			get { return CompositeType.Sequence; }
		}

		protected override BehaviorResult Behave(BehaviorTreeStatus status)
		{
			int i = (Result == BehaviorResult.Running && RunningChildIndex > 0) ? RunningChildIndex : 0;
			for (; i < ChildCount; ++i)
			{
				status.Parameters = this[i].Parameters;
				BehaviorResult result = this[i].Behavior.Tick(status);
				if (result != BehaviorResult.Success)
				{
					RunningChildIndex = (result == BehaviorResult.Running) ? i : -1;
					return result;
				}
			}
			RunningChildIndex = -1;
			return BehaviorResult.Success;
		}
	}

	/// <summary>
	/// Tries its children in order and takes the first that does not fail. When a higher child
	/// takes over from a running lower one, the lower one is reset.
	/// </summary>
	public class PrioritySelector : Composite
	{
		public PriorityType Priority { get; set; }

		public PrioritySelector(string name) : base(name)
		{
		}

		public override CompositeType CompositeType
		{
			get { return CompositeType.Selector; }
		}

		protected override BehaviorResult Behave(BehaviorTreeStatus status)
		{
			int running = (Result == BehaviorResult.Running) ? RunningChildIndex : -1;
			int i = (Priority == PriorityType.Strict || running < 0) ? 0 : running;
			for (; i < ChildCount; ++i)
			{
				status.Parameters = this[i].Parameters;
				BehaviorResult result = this[i].Behavior.Tick(status);
				if (result != BehaviorResult.Failure)
				{
					if (running > i)
					{
						this[running].Behavior.ResetBehavior(status);
					}
					RunningChildIndex = (result == BehaviorResult.Running) ? i : -1;
					return result;
				}
			}
			RunningChildIndex = -1;
			return BehaviorResult.Failure;
		}
	}
}
