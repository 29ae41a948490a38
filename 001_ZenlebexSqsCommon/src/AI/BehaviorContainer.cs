using System;
using Zenlebex.Sqs.Common;

namespace Zenlebex.Sqs.Common.AI
{
	/// <summary>
	/// Behavior container contains the current behavior and its parameters.
	/// It could be used to manipulate the parameters dynamically. 
	/// </summary>
	public class BehaviorContainer
	{
		public BehaviorParameterCollection Parameters { get; private set; }
		public Behavior Behavior { get; private set; }

		/// <summary>
		/// Parameters may be null, as Composite.Add(child) passes. Only the behavior is required.
		/// </summary>
		public BehaviorContainer(Behavior behavior, BehaviorParameterCollection parameters)
		{
			if (behavior == null)
			{
				throw new ArgumentNullException("Behavior is null.");
			}
			this.Behavior = behavior;
			this.Parameters = parameters;
		}
	}
}
