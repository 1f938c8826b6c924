// Stand-in replacement for the SqlSugar library: a condition on two joined entities put together
// with And and Or; with no part it is true.
using System;
using System.Linq.Expressions;

namespace SqlSugar
{
    public class Expressionable<T, T2> where T : class, new() where T2 : class, new()
    {
        private Expression<Func<T, T2, bool>> expression;

        public Expressionable<T, T2> And(Expression<Func<T, T2, bool>> exp)
        {
            expression = expression == null ? exp : ExpressionCombiner.Combine(expression, exp, Expression.AndAlso);
            return this;
        }

        public Expressionable<T, T2> AndIF(bool isAnd, Expression<Func<T, T2, bool>> exp) => isAnd ? And(exp) : this;

        public Expressionable<T, T2> Or(Expression<Func<T, T2, bool>> exp)
        {
            expression = expression == null ? exp : ExpressionCombiner.Combine(expression, exp, Expression.OrElse);
            return this;
        }

        public Expressionable<T, T2> OrIF(bool isOr, Expression<Func<T, T2, bool>> exp) => isOr ? Or(exp) : this;

        public Expression<Func<T, T2, bool>> ToExpression() => expression ?? ((a, b) => true);
    }
}
