/*
 * Composite condition that stays enabled after finishing, and whose IsEnable setter pushes the
 * state to its children even when the value does not change.
 */
using System.Xml;

namespace Zenlebex.Sqs.Common
{
	public class LogicCondition : BaseEvent
	{
		public override bool IsEnable
		{
			get 
			{
				return base.IsEnable;
			}
			protected set
			{
				if (IsEnable == value)
				{
					if (value)
					{
						OnEnable();
					}
					else
					{
						OnDisable();
					}
				}
				else 
				{
					base.IsEnable = value;
				}
			}
		}

		public LogicCondition(BaseEvent ownEvent):base(ownEvent){
			_disableWhenFinish = false;
		}

		public override BaseEvent FromXml(XmlNode xml)
		{
			return base.FromXml(xml);
		}
	}
}
