using System;
using System.Collections.Generic;
using System.Reflection;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AI
{
	/// <summary>
	/// A leaf that calls a static handler named "Type, Assembly:Method", taking the status and this
	/// action and returning the result.
	/// </summary>
	public class Action : Behavior
	{
		private Func<BehaviorTreeStatus, Action, BehaviorResult> _handler;

		/// <summary>
		/// 0 on a fresh start; while the action keeps Running, the UpdateId of the tick it began.
		/// </summary>
		public int RunningID { get; private set; }

		/// <summary>
		/// Scratch values a handler keeps between ticks; never cleared here.
		/// </summary>
		public Dictionary<string, object> TemporaryParams { get; private set; }

		public override bool IsLeaf
		{
			get { return true; }
		}

		public Action(string name, string method) : base(name, BehaviorType.Action)
		{
			TemporaryParams = new Dictionary<string, object>();
			int split = method.LastIndexOf(':');
			Type type = split < 0 ? null : Type.GetType(method.Substring(0, split));
			MethodInfo info = type == null ? null : type.GetMethod(method.Substring(split + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			if (info != null)
			{
				_handler = (Func<BehaviorTreeStatus, Action, BehaviorResult>)Delegate.CreateDelegate(typeof(Func<BehaviorTreeStatus, Action, BehaviorResult>), info, false);
			}
			if (_handler == null)
			{
				CommonLogger.Error("[Action] " + name + ": no handler " + method);
			}
		}

		/// <summary>
		/// Without a handler the action fails.
		/// </summary>
		protected override BehaviorResult Behave(BehaviorTreeStatus status)
		{
			if (_handler == null)
			{
				return BehaviorResult.Failure;
			}
			BehaviorResult result = _handler(status, this);
			if (result != BehaviorResult.Running)
			{
				RunningID = 0;
			}
			else if (RunningID == 0)
			{
				RunningID = status.UpdateId;
			}
			return result;
		}

		public override void ResetBehavior(BehaviorTreeStatus status)
		{
			RunningID = 0;
			base.ResetBehavior(status);
		}
	}
}
