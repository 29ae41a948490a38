/*
 * Leaf condition that compares one of its owner's attributes, as a proportion, against a threshold
 * read from XML. The first CheckSatisfied after a Reset fetches the player and caches the result.
 * After that the value only moves when EventCenter reports a change for the same owner and
 * attribute type. Reset enables the condition, and enabling is what registers that change
 * listener.
 */
using System;

namespace Zenlebex.Sqs.Common
{
	public class AttributeCompareCondition : BaseCondition
	{
		public enum AttributeType
		{
			HP
		}
		private AttributeType _attrType;
		private float _propotion;
		private ComparisonOperator _operator;

		/// <summary>
		/// Set once the initial lookup has run; later CheckSatisfied calls return the stored state
		/// instead of querying the player again.
		/// </summary>
		private bool _isInit;

		public AttributeCompareCondition(BaseEvent ownEvent):base(ownEvent){
		}

		public override BaseEvent FromXml(System.Xml.XmlNode xml)
		{
			_children = null;

			_attrType = (AttributeType)Enum.Parse(typeof(AttributeType), xml.Attributes["AttributeType"].Value);
			_propotion = float.Parse(xml.Attributes["Proportion"].Value);
			_operator = (ComparisonOperator)Enum.Parse(typeof(ComparisonOperator), xml.Attributes["Operator"].Value);

			// When true, finishing disables this condition through BaseEvent, which deregisters
			// the change listener.
			_disableWhenFinish = bool.Parse(xml.Attributes["DisableWhenFinish"].Value);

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
			// Clearing the cache flag first lets the CheckSatisfied at the end query the player
			// afresh; base.Reset clears IsSatisfied, which can notify the parent.
			_isInit = false;
			base.Reset();
			IsEnable = true;
			CheckSatisfied();
		}

		private void OnAttributeChanged(uint source, AttributeType type, float propotion)
		{
			if (source != _owner)
			{
				return;
			}

			if (type != _attrType)
			{
				return;
			}

			IsSatisfied = Compare(propotion);
		}
		
		private bool CheckAttributeSatisfied()
		{
			var target = EventSystem.Utility.GetPlayer(_owner);
			if (target != null)
			{
				switch (_attrType)
				{
					case AttributeType.HP :
					{
						return Compare(target.HP / target.MaxHP);
					}
				}
				
			}
			
			return false;
		}
		
		/// <summary>
		/// Example: operator LesserOrEqual with Proportion 0.3 gives true for 0.25 and false for
		/// 0.31; Equal compares the floats exactly.
		/// </summary>
		private bool Compare(float propotion)
		{
			switch(_operator)
			{
				case ComparisonOperator.Greater :
				{
					if (propotion > _propotion)
					{
						return true;
					}
					break;
				}
				case ComparisonOperator.GreaterOrEqual :
				{
					if (propotion >= _propotion)
					{
						return true;
					}
					break;
				}
				case ComparisonOperator.Equal :
				{
					if (propotion == _propotion)
					{
						return true;
					}
					break;
				}
				case ComparisonOperator.LesserOrEqual :
				{
					if (propotion <= _propotion)
					{
						return true;
					}
					break;
				}
				case ComparisonOperator.Lesser :
				{
					if (propotion < _propotion)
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
			EventCenter.RegisterAttributeChangedEvent(_attrType, OnAttributeChanged);
		}

		protected override void OnDisable()
		{
			EventCenter.DeregisterAttributeChangedEvent(_attrType, OnAttributeChanged);
		}
	}
}
