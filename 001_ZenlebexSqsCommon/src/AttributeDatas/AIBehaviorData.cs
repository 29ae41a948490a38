using System.IO;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.Class;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// The AI trees of mobs, keyed by the Name attribute of each child of the root, which
    /// MobsAttributeData.BehaviorTree names. Trees are built from them on demand.
    /// </summary>
    public class AIBehaviorData : BaseData<string, AIBehaviorData>
    {
        private XmlNode RawData { get; set; }

        protected override void FileParser(Stream streamData)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(streamData);
            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                // The first row with a given name wins.
                if (node.NodeType != XmlNodeType.Element || Data.ContainsKey(node.Attributes["Name"].Value)) continue;
                Data.Add(node.Attributes["Name"].Value, new AIBehaviorData { RawData = node });
            }
        }

        /// <summary>
        /// Returns null for an unknown name. Otherwise it builds a new tree, whose parameters
        /// resolve against the mob's data.
        /// </summary>
        public static CommonBehavior CreateAIBehavior(Character character, string name)
        {
            if (!Data.ContainsKey(name))
            {
                return null;
            }
            CommonBehavior.s_TreeNode = Data[name].RawData;
            CommonBehavior.s_NodeDef = BehaviorNodeDefData.NodeDef;
            return new CommonBehavior(character);
        }
    }
}
