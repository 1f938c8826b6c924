/*
 * Holds a range's two bounds and renders "(column BETWEEN a AND b)", or "NOT BETWEEN" when Not is
 * set. Each bound goes through ReflectionHelper.SetParameterName, and the text it returns is
 * inlined as the placeholder.
 */
namespace JalviTec.ORM.DapperExtensions
{
    public struct BetweenValues
    {
        public object Value1 { get; set; }
        public object Value2 { get; set; }
    }

    public class BetweenPredicate<T> : BasePredicate, IBetweenPredicate
        where T : class
    {
        public override string GetSql(IORMContext ormContext, SqlParameters parameters)
        {
            var columnName = GetColumnName(typeof(T), ormContext, PropertyName);
            // Both calls pass the same PropertyName, so any distinction between the two bound
            // placeholders comes from SetParameterName.
            var betweenValue1 = ReflectionHelper.SetParameterName(parameters, PropertyName, Value.Value1, "@");
            var betweenValue2 = ReflectionHelper.SetParameterName(parameters, PropertyName, Value.Value2, "@");
            return string.Format("({0} {1}BETWEEN {2} AND {3})", columnName, Not ? "NOT " : string.Empty, betweenValue1, betweenValue2);
        }

        public BetweenValues Value { get; set; }

        public bool Not { get; set; }
    }
}
