/*
 * Action that sends one command to a named interactive object through InteractionManager and
 * finishes in the same call. FromXml takes Target, Action and CanSkip directly and keeps every
 * other attribute for building the command's argument array.
 */
using Zenlebex.Sqs.Common.Class;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Zenlebex.Sqs.Common {
	public class ControlInteractiveObjAction : BaseAction{
		private string _targetName;
		private InteractionManager.InteractiveAction _action;
		private object[] _param;
		
		public ControlInteractiveObjAction(BaseEvent ownEvent):base(ownEvent)
		{

		}

		public override BaseAction	FromXml(XmlNode node)
		{
			var attr = new Dictionary<string, string>();
			foreach(XmlAttribute attribute in node.Attributes)
			{
				switch(attribute.Name)
				{
				case "Target":
					_targetName = attribute.Value;
					break;
				case "Action":
					_action = (InteractionManager.InteractiveAction)Enum.Parse(typeof(InteractionManager.InteractiveAction), attribute.Value);
					break;
				case "CanSkip":
					_canSkip = bool.Parse(attribute.Value);
					break;
				default:
					attr.Add(attribute.Name, attribute.Value);
					break;
				}
			}

			// Argument layouts: PlayMotion gets a MotionIDType; ChangeTransform gets position,
			// rotation built from Euler angles, and a duration; Destroy gets a delay. Other
			// actions leave _param null, and a missing attribute here throws KeyNotFoundException.
			switch(_action)
			{
			case InteractionManager.InteractiveAction.PlayMotion:
				_param = new object[1];
				_param[0] = (MotionIDType)Enum.Parse(typeof(MotionIDType), attr["MotionID"]);
				break;
			case InteractionManager.InteractiveAction.ChangeTransform:
				_param = new object[3];
				_param[0] = CommonUtility.ParseStringToVector3(attr["Position"]);
				_param[1] = Quaternion.Euler(CommonUtility.ParseStringToVector3(attr["Rotation"]));
				_param[2] = float.Parse(attr["Time"]);
				break;
			case InteractionManager.InteractiveAction.Destroy:
				_param = new object[1];
				_param[0] = float.Parse(attr["Time"]);
				break;
			default:
				break;
			}

			return base.FromXml(node);
		}

		public override void ProcessAction()
		{
			// Zeroing the duration or delay makes a skipped move or destroy happen at once; the
			// change stays in the stored array for later runs.
			if (_isSkip)
			{
				if (_action == InteractionManager.InteractiveAction.ChangeTransform)
				{
					_param[2] = 0f;
				}
				else if (_action == InteractionManager.InteractiveAction.Destroy)
				{
					_param[0] = 0f;
				}
			}

			InteractionManager.ActInteractiveObject(_targetName, _action, _param);

			IsFinish = true;
		}
	}
}
