/*
 * Loads base character stats from XML into the shared Data table, keyed by UID. Each row starts
 * from the constructor's defaults and overwrites the fields whose elements are present. A row is
 * stored only if it ends with a non-zero UID.
 */
using System.IO;
using System.Xml;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
	public class CharacterStatusAttributeData : BaseData<uint, CharacterStatusAttributeData>
	{

		/// <summary>
		/// Crit values are stored as ratios of 10000, so a CriRate of 500 becomes 0.05. HP, ATK and
		/// DEF keep the file's integers unchanged.
		/// </summary>
		const float _PersentUnit = 10000;
		#region property
		public uint UID
		{
			get;
			private set;
		}

        public int HP
        {
            get;
            private set;
        }

        public int ATK
        {
            get;
            private set;
        }
        public int DEF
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

        public int PatternID
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// These defaults are kept by any field whose element is missing from a row.
        /// </summary>
        public CharacterStatusAttributeData()
        {
            HP = 100;
            ATK = 15;
            DEF = 5;
            CriRate = 0.05f;
            CriDamage = 1f;
            PatternID = 1;
        }

        protected override void FileParser(Stream streamData)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(streamData);
            XmlNode xRoot = xDoc.DocumentElement;
            
            foreach (XmlNode _node in xRoot.ChildNodes)
            {
                CharacterStatusAttributeData tmpData = new CharacterStatusAttributeData();
                foreach (XmlNode item in _node.ChildNodes)
                {
                    if (item.Name == "UID")
                    {
                        uint _uid = uint.Parse(item.InnerText);
                        // A duplicate leaves UID at 0, so the check after the loop drops the whole
                        // row and the first row with that UID stays.
                        if (Data.ContainsKey(_uid))
                        {
                            CommonLogger.Error("CharactersStatusData have the same key. ID: " + _uid);
                        }
                        else
                        {
                            tmpData.UID = _uid;
                        }
                    }
                    else if (item.Name == "Hp")
                    {
                        tmpData.HP = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "Atk")
                    {
                        tmpData.ATK = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "Def")
                    {
                        tmpData.DEF = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "CriRate")
                    {
                        // Dividing an int by the float constant gives a float result, so 1500
                        // yields 0.15 instead of truncating to 0.
                        tmpData.CriRate = int.Parse(item.InnerText) / _PersentUnit;
                    }
                    else if (item.Name == "CriDmg")
                    {
                        tmpData.CriDamage = int.Parse(item.InnerText) / _PersentUnit;
                    }
                    else if (item.Name == "PatID")
                    {
                        tmpData.PatternID = int.Parse(item.InnerText);
                    }
                }
                // Zero marks a row with no UID element, a duplicate, or a UID written as 0, and
                // none of these are stored.
                if (tmpData.UID != 0)
                {
                    Data.Add(tmpData.UID, tmpData);
                }
            }
        }
	}
}
