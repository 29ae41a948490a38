using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.Sqs.Common.AI
{
	/// <summary>
	/// A tree of behaviors run from its root, the state named DefaultState among the nodes
	/// CreateTree returns. Update ticks it at most once per UpdateTimeInterval of game time.
	/// </summary>
	public abstract class BehaviorTree
	{
		private Behavior _root;
		private float _lastUpdateTime = float.NegativeInfinity;
		private bool _finished;
		private Dictionary<string, object> _globalParams = new Dictionary<string, object>();

		public BehaviorTreeStatus Status { get; protected set; }

		/// <summary>
		/// When set, a finished tree starts again at the next update; otherwise it waits for Reset.
		/// </summary>
		public bool ContinuousUpdate { get; set; }
		public float UpdateTimeInterval { get; set; }

		/// <summary>
		/// Trees that nodes of this tree run as part of their work, by key.
		/// </summary>
		public Dictionary<string, BehaviorTree> SubBehaviorTrees { get; private set; }

		public abstract string DefaultState { get; }

		protected BehaviorTree(bool continuousUpdate)
		{
			ContinuousUpdate = continuousUpdate;
			SubBehaviorTrees = new Dictionary<string, BehaviorTree>();
		}

		protected abstract Behavior[] CreateTree();

		/// <summary>
		/// Builds the tree and picks its root.
		/// </summary>
		protected void Init()
		{
			_root = Array.Find(CreateTree(), b => b != null && b.Name == DefaultState);
		}

		public void Update()
		{
			if (Time.time - _lastUpdateTime < UpdateTimeInterval)
			{
				return;
			}
			_lastUpdateTime = Time.time;
			ForceUpdate();
		}

		/// <summary>
		/// Ticks the root once, whatever the interval.
		/// </summary>
		public void ForceUpdate()
		{
			if (_root == null || (_finished && !ContinuousUpdate))
			{
				return;
			}
			Status.UpdateId++;
			Status.Parameters = null;
			_finished = _root.Tick(Status) != BehaviorResult.Running;
		}

		public BehaviorResult GetResult()
		{
			return _root == null ? BehaviorResult.Failure : _root.Result;
		}

		/// <summary>
		/// Drops every running node, so the next update starts from the root at once.
		/// </summary>
		public void Reset()
		{
			if (_root != null)
			{
				_root.ResetBehavior(Status);
			}
			_finished = false;
			_lastUpdateTime = float.NegativeInfinity;
		}

		/// <summary>
		/// Returns null for a name never set.
		/// </summary>
		public object GetGlobalParam(string name)
		{
			object value;
			_globalParams.TryGetValue(name, out value);
			return value;
		}

		public void SetGlobalParam(string name, object value)
		{
			_globalParams[name] = value;
		}
	}
}
