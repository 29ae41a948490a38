/*
 * Action that asks EventSystem to reset the event named by its EventName attribute for this
 * action's owner, then finishes at once.
 */
using System.Xml;

namespace Zenlebex.Sqs.Common {
	public class ResetEventAction : BaseAction{
		private string _eventName;

		public ResetEventAction(BaseEvent ownEvent):base(ownEvent){
		}
		
		public override BaseAction	FromXml(XmlNode node)
		{
			foreach(XmlAttribute attribute in node.Attributes)
			{
				switch(attribute.Name)
				{
				case "EventName":
					_eventName = attribute.Value;
					break;
				default:
					break;
				}
			}
			
			return base.FromXml(node);
		}
		
		public override void ProcessAction(){
			EventSystem.ResetEvent(Owner, _eventName);
			IsFinish = true;
		}
	}
}
