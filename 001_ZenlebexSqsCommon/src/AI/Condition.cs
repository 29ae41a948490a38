/*
 * A leaf that calls its handler with the status parameters and maps true to Success and false to
 * Failure, swapped when Reverse is set. Without a handler it returns Failure, even when Reverse is
 * set.
 */
using Zenlebex.Sqs.Common;

namespace Zenlebex.Sqs.Common.AI
{
	public class Condition : Behavior
	{
		private ConditionHandler _Handler;
		
		public bool Reverse {
			get;
			set;
		}

		public override bool IsLeaf
		{
			get { return true; }
		}

		public Condition(string name, ConditionHandler handler): base(name, BehaviorType.Condition)
		{
			_Handler = handler;
			Reverse = false;
		}

		protected override BehaviorResult Behave(BehaviorTreeStatus status)
		{
			BehaviorResult result = BehaviorResult.Failure;

			if (_Handler != null)
			{
				bool value = _Handler(status.Parameters);
				if (Reverse) {
					result = (value) ? BehaviorResult.Failure : BehaviorResult.Success;
				}
				else {
					result = (value) ? BehaviorResult.Success : BehaviorResult.Failure;
				}
			}

			return result;
		}
	}
}
