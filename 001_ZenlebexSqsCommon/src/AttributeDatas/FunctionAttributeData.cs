/*
 * Reads function bonus records from XML into Data, keyed by a positive integer ID. The Type tag is
 * turned into a FunctionTypes value by enum parsing, and the bonus tags are read as integers. A
 * record is stored only if it ends with an ID above 0, so records with a missing, zero, negative
 * or duplicate ID are dropped.
 */
using System.IO;
using System.Xml;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    /// <summary>
    /// 功能增益
    /// </summary>
    public class FunctionAttributeData : BaseData<int, FunctionAttributeData>
    {
        /// <summary>
        /// None is -1 and the remaining members count up from 0, so Character is 0 and
        /// PerfectUpgrade is 12.
        /// </summary>
        public enum FunctionTypes
        {
            None = -1,
            Character,
            Weapon,
            Armor,
            Necklace,
            Ring,
            Normal,
            EvolutionMaterial,
            SpecialItem,
            Gashapon,
            PVELevelExp,
            PVELevelMoney,
            UpgradeExp,
            PerfectUpgrade,
        }

        /// <summary>
        /// 数据Index
        /// </summary>
        public int ID { get; private set; }
        /// <summary>
        /// 类型
        /// </summary>
        public FunctionTypes Type;
        /// <summary>
        /// 携带携行增益
        /// </summary>
        public int WeightBonus { get; private set; }
        /// <summary>
        /// 等级经验增益
        /// </summary>
        public int LevelExpBonus { get; private set; }
        /// <summary>
        /// 等级金钱增益
        /// </summary>
        public int LevelGoldBonus { get; private set; }
        /// <summary>
        /// 额外经验增益
        /// </summary>
        public int PlusExpBonus { get; private set; }
        /// <summary>
        /// 类型1增益
        /// </summary>
        public int ParameterBonus { get; private set; }

        protected override void FileParser(Stream streamData)
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(streamData);
            XmlNode root = xd.DocumentElement;

            foreach (XmlNode node in root.ChildNodes)
            {
                FunctionAttributeData data = new FunctionAttributeData();

                foreach (XmlNode cnode in node.ChildNodes)
                {
                    if (cnode.Name == "ID")
                    {
                        int key = int.Parse(cnode.InnerText);
                        if (Data.ContainsKey(key))
                        {
                            // The duplicate is only logged here. ID stays 0, the remaining tags
                            // are still read, and the record is then dropped by the ID > 0 check.
                            CommonLogger.Error("ScheduleDataAttributeData have the same key. UID: " + key);
                        }
                        else
                        {
                            data.ID = key;
                        }
                    }
                    else if (cnode.Name == "Type")
                    {
                        // Enum.Parse matches member names case-sensitively and also accepts
                        // numeric text. Text that matches neither throws and stops the load.
                        data.Type = (FunctionTypes)System.Enum.Parse(typeof(FunctionTypes), cnode.InnerText);
                    }
                    else if (cnode.Name == "WrightBonus")
                    {
                        data.WeightBonus = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "LevelExpBonus")
                    {
                        data.LevelExpBonus = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "LevelGoldBonus")
                    {
                        data.LevelGoldBonus = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "PlusExpBonus")
                    {
                        data.PlusExpBonus = int.Parse(cnode.InnerText);
                    }
                    else if (cnode.Name == "Parameter1Bonus")
                    {
                        data.ParameterBonus = int.Parse(cnode.InnerText);
                    }
                }

                // Only IDs above 0 are stored. Zero, negative, missing and duplicate IDs are all
                // left out here.
                if (data.ID > 0)
                {
                    Data.Add(data.ID, data);
                }
            }
        }
    }
}
