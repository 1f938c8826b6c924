/*
 * Renders one column comparison for entity T and adds its value as a SQL parameter.
 */
namespace JalviTec.ORM.DapperExtensions
{
    /// <summary>
    /// 属性与值比较: 值以参数传入, null 值比较为 IS [NOT] NULL
    /// </summary>
    public class FieldPredicate<T> : ComparePredicate, IFieldPredicate
        where T : class
    {
        public object Value { get; set; }

        public override string GetSql(IORMContext ormContext, SqlParameters parameters)
        {
            var columnName = GetColumnName(typeof(T), ormContext, PropertyName);
            if (Value == null)
            {
                // No parameter is added here: with Not set this gives (col IS NOT NULL), otherwise
                // (col IS NULL), whatever the operator.
                return string.Format("({0} IS {1}NULL)", columnName, Not ? "NOT " : string.Empty);
            }
            // With PropertyName "Age" and two parameters already present, this gives @Age_2.
            var parameterName = ReflectionHelper.SetParameterName(parameters, PropertyName, Value, "@");
            return string.Format("({0} {1} {2})", columnName, GetOperatorString(), parameterName);
        }
    }
}
