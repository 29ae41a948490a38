using System.Collections.Generic;
using System.IO;
using System.Xml;
using Zenlebex.Framework;

namespace Zenlebex.Sqs.Common.AI
{
	/// <summary>
	/// The node kinds a tree file may use, by element name.
	/// </summary>
	public class Definition
	{
		public Dictionary<string, BaseNode> Nodes { get; private set; }

		public Definition()
		{
			Nodes = new Dictionary<string, BaseNode>();
		}
	}

	/// <summary>
	/// A node kind: the attributes it takes, by name.
	/// </summary>
	public class BaseNode
	{
		public Dictionary<string, NodeAttribute> Attributes { get; private set; }

		public BaseNode()
		{
			Attributes = new Dictionary<string, NodeAttribute>();
		}
	}

	public class NodeAttribute
	{
		public DataType DataTypeOfValue { get; private set; }

		public NodeAttribute(DataType dataType)
		{
			DataTypeOfValue = dataType;
		}
	}

	/// <summary>
	/// ValueType is "string", "float", "int", "boolean" or "PriorityType".
	/// </summary>
	public class DataType
	{
		public string ValueType { get; private set; }

		public DataType(string valueType)
		{
			ValueType = valueType;
		}
	}

	/// <summary>
	/// The table of node kinds. Each element under the root defines the node of its name, and each
	/// of its attributes names an attribute with its type, as in &lt;Loop Count="int"/&gt;.
	/// </summary>
	public class BehaviorNodeDefData : BaseData<string, BehaviorNodeDefData>
	{
		/// <summary>
		/// Null until the table is loaded; each load replaces it.
		/// </summary>
		public static Definition NodeDef { get; private set; }

		protected override void FileParser(Stream streamData)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(streamData);
			Definition def = new Definition();
			foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
			{
				if (node.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				BaseNode baseNode = new BaseNode();
				foreach (XmlAttribute attr in node.Attributes)
				{
					baseNode.Attributes[attr.Name] = new NodeAttribute(new DataType(attr.Value));
				}
				def.Nodes[node.Name] = baseNode;
			}
			NodeDef = def;
		}
	}
}
