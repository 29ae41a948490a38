/*
 * Builds an actor's behavior tree from the static XML node s_TreeNode and checks each element
 * against the static definition table s_NodeDef, so every instance reads the same description.
 * Each element becomes a selector or an Action and is attached to its parent composite with typed
 * parameters. Attribute values go through GetBehaviorParamValue, which lets the XML name a skill
 * or mob data field instead of a literal value. The skill constructor sets SkillID and loads skill
 * data, and that choice decides which data source is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System.Xml;
using System.Globalization;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.Class;

namespace Zenlebex.Sqs.Common.AI {
	public class CommonBehavior : BehaviorTree {

		/// <summary>
		/// Root XML node whose child elements become the top-level behaviors; it is static, so it
		/// must be assigned before any instance builds its tree.
		/// </summary>
		public static XmlNode s_TreeNode;
		/// <summary>
		/// Definition table keyed by element name; FromXml logs an error and returns null when it
		/// is unset or lacks the element's name.
		/// </summary>
		public static Definition s_NodeDef;
		private Actor m_Target = null;
		protected IBehaviorContext m_Context = null;
		private SkillAttributeData _skillAttr;
		private MobsAttributeData _mobAttr;

		public CommonBehavior(Actor target) : base(true) {
			m_Target = target;
			m_Context = new IBehaviorContext(m_Target);
			_mobAttr = MobsAttributeData.GetMobsAttribute(target.AttributeID);
			Init ();
			Status = new BehaviorTreeStatus(this, m_Context);
			ContinuousUpdate = true;
			UpdateTimeInterval = 0.1f;
		}

		/// <summary>
		/// Sets SkillID and loads _skillAttr before Init, so a non-zero skillID makes parameter
		/// lookup go through skill data instead of mob data.
		/// </summary>
		public CommonBehavior(Actor target, int skillID) : base(true) {
			m_Target = target;
			m_Context = new IBehaviorContext(m_Target);
			_mobAttr = MobsAttributeData.GetMobsAttribute(target.AttributeID);
			m_Context.SkillID = skillID;
			_skillAttr = SkillAttributeData.GetSkillAttribute(skillID);
			Init ();
			Status = new BehaviorTreeStatus(this, m_Context);
			ContinuousUpdate = true;
			UpdateTimeInterval = 0.1f;
		}

		public override string DefaultState {
			get {
				return "InitialState";
			}
		}

		/// <summary>
		/// Each top-level child is built with no parent, so it is returned here rather than
		/// attached to a composite.
		/// </summary>
		protected override Behavior[] CreateTree() {
			Behavior[] bts = new Behavior[s_TreeNode.ChildNodes.Count];
			for(int i = 0 ; i < s_TreeNode.ChildNodes.Count ; ++i) {
				bts[i] = FromXml(s_TreeNode.ChildNodes[i]);
			}
			return bts;
		}


		/// <summary>
		/// Recursive builder: it creates the behavior, parses its attributes into parameters,
		/// handles its children, and, when parent is given, adds the behavior to parent with those
		/// parameters.
		/// </summary>
		private Behavior FromXml(XmlNode xmlNode, Composite parent = null) {
			if(null == s_NodeDef) {
				CommonLogger.Error("NodeDef is not loaded");
				return null;
			}
			else if(!s_NodeDef.Nodes.ContainsKey(xmlNode.Name)) {
				CommonLogger.Error("Node: " + xmlNode.Name + " is undefined!!");
				return null;
			}

			// Loop is an unrolling directive, not a behavior: its children are built Count times
			// into the same parent, so Count="2" with children A and B adds A, B, A, B, and null
			// is returned.
			if(xmlNode.Name == "Loop") {
				DataType type = s_NodeDef.Nodes[xmlNode.Name].Attributes["Count"].DataTypeOfValue;
				int count = int.Parse(this.GetBehaviorParamValue(type, xmlNode.Attributes["Count"]));
				for(int i = 0 ; i < count ; ++i) {
					int size = xmlNode.ChildNodes.Count;
					for(int j = 0 ; j < size ; ++j) {
						FromXml(xmlNode.ChildNodes[j], parent);
					}
				}
				return null;
			}

			Behavior behavior = null;
			// Selectors require a Name attribute; any other defined element becomes an Action
			// whose Name and Method default to empty strings when absent.
			if(xmlNode.Name == "LoopSelector") {
				behavior = new LoopSelector(xmlNode.Attributes["Name"].Value);
			}
			else if(xmlNode.Name == "PrioritySelector") {
				behavior = new PrioritySelector(xmlNode.Attributes["Name"].Value);
			}
			else {
				string nodeName = "";
				string method = "";
				if(null != xmlNode.Attributes["Name"]) {
					nodeName = xmlNode.Attributes["Name"].Value;
				}
				if(null != xmlNode.Attributes["Method"]) {
					method = xmlNode.Attributes["Method"].Value;
				}

				behavior = new Action(nodeName, method);
			}

			List<BehaviorParameter> behaviorParams = new List<BehaviorParameter>();
			// Get Attributes
			BaseNode node = s_NodeDef.Nodes[xmlNode.Name];
			int attributeCount = xmlNode.Attributes.Count;
			for(int i = 0 ; i < attributeCount ; ++i) {
				XmlAttribute attr = xmlNode.Attributes[i];

				// Name and Method are used when the behavior is constructed and Comment is
				// ignored, so none of them becomes a parameter.
				if(attr.Name == "Name" || attr.Name == "Comment" || attr.Name == "Method")
					continue;

				if(node.Attributes.ContainsKey(attr.Name)) {
					DataType type = node.Attributes[attr.Name].DataTypeOfValue;

					// Special case: "MovingTargetCondition" = ""
					if(attr.Value == "") {
						behaviorParams.Add(new BehaviorParameter(attr.Name, null));
						continue;
					}

					string valueStr = GetBehaviorParamValue(type, attr);
					// The definition's ValueType picks the parser; float uses the invariant
					// culture, so "1.5" parses the same in every locale.
					switch(type.ValueType) {
						case "string":
						behaviorParams.Add(new BehaviorParameter(attr.Name, valueStr));
						break;
						
						case "float":
						behaviorParams.Add(new BehaviorParameter(attr.Name, float.Parse(valueStr, CultureInfo.InvariantCulture)));						
						break;
						
						case "int":
						behaviorParams.Add(new BehaviorParameter(attr.Name, int.Parse(valueStr)));
						break;
						
						case "boolean":
						behaviorParams.Add(new BehaviorParameter(attr.Name, bool.Parse(valueStr)));
						break;
						
						// PriorityType sets the selector's Priority instead of adding a parameter;
						// the value "NULL" leaves Priority unchanged.
						case "PriorityType":
						if(valueStr != "NULL")
						{
							(behavior as PrioritySelector).Priority = (PriorityType)System.Enum.Parse(typeof(PriorityType), valueStr, false);
						}
						break;

						default:
						CommonLogger.Error("Undefined type: " + type.ValueType);
						break;
					}
				}
				else {
					CommonLogger.Error("Attribute: " + attr.Name + " in " + xmlNode.Name + " is not defined");
				}
			}

			// Parameters are only complete after the children are scanned, because OptionalParams
			// children add to this list, which is why parent.Add comes last.
			if(behavior is Composite) {
				int size = xmlNode.ChildNodes.Count;
				for(int i = 0 ; i < size ; ++i) {
					XmlNode childNode = xmlNode.ChildNodes[i];
					if(childNode.Name == "OptionalParams")
					{
						behaviorParams.Add( GetOptionalParams(childNode, m_Context.SkillID));
					}
					else
					{
						FromXml(childNode, (Composite)behavior);
					}	
				}
			}
			else if(behavior is Action) {
				int size = xmlNode.ChildNodes.Count;
				for(int i = 0 ; i < size ; ++i) {
					XmlNode childNode = xmlNode.ChildNodes[i];
					if(childNode.Name == "OptionalParams")
					{
						behaviorParams.Add( GetOptionalParams(childNode, m_Context.SkillID));
					}
				}
			}

			if(parent != null) {
				parent.Add(behavior, new BehaviorParameterCollection(behaviorParams.ToArray()));
			}

			return behavior;
		}

		/// <summary>
		/// Resolution order: with SkillID 0 and a Mob target, a MobsAttributeData property named by
		/// the attribute value, then _mobAttr's parameter, then the literal. With a skill, the
		/// _skillAttr parameter, then the literal. For example, Count="3" with no matching property
		/// or parameter stays "3".
		/// </summary>
		private string GetBehaviorParamValue(DataType type, XmlAttribute attr)
		{
			string valueStr = null;
			if(0 == m_Context.SkillID)
			{
				if(m_Target is Mob)
				{
					MobsAttributeData MobsAttributeData = MobsAttributeData.GetMobsAttribute(m_Target.AttributeID);
					PropertyInfo pInfo = null == MobsAttributeData ? null : MobsAttributeData.GetType().GetProperty(attr.Value);
					if(null == pInfo)
					{
						if(null != _mobAttr)
						{
							valueStr = _mobAttr.GetParameterStr(attr.Value);
							if(null == valueStr)
							{
								valueStr = attr.Value;
							}
						}
						else
						{
							valueStr = attr.Value;
						}
					}
					else
					{
						// The invariant culture keeps the decimal point in numeric values, so the
						// float.Parse call in FromXml can read them back.
						valueStr = Convert.ToString(pInfo.GetValue(MobsAttributeData, null), CultureInfo.InvariantCulture);
					}
				}
				else
				{
					valueStr = attr.Value;
				}
			}
			else if(null != _skillAttr)
			{
				valueStr = _skillAttr.GetParameterStr(attr.Value);
				if(null == valueStr)
				{
					valueStr = attr.Value;
				}
			}
			else
			{
				valueStr = attr.Value;
			}
			
			return valueStr;
		}

		/// <summary>
		/// Each non-empty attribute value is looked up as a skill parameter name; on a miss a
		/// warning is logged and the literal is kept. XML forbids duplicate attribute names, so Add
		/// cannot hit an existing key.
		/// </summary>
		private static BehaviorParameter GetOptionalParams(XmlNode xmlParams, int skillID)
		{
			Dictionary<string, object> mapOptionalParams = new Dictionary<string, object>();
			int attributeCount = xmlParams.Attributes.Count;
			for(int i = 0 ; i < attributeCount ; ++i) {
				XmlAttribute attr = xmlParams.Attributes[i];
				if(null!=attr && null!=attr.Name && null!=attr.Value && attr.Name.Length>0 && attr.Value.Length>0)
				{
					object actureValue = SkillAttributeData.GetSkillParameterStr(skillID, attr.Value);
					if(null==actureValue)
					{
						CommonLogger.Warn("[CommonBehavior::GetOptionalParams] fail to get option params skill_id = "+skillID + " attr.Value" + attr.Value + " acture.Value = " + actureValue);
						actureValue = attr.Value;
					}

					mapOptionalParams.Add(attr.Name, actureValue);
				}
			}
			
			// All optional values travel together as one dictionary under the parameter name
			// "OptionalParams".
			BehaviorParameter optionalParamsBehaviorParam = new BehaviorParameter("OptionalParams", mapOptionalParams);
			return optionalParamsBehaviorParam;
		}
		
		protected virtual string ParamValueHandler(string valueStr) {
			return valueStr;
		}
	}
}
