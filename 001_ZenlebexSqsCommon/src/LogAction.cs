/*
 * Action that writes its Log attribute at debug level and finishes in the same call; its Reset
 * only clears IsFinish, without firing OnFinish.
 */
using Zenlebex.Framework.Logging;
using System.Xml;

namespace Zenlebex.Sqs.Common {
	public class LogAction : BaseAction{
		private string _log;

		public LogAction(BaseEvent ownEvent):base(ownEvent){
		}

		public override BaseAction	FromXml(XmlNode node)
		{
			foreach(XmlAttribute attribute in node.Attributes)
			{
				switch(attribute.Name)
				{
				case "Log":
					_log = attribute.Value;
					break;
				default:
					break;
				}
			}

			return base.FromXml(node);
		}

		public override void ProcessAction(){
			CommonLogger.Debug(_log);
			IsFinish = true;
		}

		public override void Reset(){
			IsFinish = false;
		}
	}
}
