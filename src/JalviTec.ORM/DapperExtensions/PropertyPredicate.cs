/*
 * Renders a comparison between two columns, possibly of different entity types, as "(col1 op
 * col2)". Each property is mapped through GetColumnName for its own type, and no parameters are
 * added.
 */
namespace JalviTec.ORM.DapperExtensions
{
    public class PropertyPredicate<T,T2>: ComparePredicate, IPropertyPredicate
        where T: class
        where T2 : class
    {
        public string PropertyName2 { get; set; }

        public override string GetSql(IORMContext ormContext, SqlParameters parameters)
        {
            var columnName= GetColumnName(typeof(T),ormContext, PropertyName);

            var columnName2 = GetColumnName(typeof(T2), ormContext, PropertyName2);

        
            return string.Format("({0} {1} {2})", columnName, GetOperatorString(), columnName2);
        }
    }
}
