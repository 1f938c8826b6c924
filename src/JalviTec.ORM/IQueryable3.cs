using System;
using System.Linq.Expressions;

namespace JalviTec.ORM
{
    /// <summary>
    /// 3 表连接查询的接口定义; lambda 的参数依次为各表
    /// </summary>
    public interface IQueryable<T, T2, T3> : IQueryable<T>
    {
        /// <summary>
        /// 描述: 按第一个表的条件过滤
        /// </summary>
        new IQueryable<T, T2, T3> Where(Expression<Func<T, bool>> expression);

        /// <summary>
        /// 描述: 按各表的条件过滤
        /// </summary>
        IQueryable<T, T2, T3> Where(Expression<Func<T, T2, T3, bool>> expression);

        /// <summary>
        /// 描述: 由各表选出结果
        /// </summary>
        IQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression);

        /// <summary>
        /// 描述: 按各表的字段排序
        /// </summary>
        IQueryable<T, T2, T3> OrderBy(Expression<Func<T, T2, T3, object>> expression);

        /// <summary>
        /// 描述: 内连接下一个表
        /// </summary>
        IQueryable<T, T2, T3, T4> InnerJoin<T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression);

        /// <summary>
        /// 描述: 左连接下一个表
        /// </summary>
        IQueryable<T, T2, T3, T4> LeftJoin<T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression);
    }
}
