// Stand-in replacement for the SqlSugar library: the query joining 5 tables.
using System;
using System.Linq.Expressions;

namespace SqlSugar
{
    public class QueryableProvider<T, T2, T3, T4, T5> : QueryableProvider<T>, ISugarQueryable<T, T2, T3, T4, T5>
    {
        internal QueryableProvider(QueryBuilder builder) : base(builder) { }

        public new ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
        public new ISugarQueryable<T, T2, T3, T4, T5> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
        public new ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { base.WhereIF(isWhere, expression); return this; }
        public new ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, string whereString, object parameters = null) { base.WhereIF(isWhere, whereString, parameters); return this; }
        public new ISugarQueryable<T, T2, T3, T4, T5> OrderBy(string orderByFields) { base.OrderBy(orderByFields); return this; }
        public new ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderBy(expression, type); return this; }
        public ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) => isWhere ? Where(expression) : this;
        public ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Builder.AddOrderBy(expression, type); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, T3, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression) => isWhere ? Where(expression) : this;
        public ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Builder.AddOrderBy(expression, type); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, T3, T4, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression) => isWhere ? Where(expression) : this;
        public ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc) { Builder.AddOrderBy(expression, type); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression) => isWhere ? Where(expression) : this;
        public ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc) { Builder.AddOrderBy(expression, type); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression) { Builder.AddGroupBy(expression); return this; }
        public ISugarQueryable<T, T2, T3, T4, T5, T6> InnerJoin<T6>(Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression) { Builder.AddJoin(typeof(T6), joinExpression, "INNER JOIN"); return new QueryableProvider<T, T2, T3, T4, T5, T6>(Builder); }
    }
}
