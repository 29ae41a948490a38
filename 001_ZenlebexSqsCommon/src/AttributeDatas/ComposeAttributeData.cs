/*
 * Loads composition recipes from XML and looks them up by their pair of inputs. Each row's Input1
 * and Input2 are packed into one 64-bit key through the UIDUnion overlay. That key indexes the
 * shared Data table, and the first row for a pair is kept. Rows with ComposeType 1 also record,
 * for each Input1, the Input2 values it can pair with, which GetStarCondiction returns.
 */
using Zenlebex.Framework;

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.AttributeDatas
{
    public class ComposeAttributeData : BaseData<ulong, ComposeAttributeData>
    {
        #region private structure
        // UID 分解
        [StructLayout(LayoutKind.Explicit)]
        struct UIDUnion
        {
            /// <summary>
            /// Input1 fills bytes 0 to 3 of UID and Input2 fills bytes 4 to 7. On a little-endian
            /// machine, Input1 = 3 and Input2 = 4 give UID 4·2^32 + 3 = 17179869187. Swapping the
            /// inputs gives a different key.
            /// </summary>
            [FieldOffset(0)]
            public Int32 Input1;

            [FieldOffset(4)]
            public Int32 Input2;

            [FieldOffset(0)]
            public UInt64 UID;
        }

        #endregion

        /// <summary>
        /// A shared scratch value. Every user writes both halves before reading UID, so no half
        /// from an earlier call leaks into the key.
        /// </summary>
        static UIDUnion _tmpUnion;

        #region public property
        public ulong UID
        {
            get;
            private set;
        }

        public int ComposeType
        {
            get;
            private set;
        }

        public int Input1
        {
            get;
            private set;
        }

        public int Input2
        {
            get;
            private set;
        }

        public int Output
        {
            get;
            private set;
        }

        public ulong Money
        {
            get;
            private set;
        }
        #endregion

        #region some data structure for fast get data
        /// <summary>
        /// Maps each Input1 to the Input2 values from ComposeType 1 rows, in file order.
        /// </summary>
        static Dictionary<int, List<int>> _starTable = new Dictionary<int, List<int>>();
        #endregion
        
        // inpute1, input2 (which char star level)
        public static bool TryGetValue(int inpute1, int input2, out ComposeAttributeData compData)
        {
            // The order of the arguments matters: (3, 4) and (4, 3) are different keys.
            _tmpUnion.Input1 = inpute1;
            _tmpUnion.Input2 = input2;
            return Data.TryGetValue(_tmpUnion.UID, out compData);
        }

        // inputStar star level's char can compose which stars of char
        public static bool GetStarCondiction(int inputStar, out List<int> starList)
        {
            // Returns the live list, not a copy. When the star has no ComposeType 1 row, it logs a
            // warning and gives null.
            if (_starTable.ContainsKey(inputStar) && _starTable[inputStar] != null)
            {
                starList = _starTable[inputStar];
                return true;
            }
            CommonLogger.Warn("[ComposeAttributeData.GetStarCondiction] can't find qualify list on input star : " + inputStar);
            starList = null;
            return false;
        }

        protected override void FileParser(Stream streamData)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(streamData);
            XmlNode xRoot = xDoc.DocumentElement;
            foreach (XmlNode _node in xRoot.ChildNodes)
            {
                ComposeAttributeData tmpData = new ComposeAttributeData();
                // Missing elements leave their fields at 0, so a row with no inputs gets key 0.
                foreach (XmlNode item in _node.ChildNodes)
                {
                    if (item.Name == "COMPOSE_TYPE")
                    {
                        tmpData.ComposeType = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "INPUT1")
                    {
                        tmpData.Input1 = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "INPUT2")
                    {
                        tmpData.Input2 = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "OUTPUT")
                    {
                        tmpData.Output = int.Parse(item.InnerText);
                    }
                    else if (item.Name == "MONEY")
                    {
                        tmpData.Money = ulong.Parse(item.InnerText);
                    }
                }
                _tmpUnion.Input1 = tmpData.Input1;
                _tmpUnion.Input2 = tmpData.Input2;
                tmpData.UID = _tmpUnion.UID;

                // for some check
                if (tmpData.ComposeType == 1)
                {
                    // This runs before the duplicate check. A repeated ComposeType 1 pair
                    // therefore appends its Input2 again, even though Data keeps only the first
                    // row.
                    if (!_starTable.ContainsKey(tmpData.Input1))
                    {
                        _starTable.Add(tmpData.Input1, new List<int>());
                    }
                    _starTable[tmpData.Input1].Add(tmpData.Input2);
                }
                                
                // A repeated input pair is logged and skipped.
                if (Data.ContainsKey(tmpData.UID))
                {
                    CommonLogger.Error("[ComposeAttributeData.FileParser] already has unique id. Input1:" + tmpData.Input1 + " Input2:" + tmpData.Input2);
                }
                else
                {
                    Data.Add(tmpData.UID, tmpData);
                }
            }
        }
    }
}
