/*
 * Node of a condition tree built from XML, storing the event passed to its constructor as its
 * parent. A node becoming satisfied sets IsFinish, which makes the parent re-run CheckSatisfied,
 * so results ripple up to the root. A finished node also disables itself unless _disableWhenFinish
 * is false. Enabling or disabling a node pushes the same state to its children, and Owner changes
 * are copied down the tree.
 */
using System.Collections.Generic;
using System.Xml;
using System.Linq;

namespace Zenlebex.Sqs.Common
{
	public class BaseEvent
	{
		public BaseEvent [] Children
		{
			get {
				return _children; 
			}
		}
		protected BaseEvent[] _children;
		
		/// <summary>
		/// Defaults to true; LogicCondition turns it off so composite nodes stay enabled after
		/// finishing.
		/// </summary>
		protected bool _disableWhenFinish = true;

		public uint Owner {
			get {
				return _owner;
			}
			protected set {
				if(_owner != value) {
					_owner = value;
					if(Children != null && Children.Length > 0) {
						for(int i = 0; i < Children.Length; ++i) {
							Children[i].Owner = _owner;
						}
					}
				}
			}
		}
		protected uint _owner;

		private BaseEvent			_ownEvent;
		
		public bool IsSatisfied
		{
			get {
				return _isSatisfied; 
			}
			protected set {
				if (_isSatisfied != value)
				{
					_isSatisfied = value;
					if (_isSatisfied)
					{
						OnSatisfied();
					}
					else 
					{
						OnUnsatisfied();
					}
				}
			}
		}
		private bool				_isSatisfied;
		
		public bool IsFinish
		{
			get {
				return _isFinish; 
			}
			set {
				if (_isFinish != value)
				{
					_isFinish = value;
					OnFinishStateChanged();
				}
			}
		}
		private bool				_isFinish;
		
		public virtual bool IsEnable
		{
			get {
				return _isEnable; 
			} 
			protected set {
				if(_isEnable != value) {
					_isEnable = value;
					if(value) {
						OnEnable();
					}
					else {
						OnDisable();
					}
				}
			}
		}
		private bool				_isEnable;
		
		public BaseEvent(BaseEvent ownEvent)
		{
			if(ownEvent != null) {
				_ownEvent = ownEvent;
			
				_owner = ownEvent.Owner;
			}

			_isEnable = false;
			_isSatisfied = false;
			_isFinish = false;
		}

		/// <summary>
		/// Children are kept in document order, and nodes for which LoadChildFromXml returns null
		/// are dropped, so an element with no usable children yields an empty array, not null.
		/// </summary>
		public virtual BaseEvent FromXml(XmlNode xml)
		{
			List<BaseEvent> children = new List<BaseEvent>();

			var count = xml.ChildNodes.Count;
			for (var i = 0; i < count; ++i)
			{
				BaseEvent child = EventSystem.LoadChildFromXml(xml.ChildNodes[i], this);
				if (child != null)
				{
					children.Add (child);
				}
			}
			
			_children = children.ToArray();

			return this;
		}

		/// <summary>
		/// With no children the stored state is returned unchanged; otherwise the node is satisfied
		/// only if all children are, checked in order until the first false.
		/// </summary>
		public virtual bool CheckSatisfied() {
			if (Children == null || Children.Length == 0) {
				return IsSatisfied;
			}

			var satisfy = true;
			for (var i = 0; i < Children.Length; ++i) {
				if(!Children[i].CheckSatisfied()) {
					satisfy = false;
					break;
				}
			}

			IsSatisfied = satisfy;
			return IsSatisfied;
		}

		/// <summary>
		/// The flags are cleared directly so no satisfied or finish callbacks fire; disabling runs
		/// OnDisable, then children reset before the node re-evaluates itself from them.
		/// </summary>
		public virtual void Reset() {
			_isFinish = false;
			_isSatisfied = false;
			IsEnable = false;

			if(Children != null) {
				for(int i = 0; i < Children.Length; ++i) {
					Children[i].Reset();
				}
			}

			CheckSatisfied();
		}

		public virtual void Remove() {
			if(_children != null) {
				for (int i = 0; i < Children.Length; ++i) {
					Children[i].Remove();
				}
				_children = null;
			}

			_ownEvent = null;

			_isFinish = true;
		}
		
		protected virtual void	OnOwnerChanged()
		{
			if(Children != null) {
				for(int i = 0; i < Children.Length; ++i) {
					Children[i].Owner = Owner;
				}
			}
		}
		
		protected virtual void OnEnable()
		{
			for (var i = 0; i < Children.Length; ++i)
			{
				Children[i].IsEnable = IsEnable;
			}
		}
		
		protected virtual void OnDisable()
		{
			for (var i = 0; i < Children.Length; ++i)
			{
				Children[i].IsEnable = IsEnable;
			}
		}
			
		protected virtual void OnSatisfied()
		{
			IsFinish = true;
		}

		protected virtual void OnUnsatisfied() {
			IsFinish = false;
		}
		
		/// <summary>
		/// Runs on every change of IsFinish in either direction, so a child becoming unsatisfied
		/// also makes the parent re-evaluate.
		/// </summary>
		protected virtual void OnFinishStateChanged()
		{
			if(_ownEvent != null) {
				_ownEvent.CheckSatisfied();
			}

			if (IsFinish && _disableWhenFinish)
			{
				IsEnable = false;
			}
		}
	}
}
