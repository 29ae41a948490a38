/*
 * Loads scene definitions from an XML stream into the shared Data table, keyed by scene name.
 * FileParser reads every child of the root as one scene row and copies each tagged value as a
 * string, parsing only ROTATION as a byte.
 */
using UnityEngine;

using System.IO;

using System.Xml;

using Zenlebex.Framework.Logging;
using Zenlebex.Framework;


namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class SceneDataAttributeData : BaseData<string, SceneDataAttributeData>
    {
        public string SceneName { get; private set; }

        public string SceneID { get; private set; }

        public string XmlID { get; private set; }

        public string Event { get; private set; }

        public string EndGate{ get; private set; }

        public byte Rotation { get; private set; }

		public string BGM { get; private set; }
		
        protected override void FileParser(Stream streamData)
        {
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(streamData);
			
			XmlNode rootNode = xmlDoc.DocumentElement;
            foreach (XmlNode node in rootNode.ChildNodes)
            {
				SceneDataAttributeData sceneData = new SceneDataAttributeData();

				foreach (XmlNode subNode in node.ChildNodes)
				{
					if (subNode.Name == "SCENE_NAME")
					{
						string sceneName = subNode.InnerText;
						// The first row with a given name wins. A later duplicate leaves SceneName
						// null and is dropped below, although its remaining tags are still read.
						if (BaseData<string, SceneDataAttributeData>.Data.ContainsKey(sceneName))
						{
							CommonLogger.Error("SceneDataAttributeData have the same key. sceneName: " + sceneName);
							continue;
						}

						sceneData.SceneName = sceneName;
					}
					else if (subNode.Name == "SCENE_ID")
					{
						sceneData.SceneID = subNode.InnerText;
					}
					else if (subNode.Name == "XML_ID")
					{
						sceneData.XmlID = subNode.InnerText;
					}
					else if (subNode.Name == "EVENT")
					{
						sceneData.Event = subNode.InnerText;
					}
					else if (subNode.Name == "END_GATE")
					{
						sceneData.EndGate = subNode.InnerText;
					}
					else if (subNode.Name == "ROTATION")
					{
						// There is no try block here, so a ROTATION value outside 0 to 255, or one
						// that is not a number, throws out of FileParser and stops the remaining
						// rows from loading.
						sceneData.Rotation = byte.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "BGM")
					{
						sceneData.BGM = subNode.InnerText;
					}
				}
				
				// Drops rows that had no SCENE_NAME tag, had an empty one, or were duplicates.
				if (string.IsNullOrEmpty(sceneData.SceneName))
					continue;

				BaseData<string, SceneDataAttributeData>.Data.Add(sceneData.SceneName, sceneData);
			}
		}

    }
}
