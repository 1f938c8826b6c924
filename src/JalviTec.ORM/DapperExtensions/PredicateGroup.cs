/*
 * Combines child predicates into one parenthesised expression joined by AND or OR. The same
 * SqlParameters is passed to every child, so their parameters accumulate in one collection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JalviTec.ORM.DapperExtensions
{
    public class PredicateGroup: IPredicateGroup
    {
        public GroupOperator Operator { get; set; }

        public IList<IPredicate> Predicates { get; set; }

        private string EmptyExpression { get { return "1=1"; } }

        public string GetSql(IORMContext sqlGenerator, SqlParameters parameters)
        {
            string seperator = Operator == GroupOperator.And ? " AND " : " OR ";

            // A separator is added only once the builder holds text, so an empty first child adds
            // nothing. An empty Predicates list renders as "(1=1)", which matches every row.
            var result = Predicates.Aggregate(new StringBuilder(), (sb, p) => (sb.Length == 0 ? sb : sb.Append(seperator)).Append(p.GetSql(sqlGenerator, parameters)),
                sb =>
                {
                    var str = sb.ToString();
                    return str.Length == 0 ? EmptyExpression : str;
                });


            return $"({result})";
        }
    }
}
