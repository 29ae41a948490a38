/*
 * Loads the effect definition table from an XML stream. Each child of the document root becomes
 * one EffectListAttributeData record, keyed by its EffectName in the shared Data table that
 * EffectManager looks up by name. Element names select which field is filled, and unknown elements
 * are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Zenlebex.Framework;

public class EffectListAttributeData : BaseData<string, EffectListAttributeData>
{
	private string m_EffectName;
	public string EffectName
	{
		get { return this.m_EffectName; }
	}

	private float m_LifeTime;
	public float LifeTime
	{
		get { return m_LifeTime; }
	}

	private bool m_Loop;
	public bool Loop
	{
		get { return this.m_Loop; }
	}

	private List<EffectAttribute> m_attributes = null;
	public List<EffectAttribute> Attributes
	{
		get { return this.m_attributes; }
	}

	protected override void FileParser(Stream streamData)
	{
		XmlDocument xmlDoc = new XmlDocument();
		// A null resolver stops the document from fetching external resources while it loads.
		xmlDoc.XmlResolver = null;
		xmlDoc.Load(streamData);
		
		XmlNode rootNode = xmlDoc.DocumentElement;
		foreach (XmlNode listNode in rootNode.ChildNodes)
		{
			EffectListAttributeData effectData = new EffectListAttributeData();
			
			foreach (XmlNode node in listNode.ChildNodes)
			{
				if (node.Name == "EffectName")
				{
					effectData.m_EffectName = node.InnerText;
				}
				else if (node.Name == "LifeTime")
				{
					// Numbers parse with the invariant culture, so "0.5" reads the same on every
					// device locale. A malformed number or boolean throws and aborts parsing.
					effectData.m_LifeTime = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
				}
				else if (node.Name == "Loop")
				{
					effectData.m_Loop = bool.Parse(node.InnerText);
				}
				else if (node.Name == "Attributes" && node.ChildNodes.Count > 0)
				{
					effectData.m_attributes = new List<EffectAttribute>();
					
					foreach (XmlNode dataNode in node.ChildNodes)
					{
						EffectAttribute data = new EffectAttribute();
						
						foreach (XmlNode dataChildNode in dataNode.ChildNodes)
						{
							if(dataChildNode.Name == "EFPath")
							{
								data.EFPath = dataChildNode.InnerText;
							}
							else if(dataChildNode.Name == "Audio")
							{
								data.Audio = dataChildNode.InnerText;
							}
							else if(dataChildNode.Name == "Anchor")
							{
								data.Anchor = dataChildNode.InnerText;
							}
							else if(dataChildNode.Name == "DelayTime")
							{
								data.DelayTime = float.Parse(dataChildNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
							}
							else if(dataChildNode.Name == "IsAttach")
							{
								data.IsAttach = bool.Parse(dataChildNode.InnerText);
							}
							else if(dataChildNode.Name == "PositionOffset")
							{
								// Offset components are taken by position from the first three
								// child nodes, as x, y and z. Their element names are not checked,
								// and fewer than three children throws.
								float[] offset = new float[3];
								for(int i=0; i<3; i++)
								{
									offset[i] = float.Parse(dataChildNode.ChildNodes[i].InnerText, System.Globalization.CultureInfo.InvariantCulture);
								}
								data.PositionOffset = new Vector3(offset[0], offset[1], offset[2]);
							}
						}
						effectData.m_attributes.Add(data);
					}
				}
			}
			
			// Records without a name are dropped.
			if (!string.IsNullOrEmpty(effectData.EffectName))
			{
				Data.Add(effectData.EffectName, effectData);
			} 
		}
	}
}
