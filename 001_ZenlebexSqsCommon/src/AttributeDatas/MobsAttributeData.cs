/*
 * Loads monster definitions from an XML stream into the shared Data table, keyed by UID, and
 * exposes lookups for whole records and for free-form string parameters. FileParser reads every
 * child of the root as one monster row and fills properties by exact tag name. Tags containing
 * String feed the Params dictionary, and tags containing CustomSkill feed the CustomSkills list.
 * Each row is parsed inside its own try block, so a bad row is logged and skipped while the rows
 * after it still load. Rate values are stored as fractions of _PersentUnit, and floats are read
 * with the invariant culture.
 */
using System;
using UnityEngine;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

using System.Xml;

using Zenlebex.Framework.Logging;
using Zenlebex.Framework;


namespace Zenlebex.Sqs.Common.AttributeDatas 
{
    public class MobsAttributeData : BaseData<uint, MobsAttributeData>
    {
        /// <summary>
        /// Divisor for values the file writes in units of 1/10000: CriRate 2500 becomes 0.25 and
        /// CriDmg 15000 becomes 1.5.
        /// </summary>
        private const float _PersentUnit = 10000.0f;

        public uint UID { get; private set; }

        public byte Type { get; private set; }

        public string Model { get; private set; }

        public string Name { get; private set; }
		
		public string Comment { get; private set; }
		
        public float Scale { get; private set; }
		
        public byte Element { get; private set; }

        public ulong Exp { get; private set; }

        public byte Lv { get; private set; }

        public int MaxHp { get; private set; }

        public int Atk { get; private set; }

        public int Def { get; private set; }

        public float CriRate { get; private set; }

        public float CriDmg { get; private set; }

        public float Atk_Speed { get; private set; }

        public float Speed { get; private set; }

        public int Relative { get; private set; }

        public string BehaviorTree { get; private set; }

        public int VisualRange { get; private set; }

        public int UseSkill1 { get; private set; }

        public int UseSkill2 { get; private set; }

        public int UseSkill3 { get; private set; }

        public int UseSkill4 { get; private set; }

        //碰撞体类型 0:虚拟体 1:怪物 2:BOSS
        public byte CollisionType { get; private set; }

        public string HitEffect { get; private set; }

        public string DeathEffect { get; private set; }

        public float DeathDuration { get; private set; }

        public ulong Gold { get; private set; }

        public string IconAtlas { get; private set; }

        public string IconSprite { get; private set; }

        /// <summary>
        /// The only property with a public setter, so code outside the parser can change it after
        /// loading.
        /// </summary>
        public float IconHeight { get; set; }

        /// <summary>
        /// Stays null for a mob whose row had no tag containing String; GetParameterStr handles
        /// that case.
        /// </summary>
        public Dictionary<string, string> Params { get; private set; }

        /// <summary>
        /// Stays null when the row had no CustomSkill tags, so callers must check before iterating.
        /// </summary>
        public List<int> CustomSkills { get; private set; }

        protected override void FileParser(Stream streamData)
		{
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(streamData);

            XmlNode rootNode = xmlDoc.DocumentElement;

			// Remembers the last sub-element visited so the catch block can name it. It is
			// declared outside the row loop, so for a failure in the final Add it names the row's
			// last sub-element.
			XmlNode errorNode = null;

            foreach (XmlNode node in rootNode.ChildNodes)
            {
                MobsAttributeData monster = new MobsAttributeData();
                // The try covers the whole row, including the final Add. Any parse failure, for
                // example LV 300 overflowing a byte, drops only this row, and the loop moves on to
                // the next one.
                try
                {
                    foreach (XmlNode subNode in node.ChildNodes)
                    {
						errorNode = subNode;

                        if (subNode.Name == "UID")
                        {
                            uint monsterUid = uint.Parse(subNode.InnerText);
                            // Checked against rows already in Data, so the first occurrence of a
                            // UID wins. A later duplicate keeps UID 0 and is not added, though its
                            // other tags are still read.
                            if (BaseData<uint, MobsAttributeData>.Data.ContainsKey(monsterUid))
                            {
                                CommonLogger.Error("MobsAttributeData have the same key. UID: " + monsterUid);
                                continue;
                            }

                            monster.UID = monsterUid;
                        }
                        else if (subNode.Name == "Type")
                        {
                            monster.Type = byte.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "Model")
                        {
                            monster.Model = subNode.InnerText;
                        }
                        else if (subNode.Name == "Name")
                        {
                            monster.Name = subNode.InnerText;
                        }
						else if (subNode.Name == "Comment")
                        {
							monster.Comment = subNode.InnerText;
                        }
                        else if (subNode.Name == "SCALE")
                        {
                            // The invariant culture makes the dot the decimal separator, so 1.5
                            // parses the same whatever the machine locale.
                            monster.Scale = Single.Parse(subNode.InnerText, CultureInfo.InvariantCulture);
                        }
                        else if (subNode.Name == "ELEMENT")
                        {
                            monster.Element = byte.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "Exp")
                        {
                            monster.Exp = ulong.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "LV")
                        {
                            monster.Lv = byte.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "MaxHP")
                        {
                            monster.MaxHp = int.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "Atk")
                        {
                            monster.Atk = int.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "Def")
                        {
                            monster.Def = int.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "CriRate")
                        {
                            // The file gives an integer, and dividing by the float _PersentUnit
                            // makes the division floating point, so 2500 yields 0.25 rather than
                            // 0.
                            monster.CriRate = int.Parse(subNode.InnerText) / _PersentUnit;
                        }
                        else if (subNode.Name == "CriDmg")
                        {
                            monster.CriDmg = int.Parse(subNode.InnerText) / _PersentUnit;
                        }
                        else if (subNode.Name == "ATK_SPEED")
                        {
                            monster.Atk_Speed = Single.Parse(subNode.InnerText, CultureInfo.InvariantCulture);
                        }
                        else if (subNode.Name == "Speed")
                        {
                            monster.Speed = Single.Parse(subNode.InnerText, CultureInfo.InvariantCulture);
                        }
                        else if (subNode.Name == "Relative")
                        {
                            monster.Relative = int.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "BehaviorTree")
                        {
                            monster.BehaviorTree = subNode.InnerText;
                        }
                        else if (subNode.Name == "VisualRange")
                        {
                            monster.VisualRange = int.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "UseSkill1")
                        {
                            monster.UseSkill1 = int.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "UseSkill2")
                        {
                            monster.UseSkill2 = int.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "UseSkill3")
                        {
                            monster.UseSkill3 = int.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "UseSkill4")
                        {
                            monster.UseSkill4 = int.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "CollisionType")
                        {
                            monster.CollisionType = byte.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "HitEffect")
                        {
                            monster.HitEffect = subNode.InnerText;
                        }
                        else if (subNode.Name == "DeathEffect")
                        {
                            monster.DeathEffect = subNode.InnerText;
                        }
                        else if (subNode.Name == "DeathDuration")
                        {
							monster.DeathDuration = Single.Parse(subNode.InnerText, CultureInfo.InvariantCulture);
                        }
                        else if (subNode.Name == "Gold")
                        {
                            monster.Gold = ulong.Parse(subNode.InnerText);
                        }
                        else if (subNode.Name == "ICON_ATLAS")
                        {
                            monster.IconAtlas = subNode.InnerText;
                        }
                        else if (subNode.Name == "ICON_SPRITE")
                        {
                            monster.IconSprite = subNode.InnerText;
                        }
                        else if (subNode.Name.Contains("String"))
                        {
                            // Reached only by tags that matched no exact name above and contain
                            // String; each is kept verbatim under its full tag name. A second tag
                            // with the same name in one row makes Add throw, and the catch then
                            // drops the row.
                            if (monster.Params == null)
                            {
                                monster.Params = new Dictionary<string, string>();
                            }
                            monster.Params.Add(subNode.Name, subNode.InnerText);
                        }
                        else if (subNode.Name == "ICON_HEIGHT")
                        {
                            monster.IconHeight = float.Parse(subNode.InnerText, CultureInfo.InvariantCulture);
                        }
                        else if (subNode.Name.Contains("CustomSkill"))
                        {
                            if (monster.CustomSkills == null)
                                monster.CustomSkills = new List<int>();

                            // Skill IDs accumulate in document order; a non-integer value throws
                            // and drops the whole row.
                            monster.CustomSkills.Add(int.Parse(subNode.InnerText));
                        }
                    }
                    // Rows whose UID is 0, because the tag was missing or the duplicate check left
                    // it at 0, are discarded.
                    if (monster.UID > 0)
                    {
                        BaseData<uint, MobsAttributeData>.Data.Add(monster.UID, monster);
                    }
				}
				catch (Exception ex)
				{
					// Logs the tag being parsed when the failure happened and then the exception.
					// Nothing is rethrown, so the caller is not told that a row was skipped.
					Debug.LogWarning("[MobsAttributeData::FileParser] parse attribute failed name = " + errorNode.Name);
					Debug.LogError(ex.Message + " " + ex.StackTrace);
				}
			}
		}
        /// <summary>
        /// Returns null both when the mob has no Params and when key is absent. Keys are full tag
        /// names exactly as they appeared in the file.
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

		public static MobsAttributeData GetMobsAttribute(uint mobUid)
		{
			MobsAttributeData monsterData = null;
			// Leaves monsterData null for an unknown mobUid, so the method returns null.
			Data.TryGetValue(mobUid, out monsterData);
			return monsterData;
		}

        public static string GetMobsParameterStr(uint mobUid, string key)
        {
            string value = null;
            MobsAttributeData monsterData = null;
            // Combines the record lookup with GetParameterStr, so a null result cannot tell an
            // unknown mob from a missing key.
            if (Data.TryGetValue(mobUid, out monsterData))
            {
                value = monsterData.GetParameterStr(key);
            }
            return value;
        }
    }
}
