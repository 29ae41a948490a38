using System.Globalization;
using System.IO;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// Buff table, keyed by UID. *Add values are flat (crit ones per 10000), *Plus values are per
    /// 10000, SPDPlus and ATKSpeed are fractions.
    /// </summary>
    public class BuffsAttributeData : BaseData<int, BuffsAttributeData>
    {
        /// <summary>
        /// The buffs of the AI attack modes follow this ID, one per AITypeEnum value; their
        /// Comment describes the mode.
        /// </summary>
        public const uint AIAttackModeID = 10000040;

        public int UID { get; private set; }
        public string Name { get; private set; }
        public string Comment { get; private set; }

        /// <summary>
        /// Buff type, matched against the types a character is immune to.
        /// </summary>
        public byte Type { get; private set; }

        /// <summary>
        /// Seconds the buff lasts.
        /// </summary>
        public float Duration { get; private set; }

        /// <summary>
        /// Seconds between HP ticks; 0 applies the HP change once on entry.
        /// </summary>
        public float Dot { get; private set; }

        /// <summary>
        /// Above 0, removes the buffs whose Purify has this value.
        /// </summary>
        public int Purify { get; private set; }

        /// <summary>
        /// Buff type the character becomes immune to; 0 for none.
        /// </summary>
        public byte Immunity { get; private set; }

        public bool Daze { get; private set; }
        public bool Invincible { get; private set; }

        public int HPAdd { get; private set; }
        public int HPPlus { get; private set; }
        public int ATKAdd { get; private set; }
        public int ATKPlus { get; private set; }
        public int DEFAdd { get; private set; }
        public int DEFPlus { get; private set; }
        public int CriRateAdd { get; private set; }
        public int CriRatePlus { get; private set; }
        public int CriDmgAdd { get; private set; }
        public int CriDmgPlus { get; private set; }
        public float SPDPlus { get; private set; }
        public float ATKSpeed { get; private set; }

        /// <summary>
        /// Each child of the root is a row; elements carry the property names. Daze and
        /// Invincible are 0 or 1. Rows without a UID, or repeating one, are dropped.
        /// </summary>
        protected override void FileParser(Stream streamData)
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(streamData);

            foreach (XmlNode node in xd.DocumentElement.ChildNodes)
            {
                BuffsAttributeData data = new BuffsAttributeData();
                foreach (XmlNode cnode in node.ChildNodes)
                {
                    string text = cnode.InnerText;
                    switch (cnode.Name)
                    {
                        case "UID":
                            int key = int.Parse(text);
                            if (Data.ContainsKey(key))
                            {
                                CommonLogger.Error("BuffsAttributeData have the same key. ID: " + key);
                                continue;
                            }
                            data.UID = key;
                            break;
                        case "Name": data.Name = text; break;
                        case "Comment": data.Comment = text; break;
                        case "Type": data.Type = byte.Parse(text); break;
                        case "Duration": data.Duration = float.Parse(text, CultureInfo.InvariantCulture); break;
                        case "Dot": data.Dot = float.Parse(text, CultureInfo.InvariantCulture); break;
                        case "Purify": data.Purify = int.Parse(text); break;
                        case "Immunity": data.Immunity = byte.Parse(text); break;
                        case "Daze": data.Daze = int.Parse(text) != 0; break;
                        case "Invincible": data.Invincible = int.Parse(text) != 0; break;
                        case "HPAdd": data.HPAdd = int.Parse(text); break;
                        case "HPPlus": data.HPPlus = int.Parse(text); break;
                        case "ATKAdd": data.ATKAdd = int.Parse(text); break;
                        case "ATKPlus": data.ATKPlus = int.Parse(text); break;
                        case "DEFAdd": data.DEFAdd = int.Parse(text); break;
                        case "DEFPlus": data.DEFPlus = int.Parse(text); break;
                        case "CriRateAdd": data.CriRateAdd = int.Parse(text); break;
                        case "CriRatePlus": data.CriRatePlus = int.Parse(text); break;
                        case "CriDmgAdd": data.CriDmgAdd = int.Parse(text); break;
                        case "CriDmgPlus": data.CriDmgPlus = int.Parse(text); break;
                        case "SPDPlus": data.SPDPlus = float.Parse(text, CultureInfo.InvariantCulture); break;
                        case "ATKSpeed": data.ATKSpeed = float.Parse(text, CultureInfo.InvariantCulture); break;
                    }
                }

                if (data.UID != 0)
                {
                    Data.Add(data.UID, data);
                }
            }
        }
    }
}
