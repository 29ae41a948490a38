/*
 * Loads skill definitions from an XML stream into the shared Data table, keyed by skill ID, and
 * offers lookups for a record and for its free-form string parameters. FileParser reads every
 * child of the root as one skill row, fills fields by exact tag name and collects any tag whose
 * name contains String into Params. SkillBehaviorData uses BehaviorTreeType as the name of the
 * stored behavior tree to build for a skill.
 */
using System.Globalization;
using System.IO;

using System.Xml;

using System.Collections.Generic;

using Zenlebex.Framework.Logging;
using Zenlebex.Framework;

namespace Zenlebex.Sqs.Common.AttributeDatas 
{
    public class SkillAttributeData : BaseData<int, SkillAttributeData>
    {
        public int SkillID { get; private set; }

        public string Name { get; private set; }
        public string Comment { get; private set; }

        public int Category { get; private set; }

        public int SkillType { get; private set; }

        public float SkillDistance { get; private set; }

        public float CDTime { get; private set; }

        public float Damage_PType { get; private set; }

        public int Damage_NType { get; private set; }

        public float GCDTime { get; private set; }

        public int Range_Type { get; private set; }

        public int Rtype_Param1 { get; private set; }
        public string IconAtlas { get; private set; }
        public string IconSprite { get; private set; }

        public string BehaviorTreeType {  get; private set; }

        /// <summary>
        /// Divisor for Damage_PType, which the file writes in units of 1/10000.
        /// </summary>
        const float _PersentUnit = 10000.0f;

        public Dictionary<string, string> Params { get; private set; }

        protected override void FileParser(Stream streamData)
        {
			XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(streamData);
			
			XmlNode rootNode = xmlDoc.DocumentElement;
            foreach (XmlNode node in rootNode.ChildNodes)
            {
				SkillAttributeData skill = new SkillAttributeData();

				foreach (XmlNode subNode in node.ChildNodes)
				{
					if (subNode.Name == "UID")
					{
						int skillID = int.Parse(subNode.InnerText);
						// Checked against rows already stored, so the first occurrence of an ID
						// wins. A duplicate row keeps SkillID 0 and is not added, though its other
						// tags are still read.
						if (BaseData<int, SkillAttributeData>.Data.ContainsKey(skillID))
						{
							CommonLogger.Error("SkillAttributeData have the same key. Skill ID: " + skillID);
							continue;
						}

						skill.SkillID = skillID;
					}
					else if (subNode.Name == "Name")
					{
						skill.Name = subNode.InnerText;
					}
					else if (subNode.Name == "Comment")
					{
						skill.Comment = subNode.InnerText;
					}
					else if (subNode.Name == "Category")
					{
						skill.Category = int.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "SkillType")
					{
						skill.SkillType = int.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "SkillDistance")
					{
						// Floats use the invariant culture, so the dot is the decimal separator
						// whatever the machine locale.
						skill.SkillDistance = float.Parse(subNode.InnerText, CultureInfo.InvariantCulture);
					}
					else if (subNode.Name == "CDTime")
					{
						skill.CDTime = float.Parse(subNode.InnerText, CultureInfo.InvariantCulture);
					}
					else if (subNode.Name == "Damage_PType")
					{
						// Parsed as an integer and then scaled, so 5000 becomes 0.5 and 12000
						// becomes 1.2.
						skill.Damage_PType = int.Parse(subNode.InnerText) / _PersentUnit;
					}
					else if (subNode.Name == "Damage_NType")
					{
						skill.Damage_NType = int.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "GCDTime")
					{
						skill.GCDTime = float.Parse(subNode.InnerText, CultureInfo.InvariantCulture);
					}
					else if (subNode.Name == "Range_Type")
					{
						skill.Range_Type = int.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "Rtype_Param1")
					{
                        skill.Rtype_Param1 = int.Parse(subNode.InnerText);
					}
                    else if (subNode.Name == "IconAtlas")
                    {
                        skill.IconAtlas = subNode.InnerText;
                    }
                    else if (subNode.Name == "IconSprite")
                    {
                        skill.IconSprite = subNode.InnerText;
                    }
                    else if (subNode.Name == "BehaviorTreeType")
                    {
                        skill.BehaviorTreeType = subNode.InnerText;
                    }
                    else if (subNode.Name.Contains("String"))
                    {
                        // Tested after every exact name, so only otherwise unmatched tags
                        // containing String reach here. A repeated tag name in one row makes Add
                        // throw, and with no try block that stops the whole parse.
                        if (skill.Params == null)
                        {
                            skill.Params = new Dictionary<string, string>();
                        }
                        skill.Params.Add(subNode.Name, subNode.InnerText);
                    }
				}
				// A SkillID of 0 marks a row with no UID tag, a UID of 0, or a duplicate, and such
				// rows are skipped.
				if (skill.SkillID != 0)
				{
					BaseData<int, SkillAttributeData>.Data.Add(skill.SkillID, skill);
				}
			}
		}

        /// <summary>
        /// Returns null when the skill has no Params or when the key, a full tag name from the
        /// file, is absent.
        /// </summary>
        public string GetParameterStr(string key)
        {
            string value = null;
            if (Params != null)
            {
                Params.TryGetValue(key, out value);
            }

            return value;
        }

        public static SkillAttributeData GetSkillAttribute(int skillID)
        {
            SkillAttributeData skillData = null;

            Data.TryGetValue(skillID, out skillData);

            return skillData;
        }
		
        /// <summary>
        /// A null result cannot distinguish an unknown skillID from a missing key.
        /// </summary>
        public static string GetSkillParameterStr(int skillID, string key)
        {
            string value = null;
            SkillAttributeData skillData = null;
            if (Data.TryGetValue(skillID, out skillData))
            {
                value = skillData.GetParameterStr(key);
            }

            return value;
        }
    }
}
