/*
 * Condition base whose Reset only clears IsSatisfied, leaving children and enable state untouched,
 * and whose Remove disables it before base cleanup.
 */
namespace Zenlebex.Sqs.Common
{
	public class BaseCondition : BaseEvent
	{
		public enum ComparisonOperator
		{
			Greater,
			GreaterOrEqual,
			Equal,
			LesserOrEqual,
			Lesser
		}

		public BaseCondition(BaseEvent ownEvent):base(ownEvent){}

		public override void Reset ()
		{
			IsSatisfied = false;
		}

		public override void Remove ()
		{
			if(IsEnable) {
				IsEnable =  false;
			}
			base.Remove ();
		}
	}
}
