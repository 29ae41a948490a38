/*
 * Base step of an event. Subclasses read settings in FromXml, ProcessAction starts the work, and
 * setting IsFinish to true runs OnFinish, which fires OnActionFinish and clears the processing
 * flag. Reset and Remove write the finish field directly, so neither fires the callback.
 */
using System;
using System.Xml;

namespace Zenlebex.Sqs.Common {
	public class BaseAction {
		public uint Owner { get; protected set; }
		public BaseEvent OwnEvent { get; protected set; }
		public string Name { get; protected set; }
		public bool IsLast { get; set; }

		private bool _isFinish;
		/// <summary>
		/// Only a false-to-true change calls OnFinish; setting true again, or setting false, has no
		/// side effect.
		/// </summary>
		public bool IsFinish { 
			get { 
				return _isFinish; 
			} 
			protected set {
				if (_isFinish != value)
				{
					_isFinish = value;
					if (value)
					{
						OnFinish();
					}
				}
			}
		}

		public System.Action OnActionFinish = () => {return;};

		protected bool _canSkip;

		protected bool _isProcessing;

		protected bool _isSkip;

		public BaseAction(BaseEvent ownEvent)
		{
			OwnEvent = ownEvent;
			Owner = ownEvent.Owner;

			_isFinish = false;
			_canSkip = false;
			_isProcessing = false;
			_isSkip = false;
		}

		public virtual BaseAction	FromXml(XmlNode node)
		{
			Name = node.Name;

			return this;
		}

		protected virtual void Update(float delta){}

		public virtual void	ProcessAction()
		{
			if (_isSkip)
			{
				IsFinish = true;
				return;
			}

			_isProcessing = true;
		}

		/// <summary>
		/// Has effect only when _canSkip was set; a skipped action finishes at once on its next
		/// base ProcessAction.
		/// </summary>
		public virtual void	Skip()
		{
			if (_canSkip)
			{
				_isSkip = true;
			}
		}

		public virtual void	Reset()
		{
			_isProcessing = false;
			_isFinish = false;
		}

		public virtual void	Remove()
		{
			OwnEvent = null;
			_isFinish = true;

			_canSkip = false;
			_isProcessing = false;
			_isSkip = false;

			OnActionFinish = () => {return;};
		}

		protected virtual void	OnFinish()
		{
			OnActionFinish();

			_isProcessing = false;
		}
	}
}
