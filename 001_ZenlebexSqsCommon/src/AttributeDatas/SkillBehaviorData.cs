/*
 * Stores each named behavior-tree element of an XML stream, unparsed, in the shared Data table
 * keyed by its Name attribute, and later builds behavior objects for a character on request. The
 * overload that takes only a skill ID looks up SkillAttributeData to get the tree name. The named
 * overload hands the stored node to CommonBehavior through static fields before constructing it.
 */
using System.IO;
using System.Xml;

using Zenlebex.Framework.Logging;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.AttributeDatas;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class SkillBehaviorData
    : BaseData<string, SkillBehaviorData>
    {
		private string Name
		{ 
			get;
			set;
		}
    
		private XmlNode RawData
		{ 
			get;
			set;
		}

        public static Definition NodeDef{
            get{
                if(_nodeDef == null)
                    _nodeDef = new Definition();
                return _nodeDef;
            }
        }

        private static Definition _nodeDef;

		protected override void FileParser(Stream streamData)
        {
			XmlDocument xmlDoc = new XmlDocument ();
		    xmlDoc.Load (streamData);
			
            if(null != xmlDoc)
            {
                var xmlNodeList = ((XmlNode)xmlDoc.DocumentElement).ChildNodes;
                if (null != xmlNodeList)
                {
                    foreach (XmlNode node in xmlNodeList)
                    {
                        // Every child element must carry a Name attribute. The first element with
                        // a given name is kept, and later ones are skipped without a log entry.
                        if (Data.ContainsKey(((XmlNode)node.Attributes["Name"]).Value)) continue;

                        SkillBehaviorData skillBehaviorData = new SkillBehaviorData();
                        skillBehaviorData.Name = ((XmlNode)node.Attributes["Name"]).Value;
                        // Holds the node itself, still attached to the loaded document, rather
                        // than a parsed form of it.
                        skillBehaviorData.RawData = node;

                        Data.Add(skillBehaviorData.Name, skillBehaviorData);
                    }	
                }
            }
		}
		
		public static CommonBehavior CreateSkillBehavior (Character character,int skillID, string name)
		{
			if (!Data.ContainsKey (name))
			{
				return null;
			}

            // These static fields are shared, so both assignments and the constructor call must
            // stay together and in this order.
            CommonBehavior.s_TreeNode = Data[name].RawData;
            CommonBehavior.s_NodeDef = BehaviorNodeDefData.NodeDef;
            CommonBehavior commonBehavior = new CommonBehavior(character,skillID);
            return commonBehavior;
		}

		public static BehaviorTree CreateSkillBehavior (Character character, int skillID)
		{
            // Returns null when the skill is not loaded or when its BehaviorTreeType names no
            // stored tree.
            SkillAttributeData attribue = SkillAttributeData.GetSkillAttribute(skillID);
            if (attribue != null)
			{
                return CreateSkillBehavior(character, skillID, attribue.BehaviorTreeType);
			}
			return null;
		}
    }
}
