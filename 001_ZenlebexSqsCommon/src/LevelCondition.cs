/*
 * Leaf condition comparing its owner's level against a level from XML. Reset enables it, which
 * registers a level-change listener, and the first CheckSatisfied queries the player and caches
 * the answer. Later updates arrive only from EventCenter for the same owner. It never reads
 * DisableWhenFinish, so the default applies and it stops listening once satisfied.
 */
using Zenlebex.Framework.Logging;
using System;

namespace Zenlebex.Sqs.Common
{
	public class LevelCondition : BaseCondition
	{
		int _level;
		ComparisonOperator _operator;
		
		private bool _isInit;
		
		public LevelCondition(BaseEvent ownEvent):base(ownEvent){
		}

		public override BaseEvent FromXml(System.Xml.XmlNode xml)
		{
			_children = null;
			
			_level = int.Parse(xml.Attributes["Level"].Value);
			_operator = (ComparisonOperator)Enum.Parse(typeof(ComparisonOperator), xml.Attributes["Operator"].Value);
			
			return this;
		}
		
		/// <summary>
		/// 根據entity屬性檢查是否符合條件
		/// </summary>
		/// <returns><c>true</c> if satisfy; otherwise, <c>false</c>.</returns>
		public override bool CheckSatisfied()
		{
			if (_isInit)
			{
				return IsSatisfied;
			}
			
			IsSatisfied = CheckAttributeSatisfied();
			_isInit = true;
			
			return IsSatisfied;
		}
		
		public override void Reset()
		{
			// Clearing the flag makes the CheckSatisfied after enabling query the player again
			// rather than keep the earlier answer.
			_isInit = false;
			base.Reset();
			IsEnable = true;
			CheckSatisfied();
		}
		
		private void OnLevelChanged(uint source, int level)
		{
			if (source != Owner)
			{
				return;
			}
			
			IsSatisfied = Compare(level);
		}
		
		/// <summary>
		/// A missing player is logged as an error and counts as unsatisfied.
		/// </summary>
		private bool CheckAttributeSatisfied()
		{
			var target = EventSystem.Utility.GetPlayer(Owner);
			if (target != null)
			{
				return Compare(target.LV);
			}
			CommonLogger.Error("[LevelCondition.CheckAttributeSatisfied]Can't find player!");
			return false;
		}
		
		/// <summary>
		/// Example: with operator GreaterOrEqual and Level 10, levels 10 and 11 give true and 9
		/// gives false.
		/// </summary>
		private bool Compare(int lv)
		{
			switch(_operator)
			{
				case ComparisonOperator.Greater :
				{
					if (lv > _level)
					{
						return true;
					}
					break;
				}
				case ComparisonOperator.GreaterOrEqual :
				{
					if (lv >= _level)
					{
						return true;
					}
					break;
				}
				case ComparisonOperator.Equal :
				{
					if (lv == _level)
					{
						return true;
					}
					break;
				}
				case ComparisonOperator.LesserOrEqual :
				{
					if (lv <= _level)
					{
						return true;
					}
					break;
				}
				case ComparisonOperator.Lesser :
				{
					if (lv < _level)
					{
						return true;
					}
					break;
				}
			}
			
			return false;
		}
		
		protected override void OnEnable()
		{
			EventCenter.RegisterLevelChangedEvent(OnLevelChanged);
		}
		
		protected override void OnDisable()
		{
			EventCenter.DeregisterLevelChangedEvent(OnLevelChanged);
		}
	}
}
