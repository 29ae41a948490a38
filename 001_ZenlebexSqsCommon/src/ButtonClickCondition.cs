/*
 * Leaf condition satisfied when EventCenter reports a click on the button named in XML; it listens
 * only while enabled and, with the default _disableWhenFinish, stops listening once satisfied.
 */
namespace Zenlebex.Sqs.Common
{
	public class ButtonClickCondition : BaseCondition
	{
		string _buttonName;
		public ButtonClickCondition(BaseEvent ownEvent):base(ownEvent){
		}

		public override BaseEvent FromXml(System.Xml.XmlNode xml)
		{
			_children = null;

			_buttonName = xml.Attributes["ButtonName"].Value;

			return this;
		}

		private void OnButtonClick(string buttonName)
		{
			if (buttonName == _buttonName)
			{
				IsSatisfied = true;
			}
		}
		
		protected override void OnEnable()
		{
			EventCenter.RegisterButtonClickEvent(_buttonName, OnButtonClick);
		}
		
		protected override void OnDisable()
		{
			EventCenter.DeregisterButtonClickEvent(_buttonName, OnButtonClick);
		}
	}
}
