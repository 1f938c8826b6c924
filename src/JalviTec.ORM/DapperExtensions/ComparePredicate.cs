/*
 * Maps Operator to its SQL comparison text. When Not is set, it returns the opposite operator, for
 * example Gt becomes <=, instead of wrapping the predicate in NOT.
 */
namespace JalviTec.ORM.DapperExtensions
{
    public abstract class ComparePredicate : BasePredicate
    {
        public Operator Operator { get; set; }
        public bool Not { get; set; }
        public virtual string GetOperatorString()
        {
            switch (Operator)
            {
                case Operator.Gt:
                    return Not ? "<=" : ">";
                case Operator.Ge:
                    return Not ? "<" : ">=";
                case Operator.Lt:
                    return Not ? ">=" : "<";
                case Operator.Le:
                    return Not ? ">" : "<=";
                case Operator.Like:
                    return Not ? "NOT LIKE" : "LIKE";
                // Any operator not listed above renders as =, or as <> when Not is set.
                default:
                    return Not ? "<>" : "=";
            }
        }
    }
}
