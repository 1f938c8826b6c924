// Stand-in replacement for the SqlSugar library: a condition on one entity put together with And
// and Or; with no part it is true.
using System;
using System.Linq.Expressions;

namespace SqlSugar
{
    public class Expressionable<T> where T : class, new()
    {
        private Expression<Func<T, bool>> expression;

        public Expressionable<T> And(Expression<Func<T, bool>> exp)
        {
            expression = expression == null ? exp : ExpressionCombiner.Combine(expression, exp, Expression.AndAlso);
            return this;
        }

        public Expressionable<T> AndIF(bool isAnd, Expression<Func<T, bool>> exp) => isAnd ? And(exp) : this;

        public Expressionable<T> Or(Expression<Func<T, bool>> exp)
        {
            expression = expression == null ? exp : ExpressionCombiner.Combine(expression, exp, Expression.OrElse);
            return this;
        }

        public Expressionable<T> OrIF(bool isOr, Expression<Func<T, bool>> exp) => isOr ? Or(exp) : this;

        public Expression<Func<T, bool>> ToExpression() => expression ?? (it => true);
    }
}
