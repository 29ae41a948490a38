/*
 * Logical OR over the child conditions: CheckSatisfied stops at the first satisfied child, stores
 * the result in IsSatisfied and returns it, and having no children yields false.
 */
namespace Zenlebex.Sqs.Common
{
    public class OrCondition : LogicCondition
    {
        public OrCondition(BaseEvent ownEvent) : base(ownEvent) { }

        public override bool CheckSatisfied()
        {
            bool selfSatisfied = false;

            for (int i = 0; i < Children.Length; i++)
            {
                if (Children[i].CheckSatisfied())
                {
                    selfSatisfied = true;
                    break;
                }
            }

            IsSatisfied = selfSatisfied;
            return IsSatisfied;
        }
    }
}
