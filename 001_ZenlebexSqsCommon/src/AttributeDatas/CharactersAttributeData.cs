/*
 * Loads character definitions from XML into the shared Data table keyed by UID, and builds three
 * static lookups in the same pass. The lookups hold every stored UID in file order, the smallest
 * UID of each group, and a weight table of UIDs per star level that uses ComposeProb as the
 * weight. Each row starts from constructor defaults and overwrites the fields whose elements
 * appear. Rows that end without a usable UID touch none of the tables. FileParser is the only code
 * that fills the lookups, so GetGroupRepresentChar, StarWeightTable and PrintAllCharIDs reflect
 * whatever has been parsed so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class CharactersAttributeData : BaseData<uint, CharactersAttributeData>
    {
        #region some property for other Util or status
        /// <summary>
        /// A UID is appended once per stored row, so the list's order matches the file's row order.
        /// </summary>
        static List<uint> _charTypeIDs;                                      // all char type id

        /// <summary>
        /// Keeps the smallest UID seen for each group, so the representative does not depend on row
        /// order.
        /// </summary>
        static Dictionary<int, uint> _groupTable;                            // key: group index, value: group index's represent char type id

        /// <summary>
        /// Each row adds its UID, with ComposeProb as the weight, to the table for its Stars value.
        /// A row without COMPOSE_PROBABILITY adds a weight of 0.
        /// </summary>
        static Dictionary<byte, WeightTable<uint>> _starProTable;            // key: star level, value: compose weight table of char type ids
        #endregion
        
        #region property
        public uint UID
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public string Comment
        {
            get;
            private set;
        }

        public byte Stars
        {
            get;
            private set;
        }

        /// <summary>
        /// This is the weight this UID receives in its star level's table in StarWeightTable.
        /// </summary>
        public int ComposeProb
        {
            get;
            private set;
        }

        public byte Tag
        {
            get;
            private set;
        }

        public string TagName
        {
            get;
            private set;
        }

        public int Index
        {
            get;
            private set;
        }


        /// <summary>
        /// Rows that share a Group value are represented through GetGroupRepresentChar by the
        /// smallest UID among them.
        /// </summary>
        public int Group
        {
            get;
            private set;
        }

        public string Model
        {
            get;
            private set;
        }

        public byte AbilityType
        {
            get;
            private set;
        }

        public float Scale
        {
            get;
            private set;
        }

        public byte Element
        {
            get;
            private set;
        }

        public float ATKSpeed
        {
            get;
            private set;
        }

        public float Speed
        {
            get;
            private set;
        }

        public byte CollisionType
        {
            get;
            private set;
        }
        public int Skill0
        {
            get;
            private set;
        }

        public int Skill1
        {
            get;
            private set;
        }

        public int Skill2
        {
            get;
            private set;
        }

        public int Skill3
        {
            get;
            private set;
        }

        public int Skill4
        {
            get;
            private set;
        }

        public string IconAtlas
        {
            get;
            private set;
        }

        public string IconSprite
        {
            get;
            private set;
        }

        public string Prefab_Effect
        {
            get;
            private set;
        }


        public string WalkEffect
        {
            get;
            private set;
        }

        public string HitEffect
        {
            get;
            private set;
        }

        public string DeathEffect
        {
            get;
            private set;
        }

        public float IconHeight
        {
            get;
            private set;
        }

        public ulong CharPrice
        {
            get;
            private set;
        }

        public uint EvoChar
        {
            get;
            private set;
        }

        public int EvoID
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// These defaults are kept by any field whose element is missing. Fields not set here take
        /// their type defaults: Group, AbilityType, Scale, IconHeight and CharPrice become 0, and
        /// TagName, Prefab_Effect and WalkEffect become null.
        /// </summary>
        public CharactersAttributeData()
        {
            UID = 0;
            Name = "No name";
            Comment = "Default Setting";
            Stars = 1;
            ComposeProb = 0;
            Tag = 1;
            Index = 1;
            Model = "50101011";
            Element = 1;
            ATKSpeed = 1.0f;
            Speed = 25.0f;
            CollisionType = 1;
            Skill0 = 0;
            Skill1 = 0;
            Skill2 = 0;
            Skill3 = 0;
            Skill4 = 0;
            IconAtlas = "";
            IconSprite = "";
            DeathEffect = "";
            HitEffect = "";
        }

        /// <summary>
        /// Creates the three lookup tables once per type, before any parse can add to them.
        /// </summary>
        static CharactersAttributeData()
        {
            _groupTable = new Dictionary<int, uint>();
            _starProTable = new Dictionary<byte, WeightTable<uint>>();
            _charTypeIDs = new List<uint>();
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made by one caller are seen by every
        /// other user.
        /// </summary>
        public static Dictionary<byte, WeightTable<uint>> StarWeightTable
        {
            get { return _starProTable; }
        }

        protected override void FileParser(Stream streamData)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(streamData);
            XmlNode xRoot = xDoc.DocumentElement;
            
            foreach (XmlNode _node in xRoot.ChildNodes)
            {
                // A fresh instance is made for each row. It only reaches the tables if it leaves
                // the inner loop with a non-zero UID.
                CharactersAttributeData tmpData = new CharactersAttributeData();
                // EvoChar and EvoID stay 0 for rows that have no EVO_CHAR or EVO_ID element.
                tmpData.EvoChar = 0;
                tmpData.EvoID = 0;
                foreach (XmlNode item in _node.ChildNodes)
                {
                    // Element names are compared with ordinal, case-sensitive ==, so each must
                    // match the spelling used here exactly, and unknown elements are ignored. A
                    // parse failure, such as bad text or a value above 255 for a byte field,
                    // throws out of FileParser. Rows stored before the failure stay in the tables.
                    if (item.Name == "UID")
                    {
                        uint _uid = uint.Parse(item.InnerText);
                        // On a duplicate, break skips the rest of the row and UID stays 0, so the
                        // row is dropped below. Any elements read before the UID are discarded
                        // too.
                        if (Data.ContainsKey(_uid))
                        {
                            CommonLogger.Error("CharactersAttributeData have the same key. ID: " + _uid);
                            break;
                        }
                        tmpData.UID = _uid;
                    }
                    else if (item.Name == "NAME")
                    {
                        tmpData.Name = item.InnerText;
                    }
                    else if (item.Name == "COMMENT")
                    {
                        tmpData.Comment = item.InnerText;
                    }
                    else if (item.Name == "STARS")
                    {
                        // Integer fields are parsed with the current culture, unlike the float
                        // fields, which use the invariant culture.
                        tmpData.Stars = byte.Parse(item.InnerText);
                    }
                    else if (item.Name == "COMPOSE_PROBABILITY")
                    {
                        tmpData.ComposeProb = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "TAG")
                    {
                        tmpData.Tag = byte.Parse(item.InnerText);
                    }
                    else if (item.Name == "TAG_NAME")
                    {
                        tmpData.TagName = item.InnerText;
                    }
                    else if (item.Name == "INDEX")
                    {
                        tmpData.Index = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "GROUP")
                    {
                        tmpData.Group = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "MODEL")
                    {
                        tmpData.Model = item.InnerText;
                    }
                    else if (item.Name == "ABILITY_TYPE")
                    {
                        tmpData.AbilityType = byte.Parse(item.InnerText);
                    }
                    else if (item.Name == "SCALE")
                    {
                        // float.Parse reads the text with the invariant culture's decimal separator.
                        tmpData.Scale = float.Parse(item.InnerText, CultureInfo.InvariantCulture);
                    }
                    else if (item.Name == "ELEMENT")
                    {
                        tmpData.Element = byte.Parse(item.InnerText);
                    }
                    else if (item.Name == "ATK_SPEED")
                    {
                        tmpData.ATKSpeed = float.Parse(item.InnerText, CultureInfo.InvariantCulture);
                    }
                    else if (item.Name == "SPEED")
                    {
                        tmpData.Speed = float.Parse(item.InnerText, CultureInfo.InvariantCulture);
                    }
                    else if (item.Name == "COLLISION_TYPE")
                    {
                        tmpData.CollisionType = byte.Parse(item.InnerText);
                    }
                    else if (item.Name == "SKILL0")
                    {
                        tmpData.Skill0 = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "SKILL1")
                    {
                        tmpData.Skill1 = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "SKILL2")
                    {
                        tmpData.Skill2 = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "SKILL3")
                    {
                        tmpData.Skill3 = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "Skill4")
                    {
                        tmpData.Skill4 = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "ICON_ATLAS")
                    {
                        tmpData.IconAtlas = item.InnerText;
                    }
                    else if (item.Name == "ICON_SPRITE")
                    {
                        tmpData.IconSprite = item.InnerText;
                    }
                    else if (item.Name == "PREFAB_EFFECT")
                    {
                        tmpData.Prefab_Effect = item.InnerText;
                    }
                    else if (item.Name == "WALK_EFFECT")
                    {
                        tmpData.WalkEffect = item.InnerText;
                    }
                    else if (item.Name == "HIT_EFFECT")
                    {
                        tmpData.HitEffect = item.InnerText;
                    }
                    else if (item.Name == "DEATH_EFFECT")
                    {
                        tmpData.DeathEffect = item.InnerText;
                    }
                    else if (item.Name == "ICON_HEIGHT")
                    {
                        tmpData.IconHeight = float.Parse(item.InnerText, CultureInfo.InvariantCulture);
                    }
                    else if (item.Name == "CARH_PRICE")
                    {
                        tmpData.CharPrice = ulong.Parse(item.InnerText);
                    }
                    else if (item.Name == "EVO_CHAR")
                    {
                        tmpData.EvoChar = uint.Parse(item.InnerText);
                    }
                    else if (item.Name == "EVO_ID")
                    {
                        tmpData.EvoID = int.Parse(item.InnerText);
                    }
                }
                // UID 0 means no usable UID: such rows skip the group table, the weight table,
                // Data and the UID list.
                if (tmpData.UID == 0)
                {
                    continue;
                }

                // Example: group 3 with rows UID 305 then 301 first stores 305 and then replaces
                // it with 301. A later 309 leaves 301 in place. Rows with no GROUP element all
                // compete for group 0.
                if (_groupTable.ContainsKey(tmpData.Group) == true)
                {
                    // 如果比較小才替換
                    if (_groupTable[tmpData.Group] > tmpData.UID)
                    {
                        _groupTable.Remove(tmpData.Group);
                        _groupTable.Add(tmpData.Group, tmpData.UID);
                    }
                }
                else
                {
                    _groupTable.Add(tmpData.Group, tmpData.UID);
                }
                
                WeightTable<uint> tmpTable;
                // The first row with a given star level creates that level's weight table.
                if (_starProTable.TryGetValue(tmpData.Stars,out tmpTable) == false)
                {
                    tmpTable = new WeightTable<uint>(0);
                    _starProTable.Add(tmpData.Stars, tmpTable);
                }
                tmpTable.Add(tmpData.UID, tmpData.ComposeProb);              // add uid for weight table
                
                // No duplicate check is needed here, because the UID check above already routed
                // repeated UIDs to the skip for UID 0.
                Data.Add(tmpData.UID, tmpData);

                // This is added last, after every other table, so the list only holds UIDs that
                // made it into Data.
                _charTypeIDs.Add(tmpData.UID);
            }
        }
        
        /// <summary>
        /// Logs every stored UID, in file order, at debug level.
        /// </summary>
        public static void PrintAllCharIDs()
        {
            CommonLogger.Debug("[CharactersAttributeData] whole char_ids: " + CommonUtility.GetArrayString(_charTypeIDs.ToArray()));
        }

        // 回傳一個 Group 的代表性的 unit id (依照 UID 從小到大)
        public static uint GetGroupRepresentChar(int groupIndex)
        {
            // Returns 0 for an unknown group. Rows with UID 0 are never stored, so 0 cannot be a
            // real representative.
            if (_groupTable.ContainsKey(groupIndex))
            {
                return _groupTable[groupIndex];
            }
            else
            {
                // can't find group's value
                return 0;
            }
        }
    }
}
