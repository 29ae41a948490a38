/*
 * Marks itself satisfied only when every child's CheckSatisfied returns true, stopping at the
 * first false; an empty child array counts as satisfied.
 */
namespace Zenlebex.Sqs.Common
{
	public class AndCondition : LogicCondition
	{
		public AndCondition(BaseEvent ownEvent):base(ownEvent){
		}

		public override bool CheckSatisfied()
		{
			var satisfy = true;
			for (var i = 0; i < Children.Length; ++i)
			{
				if(!Children[i].CheckSatisfied())
				{
					satisfy = false;

					break;
				}
			}
			
			IsSatisfied = satisfy;
			return IsSatisfied;
		}

	}
}
