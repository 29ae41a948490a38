/*
 * Action that finishes after Time seconds of accumulated deltas, ticking through a callback
 * registered with EventSystem while it runs.
 */
using System.Collections.Generic;
using System.Xml;

namespace Zenlebex.Sqs.Common {
	public class WaitAction : BaseAction {
		private float _time;
		private float _passedTime;

		public WaitAction(BaseEvent ownEvent) : base(ownEvent) {}

		public override BaseAction FromXml(XmlNode node)
		{
			foreach(XmlAttribute attribute in node.Attributes)
			{
				switch(attribute.Name)
				{
				case "Time":
					_time = float.Parse(attribute.Value);
					break;
				case "CanSkip":
					_canSkip = bool.Parse(attribute.Value);
					break;
				default:
					break;
				}
			}
			
			return base.FromXml(node);
		}

		/// <summary>
		/// Example: Time 2 with deltas of 0.5 finishes on the fourth tick, and a skip jumps to the
		/// end on the next tick. Finishing clears _isProcessing, so Reset and Remove do not
		/// unregister again.
		/// </summary>
		protected override void Update (float delta)
		{
			if(_isSkip) {
				_passedTime = _time;
			}

			_passedTime += delta;
			if( _passedTime >= _time) {
				IsFinish = true;

				EventSystem.RemoveUpdateCallbacks(Update);
			}
		}

		public override void ProcessAction ()
		{
			EventSystem.AddUpdateCallbacks(Update);
			
			_isProcessing = true;
		}

		public override void Reset ()
		{
			if (_isProcessing) {
				EventSystem.RemoveUpdateCallbacks(Update);
			}

			_passedTime = 0;
			_isProcessing = false;
			IsFinish = false;
		}

		public override void Remove ()
		{
			if (_isProcessing) {
				EventSystem.RemoveUpdateCallbacks (Update);
			}
			
			base.Remove ();
		}
	}
}
