// Stand-in replacement for the SqlSugar library: joins two conditions into one lambda over the
// first one's parameters.
using System;
using System.Linq;
using System.Linq.Expressions;

namespace SqlSugar
{
    internal static class ExpressionCombiner
    {
        internal static Expression<TDelegate> Combine<TDelegate>(Expression<TDelegate> left, Expression<TDelegate> right, Func<Expression, Expression, BinaryExpression> join)
        {
            var map = right.Parameters.Select((p, i) => (p, left.Parameters[i])).ToDictionary(x => x.p, x => x.Item2);
            var rightBody = new Rebinder(map).Visit(right.Body);
            return Expression.Lambda<TDelegate>(join(left.Body, rightBody), left.Parameters);
        }

        private class Rebinder : ExpressionVisitor
        {
            private readonly System.Collections.Generic.Dictionary<ParameterExpression, ParameterExpression> map;
            internal Rebinder(System.Collections.Generic.Dictionary<ParameterExpression, ParameterExpression> map) { this.map = map; }
            protected override Expression VisitParameter(ParameterExpression node) => map.TryGetValue(node, out var p) ? p : node;
        }
    }
}
