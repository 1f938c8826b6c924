using System;
using System.Linq;
using System.Linq.Expressions;
using SqlSugar;

namespace JalviTec.ORM.SqlSugarExs
{
    /// <summary>
    /// Rewrites a join lambda written with SqlJoinInfos (pairs of SqlJoinType and condition) into
    /// the same lambda over SqlSugar's JoinQueryInfos, so SqlSugar builds the joins.
    /// </summary>
    internal static class SqlJoinInfosConverter
    {
        internal static Expression<TDelegate> ToJoinQueryInfos<TDelegate>(LambdaExpression joinExpression)
        {
            if (!(joinExpression.Body is NewExpression body) || body.Type != typeof(SqlJoinInfos))
            {
                throw new ArgumentException("The join expression must construct SqlJoinInfos.", nameof(joinExpression));
            }
            var arguments = body.Arguments.Select((argument, index) =>
                index % 2 == 0
                    ? Expression.Constant(Enum.Parse(typeof(JoinType), Expression.Lambda(argument).Compile().DynamicInvoke().ToString()), typeof(JoinType))
                    : argument).ToList();
            var constructor = typeof(JoinQueryInfos).GetConstructors().First(c => c.GetParameters().Length == arguments.Count);
            return Expression.Lambda<TDelegate>(Expression.New(constructor, arguments), joinExpression.Parameters);
        }
    }
}
