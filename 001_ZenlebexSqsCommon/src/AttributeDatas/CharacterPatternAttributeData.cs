/*
 * Loads per-pattern, per-level stat multipliers from XML and answers lookups by pattern UID and
 * level. FileParser walks each row under the root element and finds or creates the one instance
 * for the row's UID in the shared Data table. It then adds that row's level entry to the
 * instance's own level table, so many rows with one UID build up a single instance. Stored values
 * are ratios, because file integers are divided by 10000. GetPatternAttribute reads these tables
 * after parsing and returns null, after logging, when either key is missing.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class CharacterPatternAttributeData : BaseData<int, CharacterPatternAttributeData>
    {
        /// <summary>
        /// Holds the five multipliers for one level; the values can only be set through the
        /// constructor.
        /// </summary>
        public class CharacterPatternAttribute
        {
            public CharacterPatternAttribute(float hp,float atk,float def,float criRate,float criDamage)
            {
                HP = hp;
                ATK = atk;
                DEF = def;
                CriRate = criRate;
                CriDamage = criDamage;
            }
            public float HP
            {
                get;
                private set;
            }
            public float ATK
            {
                get;
                private set;
            }
            public float DEF
            {
                get;
                private set;
            }
            public float CriRate
            {
                get;
                private set;
            }
            public float CriDamage
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Scale of the file's integers: 10000 means 1.0, so 12500 becomes 1.25. Because the
        /// constant is a float, it forces float division, and 5000 gives 0.5 rather than 0.
        /// </summary>
        const float _PersentUnit = 10000;

        public int UID
        {
            get;
            private set;
        }

        /// <summary>
        /// Maps each level to its multipliers for this UID. It is filled across every row that
        /// shares the UID.
        /// </summary>
        Dictionary<int, CharacterPatternAttribute> _characterPatternAttrTable = new Dictionary<int, CharacterPatternAttribute>();

        public Dictionary<int, CharacterPatternAttribute> CharacterPatternAttributeTable
        {
            get
            {
                return _characterPatternAttrTable;
            }
            private set
            {
                _characterPatternAttrTable = value;
            }
        }

        protected override void FileParser(Stream streamData)
        {
            XmlDocument xDoc = new XmlDocument();
            // A null resolver keeps the loader from fetching external DTDs or entities referenced
            // by the file.
            xDoc.XmlResolver = null;
            xDoc.Load(streamData);
            XmlNode xRoot = xDoc.DocumentElement;
            foreach (XmlNode _node in xRoot.ChildNodes)
            {
                // This instance is a placeholder used only until a UID element is read. A row with
                // no UID element fills this instance, which never enters Data, so its level cannot
                // be reached.
                CharacterPatternAttributeData tmpData = new CharacterPatternAttributeData();
                int lv = 0;
                // Multipliers default to 1 and the level to 0 when their elements are absent. They
                // are kept in locals, so the order of elements within a row does not matter.
                float hpPersent = 1;
                float atkPersent = 1;
                float defPersent = 1;
                float cRatePersent = 1;
                float cDamPersent = 1;
                foreach (XmlNode item in _node.ChildNodes)
                {
                    if (item.Name == "UID")
                    {
                        var uid = int.Parse(item.InnerText);
                        // A repeated UID reuses the existing instance; this is how several level
                        // rows merge into one table.
                        if(Data.ContainsKey(uid))
                        {
                            tmpData = Data[uid];
                        }
                        else
                        {
                            tmpData.UID = uid;
                            Data.Add(uid, tmpData);
                        }
                    }
                    else if(item.Name == "Lv")
                    {
                        lv = (int.Parse(item.InnerText));
                    }
                    else if (item.Name == "Hp")
                    {
                        hpPersent = (int.Parse(item.InnerText) / _PersentUnit);
                    }
                    else if (item.Name == "Atk")
                    {
                        atkPersent = (int.Parse(item.InnerText) / _PersentUnit);
                    }
                    else if (item.Name == "Def")
                    {
                        defPersent = (int.Parse(item.InnerText) / _PersentUnit);
                    }
                    else if (item.Name == "CriRate")
                    {
                        cRatePersent = (int.Parse(item.InnerText) / _PersentUnit);
                    }
                    else if (item.Name == "CriDmg")
                    {
                        cDamPersent = (int.Parse(item.InnerText) / _PersentUnit);
                    }
                }
                // For a duplicate level under one UID, the first row wins and the later one is
                // only logged.
                if (tmpData.CharacterPatternAttributeTable.ContainsKey(lv) == true)
                {
                    CommonLogger.Error("CharacterPatternAttributeData Have the same key of level, UID = " + tmpData.UID + " Level = " + lv);
                }
                else
                {
                    tmpData.CharacterPatternAttributeTable.Add(lv,new CharacterPatternAttribute(hpPersent,atkPersent,defPersent,cRatePersent,cDamPersent));
                }
            }
        }

        /// <summary>
        /// Returns null, after an error log, for an unknown UID or for a level missing from that
        /// UID's table, so callers must check for null.
        /// </summary>
        public static CharacterPatternAttribute GetPatternAttribute(int uid,int lv)
        {
            if(Data.ContainsKey(uid))
            {
                if(Data[uid].CharacterPatternAttributeTable.ContainsKey(lv))
                {
                   return Data[uid].CharacterPatternAttributeTable[lv];
                }
                CommonLogger.Error("CharacterPatternAttributeData can't find level " + lv + " on " + uid);
                return null;
            }
            CommonLogger.Error("CharacterPatternAttributeData can't find uid " + uid);
            return null;
        }
    }
}
