/*
 * Loads bullet definitions from an XML stream into the shared Data table, keyed by UID, and serves
 * lookups from it. FileParser treats every child of the root element as one bullet row. For each
 * row it builds a fresh BulletsAttributeData and fills its properties by matching each
 * sub-element's tag name. A row is stored only if it ends with a nonzero UID, so rows without a
 * UID, with UID 0, or whose UID is already in Data are dropped. GetBulletAttribute reads the table
 * afterwards, so it returns null for every ID until parsing has run.
 */
using System.Security;

using System.IO;

using System.Xml;

using Zenlebex.Framework.Logging;
using Zenlebex.Framework;


namespace Zenlebex.Sqs.Common.AttributeDatas 
{
    public class BulletsAttributeData : BaseData<uint, BulletsAttributeData>
    {
        public uint UID { get; private set; }

        public string BehaviorTree { get; private set; }

        public int BuffID { get; private set; }

        public int Probability { get; private set; }

        public int SectorAngle { get; private set; }

        public float KnockBack_D { get; private set; }

        public float KnockBack_T { get; private set; }

        public float ShakeTime { get; private set; }

        public float ShakeAmount { get; private set; }

        public string Model { get; private set; }

        //子弹速度
        public float Speed { get; private set; }

        //不同类型碰撞体 0：无碰撞器 1：box碰撞器 2：球体碰撞器 3：胶囊体碰撞器
        public byte CollisionType { get; private set; }

        public float ComboTime { get; private set; }

        public float LifeTime { get; private set; }

        public float Distance { get; private set; }

        public string HitEffect { get; private set; }

        public string ProjectorEffect { get; private set; }

        public float ProjectorSize { get; private set; }

        public string SpawnEffect { get; private set; }

        public float Value { get; private set; }

        public bool ReplaceDamage { get; private set; }

        //伤害倍率 按10000算
        public float BulletDamage {get;private set;}

        /// <summary>
        /// Defaults for fields a row leaves out. Speed starts at 10 rather than 0, so a row without
        /// SPEED gets 10. SectorAngle, ReplaceDamage and BulletDamage are not set here and keep
        /// their type defaults of 0, false and 0.
        /// </summary>
        public BulletsAttributeData()
        {
            UID = 0;
            BehaviorTree = "";
            BuffID = 0;
            Probability = 0;
            KnockBack_T = 0;
            KnockBack_D = 0;
            ShakeTime = 0;
            ShakeAmount = 0;
            Model = "";

            Speed = 10;
            CollisionType = 0;
            ComboTime = 0;
            LifeTime = 0;
            Distance = 0;
            HitEffect = "";
            ProjectorEffect = "";
            ProjectorSize = 0;
            SpawnEffect = "";

            Value = 0;
        }
		
		protected override void FileParser(Stream streamData)
		{
		    XmlDocument xmlDoc = new XmlDocument();
		    xmlDoc.Load(streamData);
			XmlNode rootNode = xmlDoc.DocumentElement;

			// Each child of the root is one row. There is no try block, so a malformed number in
			// any row throws out of FileParser and leaves only the rows already added in Data.
			foreach (XmlNode node in rootNode.ChildNodes)
			{
				BulletsAttributeData data = new BulletsAttributeData();
				
				foreach (XmlNode subNode in node.ChildNodes)
				{
					if (subNode.Name == "UID")
					{
						uint bulletID = uint.Parse(subNode.InnerText);
						// The check is against Data, which already holds earlier rows of this
						// file, so the first row with a given UID wins. The continue only skips
						// this sub-element: the row's other fields are still read, but its UID is
						// left at 0 and the row is dropped at the end.
						if (BaseData<uint, BulletsAttributeData>.Data.ContainsKey(bulletID))
						{
							CommonLogger.Error("BulletAttributeData have the same key. ID: " + bulletID);
							continue;
						}
						
						data.UID = bulletID;
					}
					else if (subNode.Name == "BEHAVIOR_TREE")
					{
						data.BehaviorTree = subNode.InnerText;
					}
					else if (subNode.Name == "BUFF_ID")
					{
						data.BuffID = int.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "PROBABILITY")
					{
						data.Probability = int.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "SECTOR_ANGLE")
					{
						data.SectorAngle = int.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "Knockback_D")
					{
						data.KnockBack_D = float.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "Knockback_T")
					{
						data.KnockBack_T = float.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "SHAKE_TIME")
					{
						data.ShakeTime = float.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "SHAKE_VALUE")
					{
						data.ShakeAmount = float.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "MODEL")
					{
						data.Model = subNode.InnerText;
					}
					else if (subNode.Name == "SPEED")
					{
						data.Speed = float.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "COLLISION_TYPE")
					{
						data.CollisionType = byte.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "COMBO_TIME")
					{
						data.ComboTime = float.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "LIFE_TIME")
					{
						data.LifeTime = float.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "DISTANCE")
					{
						data.Distance = float.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "HIT_EFFECT")
					{
						data.HitEffect = subNode.InnerText;
					}
					else if (subNode.Name == "SPAWN_EFFECT")
					{
						data.SpawnEffect = subNode.InnerText;
					}
					else if (subNode.Name == "PROJECTOR_EFFECT")
					{
						data.ProjectorEffect = subNode.InnerText;
					}
					else if (subNode.Name == "PROJECTOR_SIZE")
					{
						data.ProjectorSize = float.Parse(subNode.InnerText);
					}
                    else if (subNode.Name == "ReplaceDamage")
                    {
                        data.ReplaceDamage = bool.Parse(subNode.InnerText);
                    }
                    else if (subNode.Name == "BulletDamage")
                    {
                        // Stored as a fraction of 10000: an input of 15000 becomes 1.5 and 2500
                        // becomes 0.25.
                        data.BulletDamage = float.Parse(subNode.InnerText) / 10000.0f;
                    }
				}
				// Rows whose UID is 0 are never added, whether the tag was missing, written as 0,
				// or left at 0 by the duplicate check above.
				if (data.UID != 0)
				{
					BaseData<uint, BulletsAttributeData>.Data.Add(data.UID, data);
				}
			}
		}

        /// <summary>
        /// Returns null when bulletID was not loaded, so callers must check the result.
        /// </summary>
        public static BulletsAttributeData GetBulletAttribute(uint bulletID)
        {
            BulletsAttributeData bulletData = null;
            Data.TryGetValue(bulletID, out bulletData);
            return bulletData;
        }

    }
}
