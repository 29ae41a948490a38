/*
 * Leaf condition satisfied once EventCenter announces completion of the event named in XML; it
 * listens only while enabled and never turns itself back to unsatisfied.
 */
namespace Zenlebex.Sqs.Common
{
	public class EventCompleteCondition : BaseCondition
	{
		string _eventName;
		public EventCompleteCondition(BaseEvent ownEvent):base(ownEvent){
		}

		public override BaseEvent FromXml(System.Xml.XmlNode xml)
		{
			_children = null;

			_eventName = xml.Attributes["EventName"].Value;

			return this;
		}

		private void OnEventComplete(string eventName)
		{
			if (eventName == _eventName)
			{
				IsSatisfied = true;
			}
		}
		
		protected override void OnEnable()
		{
			EventCenter.RegisterEventCompleteEvent(_eventName, OnEventComplete);
		}
		
		protected override void OnDisable()
		{
			EventCenter.DeregisterEventCompleteEvent(_eventName, OnEventComplete);
		}
	}
}
