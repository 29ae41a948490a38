namespace Zenlebex.Sqs.Common.AI
{
	/// <summary>
	/// Outcome of one tick. Failed is another name for Failure.
	/// </summary>
	public enum BehaviorResult
	{
		Failure = 0,
		Failed = Failure,
		Success,
		Running,
	}

	public enum BehaviorType
	{
		Composite,
		Condition,
		Action,
	}

	/// <summary>
	/// A node of a behavior tree. Result keeps the outcome of the last tick until the node is reset.
	/// </summary>
	public abstract class Behavior
	{
		public string Name { get; private set; }
		public BehaviorType BehaviorType { get; private set; }
		public BehaviorResult Result { get; private set; }

		/// <summary>
		/// The tree's UpdateId at this node's last tick.
		/// </summary>
		public int LastUpdateId { get; private set; }

		public virtual bool IsLeaf
		{
			get { return false; }
		}

		protected Behavior(string name, BehaviorType type)
		{
			Name = name;
			BehaviorType = type;
		}

		/// <summary>
		/// Runs the node once with status.Parameters set to its own parameters.
		/// </summary>
		public BehaviorResult Tick(BehaviorTreeStatus status)
		{
			LastUpdateId = status.UpdateId;
			Result = Behave(status);
			return Result;
		}

		protected abstract BehaviorResult Behave(BehaviorTreeStatus status);

		/// <summary>
		/// Drops a running state, so the next tick starts the node afresh.
		/// </summary>
		public virtual void ResetBehavior(BehaviorTreeStatus status)
		{
			Result = BehaviorResult.Failure;
		}
	}
}
