// Stand-in replacement for the SqlSugar library: the query joining 2 tables.
using System;
using System.Linq.Expressions;

namespace SqlSugar
{
    /// <summary>
    /// This class has no two-table Having or OrderByIF. Those calls reach the one-table base, see
    /// only the first table and return the one-table interface, while SqlSugar's two-table query
    /// takes both tables there.
    /// </summary>
    public class QueryableProvider<T, T2> : QueryableProvider<T>, ISugarQueryable<T, T2>
    {
        internal QueryableProvider(QueryBuilder builder) : base(builder) { }

        public new ISugarQueryable<T, T2> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
        public new ISugarQueryable<T, T2> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
        public new ISugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { base.WhereIF(isWhere, expression); return this; }
        public new ISugarQueryable<T, T2> WhereIF(bool isWhere, string whereString, object parameters = null) { base.WhereIF(isWhere, whereString, parameters); return this; }
        public new ISugarQueryable<T, T2> OrderBy(string orderByFields) { base.OrderBy(orderByFields); return this; }
        public new ISugarQueryable<T, T2> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderBy(expression, type); return this; }
        public ISugarQueryable<T, T2> Where(Expression<Func<T, T2, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) => isWhere ? Where(expression) : this;
        public ISugarQueryable<T, T2> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Builder.AddOrderBy(expression, type); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2> GroupBy(Expression<Func<T, T2, object>> expression) { Builder.AddGroupBy(expression); return this; }
        public ISugarQueryable<T, T2, T3> InnerJoin<T3>(Expression<Func<T, T2, T3, bool>> joinExpression) { Builder.AddJoin(typeof(T3), joinExpression, "INNER JOIN"); return new QueryableProvider<T, T2, T3>(Builder); }
        public ISugarQueryable<T, T2, T3> InnerJoin<T3>(ISugarQueryable<T3> joinQueryable, Expression<Func<T, T2, T3, bool>> joinExpression)
        {
            var joined = ((QueryableProvider<T3>)joinQueryable).Builder;
            Builder.Parameters.AddRange(joined.Parameters);
            Builder.AddJoin(typeof(T3), joinExpression, "INNER JOIN", joined.ToDerivedSql());
            return new QueryableProvider<T, T2, T3>(Builder);
        }
        public ISugarQueryable<T, T2, T3> LeftJoin<T3>(Expression<Func<T, T2, T3, bool>> joinExpression) { Builder.AddJoin(typeof(T3), joinExpression, "LEFT JOIN"); return new QueryableProvider<T, T2, T3>(Builder); }
    }
}
