/*
 * Reads equipment definitions from an XML stream into the shared Data dictionary, keyed by
 * equipment type ID, and offers a lookup that logs failed searches. Each child element of the
 * document root is one record. Its child elements are matched by exact, case-sensitive tag name
 * and parsed into the properties of a new instance. A record is stored only if it ends with a
 * nonzero ID, so records with a missing, zero or duplicate UID are dropped. Any tag text that
 * fails to parse throws and stops the whole load.
 */
using System.IO;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// 装备属性定义数据类
    /// </summary>
    public class EquipAttributeData : BaseData<uint, EquipAttributeData>
    {
        /// <summary>
        /// 装备类型ID
        /// </summary>
        public uint EquipTypeID { get; private set; }

        /// <summary>
        /// 装备名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 装备提示
        /// </summary>
        public string Comment { get; private set; }

        /// <summary>
        /// 穿戴装备所需的角色等级
        /// </summary>
        public int CharLvForEquip { get; private set; }

        /// <summary>
        /// 装备品质
        /// </summary>
        public int Quality { get; private set; }

        /// <summary>
        /// 装备类别
        /// </summary>
        public int Category { get; private set; }

        /// <summary>
        /// 装备模型
        /// </summary>
        public string Model { get; private set; }

        /// <summary>
        /// 图标原子名
        /// </summary>
        public string IconAtlas { get; private set; }

        /// <summary>
        /// 装备图标名
        /// </summary>
        public string IconSprite { get; private set; }

        /// <summary>
        /// 装备出售价格
        /// </summary>
        public ulong Price { get; private set; }

        /// <summary>
        /// 提升生命值
        /// </summary>
        public int HP { get; private set; }

        /// <summary>
        /// 提升攻击力
        /// </summary>
        public int ATK { get; private set; }

        /// <summary>
        /// 提升防御力
        /// </summary>
        public int DEF { get; private set; }

        /// <summary>
        /// 增加暴击几率
        /// </summary>
        public int CriRate { get; private set; }

        /// <summary>
        /// 增加暴击伤害
        /// </summary>
        public int CriDmg { get; private set; }

        /// <summary>
        /// 移动速度
        /// </summary>
        public float SPD { get; private set; }

        /// <summary>
        /// 装备套装ID
        /// </summary>
        public uint SuitID { get; private set; }

        /// <summary>
        /// 装备孔数
        /// </summary>
        public int Slots { get; private set; }

        /// <summary>
        /// 装备技能1
        /// </summary>
        public int EquipSkill0 { get; private set; }

        /// <summary>
        /// 装备技能2
        /// </summary>
        public int EquipSkill1 { get; private set; }

        /// <summary>
        /// 装备BUFF1
        /// </summary>
        public int EquipBuff0 { get; private set; }

        /// <summary>
        /// 装备BUFF2
        /// </summary>
        public int EquipBuff1 { get; private set; }



        /// <summary>
        /// Builds one EquipAttributeData per record element and stores it in Data. Tags it does not
        /// recognise are ignored. Fields whose tag is absent keep their defaults: 0 for numbers and
        /// null for strings.
        /// </summary>
        protected override void FileParser(Stream streamData)
        {
            XmlDocument xd = new XmlDocument();
            // The whole stream is loaded into memory before any record is read.
            xd.Load(streamData);
            XmlNode root = xd.DocumentElement;

            foreach (XmlNode node in root.ChildNodes)
            {
                // Each record starts from a new instance, so no values carry over from the
                // previous record.
                EquipAttributeData data = new EquipAttributeData();

                foreach (XmlNode cnode in node.ChildNodes)
                {
                    if (cnode.Name == "UID")
                    {
                        // uint.Parse rejects negative or non-numeric text with an exception, which
                        // ends the whole load rather than just this record.
                        uint key = uint.Parse(cnode.InnerText);
                        if (Data.ContainsKey(key))
                        {
                            CommonLogger.Error("EquipAttributeData have the same key. ID: " + key);
                            // On a duplicate, break leaves the tag loop, so later tags in this
                            // record are not read. EquipTypeID stays 0, and the check below then
                            // drops the record. For example, if two records both have UID 1001,
                            // the first is stored and the second is logged and discarded.
                            break;
                        }
                        else
                        {
                            data.EquipTypeID = key;
                        }
                    }
                    else if (cnode.Name == "NAME")
                    {
                        data.Name = cnode.InnerText;
                    }
                    else if (cnode.Name == "COMMENT")
                    {
                        data.Comment = cnode.InnerText;
                    }
                    else if (cnode.Name == "LEVEL")
                    {
                        // The LEVEL tag feeds the level a character needs to wear the equipment.
                        data.CharLvForEquip = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "QUALITY")
                    {
                        data.Quality = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "CATEGORY")
                    {
                        data.Category = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "MODEL")
                    {
                        data.Model = cnode.InnerText;
                    }
                    else if (cnode.Name == "ICON_ATLAS")
                    {
                        data.IconAtlas = cnode.InnerText;
                    }
                    else if (cnode.Name == "ICON_SPRITE")
                    {
                        data.IconSprite = cnode.InnerText;
                    }
                    else if (cnode.Name == "Price")
                    {
                        // This tag is matched as "Price" in mixed case, unlike the upper-case tags
                        // around it.
                        data.Price = ulong.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "HP")
                    {
                        data.HP = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "ATK")
                    {
                        data.ATK = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "DEF")
                    {
                        data.DEF = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "CRIRATE")
                    {
                        data.CriRate = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "CRIDMG")
                    {
                        data.CriDmg = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "SPD")
                    {
                        // float.Parse uses the current culture, so the decimal separator expected
                        // in SPD follows the machine's culture setting.
                        data.SPD = float.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "SUIT_ID")
                    {
                        data.SuitID = uint.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "SLOTS")
                    {
                        data.Slots = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "EQUIP_SKILL1")
                    {
                        // Tag numbers start at 1 and property suffixes start at 0: EQUIP_SKILL1
                        // fills EquipSkill0 and EQUIP_SKILL2 fills EquipSkill1. The buff tags
                        // follow the same pattern.
                        data.EquipSkill0 = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "EQUIP_SKILL2")
                    {
                        data.EquipSkill1 = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "EQUIP_BUFF1")
                    {
                        data.EquipBuff0 = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "EQUIP_BUFF2")
                    {
                        data.EquipBuff1 = int.Parse(cnode.InnerText);
                    }
                }

                // Zero means no usable ID was read: the UID was missing, was "0", or was a
                // duplicate.
                if (data.EquipTypeID != 0)
                {
                    Data.Add(data.EquipTypeID, data);
                }
            }
        }

        /// <summary>
        /// Returns true and the stored record when equipTypeID is present. Otherwise it logs an
        /// error and returns false with data set to null.
        /// </summary>
        public static bool TryGet(uint equipTypeID, out EquipAttributeData data)
        {
            bool ret = true;
            data = null;

            if (!Data.TryGetValue(equipTypeID, out data))
            {
                ret = false;
                CommonLogger.Error("[EquipAttributeData.TryGet] cannot found equipattributedata type_id = " + equipTypeID);
            }

            return ret;
        }
    }
}
