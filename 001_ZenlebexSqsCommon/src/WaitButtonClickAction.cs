/*
 * Action that waits for a click on its named button, listening through EventCenter only between
 * ProcessAction and finishing.
 */
using System.Collections.Generic;
using System.Xml;

namespace Zenlebex.Sqs.Common {
	public class WaitButtonClickAction : BaseAction {
		private string _buttonName;

		public WaitButtonClickAction(BaseEvent ownEvent) : base(ownEvent) {}

		public override BaseAction FromXml(XmlNode node)
		{
			foreach(XmlAttribute attribute in node.Attributes)
			{
				switch(attribute.Name)
				{
				case "ButtonName":
					_buttonName = attribute.Value;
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
		/// _isSkip is read only here, so a skip must come before ProcessAction to finish the action
		/// without registering.
		/// </summary>
		public override void ProcessAction ()
		{
			if (_isSkip)
			{
				IsFinish = true;
				return;
			}

			EventCenter.RegisterButtonClickEvent(_buttonName, OnButtonClick);
			
			_isProcessing = true;
		}

		public override void Reset ()
		{
			if (_isProcessing) {
				EventCenter.DeregisterButtonClickEvent (_buttonName, OnButtonClick);
			}

			_isProcessing = false;
			IsFinish = false;
		}

		public override void Remove ()
		{
			if (_isProcessing) {
				EventCenter.DeregisterButtonClickEvent (_buttonName, OnButtonClick);
			}
			
			base.Remove ();
		}

		/// <summary>
		/// Any other button name is ignored; a match finishes the action, which deregisters this
		/// handler through OnFinish.
		/// </summary>
		private void OnButtonClick(string btnName)
		{
			if (btnName == _buttonName) {
				IsFinish = true;
			}
		}

		/// <summary>
		/// Deregistering must come before base.OnFinish, which clears _isProcessing and would
		/// otherwise make this check skip the removal.
		/// </summary>
		protected override void OnFinish ()
		{
			if (_isProcessing)
			{
				EventCenter.DeregisterButtonClickEvent(_buttonName, OnButtonClick);
			}
			
			base.OnFinish();
		}
	}
}
