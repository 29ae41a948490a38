/*
 * Loads level definitions from an XML stream into the shared Data table, keyed by level index, and
 * sorts each stored level into one of three static ID lists by game mode. FileParser reads every
 * child of the root as one level row. Scalar fields come from exactly named tags, while
 * MobCharIDs, SceneIndexs and RecommendItems grow for any tag whose name contains the matching
 * text. After a row is stored, GameMode 1 with a positive LevelType goes to the PVE list, GameMode
 * 3 to the InfChl list and GameMode 4 to the world boss list. The static query methods read only
 * those lists and Data, so they reflect only what parsing has added.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

using System.Xml;

using Zenlebex.Framework.Logging;
using Zenlebex.Framework;


namespace Zenlebex.Sqs.Common.AttributeDatas 
{
    public class LevelModeAttributeData : BaseData<int, LevelModeAttributeData>
    {
		public static readonly int	MAX_WAVE = 15;
		
        public int LevelIndex { get; private set; }

        public int NeedLevel { get; private set; }

		public int LevelType { get; private set; }

		public string LevelIcon { get; private set; }

		public string LevelName { get; private set; }

		public string LevelProgress { get; private set; }
		
        public List<string> MobCharIDs { get; private set; }
		
		public byte GameMode { get; private set; }

		public byte Resurrection { get; private set; }
		
        public int TimeLimit { get; private set; }
		
        public int NeedEvent { get; private set; }
        
        public int ClearEvent { get; private set; }
		
        public List<string> SceneIndexs { get; private set; }
		
        public int CostXXX { get; private set; }
		
        public int LootTypeID { get; private set; }
        
        public int LootNum { get; private set; }
		
        public List<string> RecommendItems { get; private set; }
		
		public uint LoadingPic { get; private set; }

		private static List<int>	_allPveLevelIDs		= new List<int>();
		private static List<int>	_allInfChlLevelIDs	= new List<int>();
		private static List<int>	_allWorldBossIDs		= new List<int>();

		protected override void FileParser(Stream streamData)
		{
		    XmlDocument xmlDoc = new XmlDocument();
		    xmlDoc.Load(streamData);
			XmlNode rootNode = xmlDoc.DocumentElement;

			foreach (XmlNode node in rootNode.ChildNodes)
			{
				LevelModeAttributeData data = new LevelModeAttributeData();

				// The lists are created per row before its tags are read, so repeated tags can
				// append in document order. A row without such tags still exposes empty lists
				// rather than null.
				data.MobCharIDs = new List<string>();
				data.SceneIndexs = new List<string>();
                data.RecommendItems = new List<string>();

                foreach (XmlNode subNode in node.ChildNodes)
				{
					if (subNode.Name == "LEVEL_INDEX")
					{
						int levelIndex = int.Parse(subNode.InnerText);
						if (BaseData<int, LevelModeAttributeData>.Data.ContainsKey(levelIndex))
						{
							CommonLogger.Error("LevelModeAttributeData have the same key. levelIndex: " + levelIndex);
							// A negative LevelIndex makes the row be skipped after its fields are read.
							data.LevelIndex = -1;
							continue;
						}
						
						data.LevelIndex = levelIndex;
					}
					else if (subNode.Name == "NEED_LEVEL")
					{
						data.NeedLevel = int.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "LEVEL_TYPE")
					{
						data.LevelType = int.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "LEVEL_NAME") 
					{
						data.LevelName = subNode.InnerText;
					}
					else if (subNode.Name == "LEVEL_PROGRESS") 
					{
						data.LevelProgress = subNode.InnerText;
					}
					else if (subNode.Name.Contains("CHARACTER_ID"))
					{
						// Matching uses Contains rather than equality, so every tag with
						// CHARACTER_ID anywhere in its name is appended here in document order.
						// SCENE_INDEX and RECOMMEND_ITEM below work the same way, and GAME_MODE
						// and LOADING_ID also match by Contains.
						data.MobCharIDs.Add(subNode.InnerText);
					}
					else if (subNode.Name.Contains("GAME_MODE"))
					{
						data.GameMode = byte.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "RESURRECTION")
					{
						data.Resurrection = byte.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "TIME_LIMIT")
					{
						data.TimeLimit = int.Parse(subNode.InnerText);
					}
					else if(subNode.Name == "NEED_EVENT")
					{
						data.NeedEvent = int.Parse(subNode.InnerText);
					}
					else if(subNode.Name == "CLEAR_EVENT")
					{
						data.ClearEvent = int.Parse(subNode.InnerText);
					}
					else if(subNode.Name.Contains("SCENE_INDEX"))
					{
						data.SceneIndexs.Add(subNode.InnerText);
					}
					else if (subNode.Name == "COST_XXX")
					{
						data.CostXXX = int.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "LOOT_ID")
					{
						data.LootTypeID = int.Parse(subNode.InnerText);
					}
					else if (subNode.Name == "LOOT_NUM")
					{
						data.LootNum = int.Parse(subNode.InnerText);
					}
					else if (subNode.Name.Contains("RECOMMEND_ITEM"))
					{
						data.RecommendItems.Add(subNode.InnerText);
					}
					else if (subNode.Name.Contains("LOADING_ID"))
					{
						data.LoadingPic = uint.Parse(subNode.InnerText);
					}
				}

				// Unlike the other tables, a row with no LEVEL_INDEX keeps index 0 and is stored
				// under key 0. Only the duplicate marker -1, or a negative index in the file,
				// skips the row.
				if (data.LevelIndex < 0)
					continue;

				BaseData<int, LevelModeAttributeData>.Data.Add(data.LevelIndex, data);

				// GameMode 1 rows with LevelType 0 or below are stored in Data but join none of
				// the three lists. For example, a row with GameMode 1 and LevelType 0 is found by
				// GetLevelModeAttribute, yet BePveLevelID returns false for it.
				if (data.GameMode == 1
					&& data.LevelType > 0)
				{
					_allPveLevelIDs.Add(data.LevelIndex);
				}
				else if (data.GameMode == 3)
				{
					_allInfChlLevelIDs.Add(data.LevelIndex);
				}
				else if (data.GameMode == 4)
				{
					_allWorldBossIDs.Add(data.LevelIndex);
				}
			}
		}

		// 是否PVE关卡ID
		public static bool BePveLevelID(int levelID)
		{
			// IndexOf scans the list linearly, so each call costs time proportional to the number
			// of PVE levels.
			if (_allPveLevelIDs.IndexOf(levelID) < 0)
			{
				return false;
			}

			return true;
		}

		public static bool BeInfChlLevelID(int levelID)
		{
			if (_allInfChlLevelIDs.IndexOf(levelID) < 0)
			{
				return false;
			}

			return true;
		}

		public static bool BeWorldBossLevelID(int levelID)
		{
			if (_allWorldBossIDs.IndexOf(levelID) < 0)
			{
				return false;
			}

			return true;
		}

		// 统计Pve关卡ID数量
		public static int CountPveLevelIDs()
		{
			return _allPveLevelIDs.Count;
		}

		public static int CountInfChlLevelIDs()
		{
			return _allInfChlLevelIDs.Count;
		}

		// 获取所有Pve关卡ID
		public static List<int>.Enumerator GetAllPveLevelIDs()
		{
			// Returns a struct enumerator over the live list. Callers must call MoveNext before
			// reading Current, and adding levels afterwards makes further MoveNext calls throw.
			return _allPveLevelIDs.GetEnumerator();
		}

		public static List<int>.Enumerator GetAllInfChlLevelIDs()
		{
			return _allInfChlLevelIDs.GetEnumerator();
		}

		public static List<int> GetAllWorldBossLevelIDs()
		{
			// Returns the stored list itself rather than a copy, so any change a caller makes
			// alters the world boss set seen by later calls.
			return _allWorldBossIDs;
		}
		
		public static bool TryGetValue(int levelID, out LevelModeAttributeData data)
		{
			data = null;
			return Data.TryGetValue( levelID, out data );
		}

		public static LevelModeAttributeData GetLevelModeAttribute(int levelID)
		{
			// Returns null for an unknown levelID; TryGetValue above reports the same lookup as a
			// bool.
			LevelModeAttributeData data = null;
			Data.TryGetValue( levelID, out data );
			return data;
		}

    }
}
