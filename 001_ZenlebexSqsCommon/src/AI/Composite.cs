/*
 * Keeps an ordered list of child behaviors, each wrapped with its parameters, and exposes
 * indexing, enumeration and removal by behavior reference. Subclasses supply CompositeType, and a
 * reset is passed down to the children while the composite is running.
 */
using System.Collections.Generic;
using Zenlebex.Sqs.Common;

namespace Zenlebex.Sqs.Common.AI
{
	public abstract class Composite : Behavior, IEnumerable<BehaviorContainer>
	{
		private List<BehaviorContainer> _Children;

		public abstract CompositeType CompositeType
		{
			get;
		}

		public int RunningChildIndex { get; protected set; }

		public BehaviorContainer this[int index]
		{
			get { return _Children[index]; }
		}

		public Composite(string name): base(name, BehaviorType.Composite)
		{
			_Children = new List<BehaviorContainer>();
		}

		#region Modify Children
		/// <summary>
		/// A null child is ignored, so ChildCount counts only real behaviors.
		/// </summary>
		public virtual void Add(Behavior child, BehaviorParameterCollection parameters)
		{
			if (child != null)
			{
				_Children.Add(new BehaviorContainer(child, parameters));
			}
		}
		public virtual void Add(Behavior child)
		{
			this.Add(child, null);
		}

		public virtual void RemoveAll()
		{
			_Children.Clear();
		}

		public int ChildCount
		{
			get { return _Children.Count; }
		}

		/// <summary>
		/// Removes the first container holding the same behavior reference; it returns false for
		/// null or when no container matches.
		/// </summary>
		public virtual bool Remove(Behavior child)
		{
			if (child != null)
			{
				BehaviorContainer toremove = null;
	            foreach (var container in this)
				{
					if (container.Behavior == child)
					{
						toremove = container;
						break;
					}
				}
				if (toremove != null)
					return _Children.Remove(toremove);
			}
			return false;
		}
		#endregion

		#region IEnumurable
		public IEnumerator<BehaviorContainer> GetEnumerator()
		{
			return _Children.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _Children.GetEnumerator();
		}
		#endregion

		/// <summary>
		/// Children are reset only while this composite is Running. RunningChildIndex becomes -1
		/// when the last update came from a different update pass. The base reset always runs.
		/// </summary>
		public override void ResetBehavior(BehaviorTreeStatus status)
		{
			if (Result == BehaviorResult.Running)
			{
				if (LastUpdateId != status.UpdateId)
				{
					RunningChildIndex = -1;
				}

				int i = 0;
				int size = _Children.Count;
				while(i < size) {
					if(null != _Children[i]) {
						_Children[i].Behavior.ResetBehavior(status);
					}
					++i;
				}
			}
			
			base.ResetBehavior(status);
		}
		
		/// <summary>
		/// True only when behavior2 appears after behavior1 in child order: with children A, B, C,
		/// (A, C) is true and (C, A) is false.
		/// </summary>
		public bool IsInSequenceChild(Behavior behavior1, Behavior behavior2) {
			bool flag = false;
			
			foreach(var container in _Children) {
				if(!flag) {
					if(container.Behavior == behavior1)
						flag = true;
				}
				else {
					if(container.Behavior == behavior2) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
