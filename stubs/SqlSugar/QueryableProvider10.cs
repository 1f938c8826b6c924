// Stand-in replacement for the SqlSugar library: the query joining 10 tables.
using System;
using System.Linq.Expressions;

namespace SqlSugar
{
    /// <summary>
    /// Unlike SqlSugar's ten-table query, only Where, Distinct and Select keep the ten-table type
    /// here. Ordering, grouping and the IF methods come from the one-table base class, take a
    /// lambda over the first table only, and return the one-table interface.
    /// </summary>
    public class QueryableProvider<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> : QueryableProvider<T>, ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>
    {
        internal QueryableProvider(QueryBuilder builder) : base(builder) { }

        public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
        public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
        public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Distinct() { base.Distinct(); return this; }
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression) => Project<TResult>(expression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression) => Project<TResult>(expression);
    }
}
