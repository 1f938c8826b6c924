using System;
using System.Linq.Expressions;

namespace JalviTec.ORM
{
    /// <summary>
    /// 7 表连接查询的接口定义; lambda 的参数依次为各表
    /// </summary>
    public interface IQueryable<T, T2, T3, T4, T5, T6, T7> : IQueryable<T>
    {
        /// <summary>
        /// 描述: 按第一个表的条件过滤
        /// </summary>
        new IQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, bool>> expression);

        /// <summary>
        /// 描述: 按各表的条件过滤
        /// </summary>
        IQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);

        /// <summary>
        /// 描述: 由各表选出结果
        /// </summary>
        IQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression);
    }
}
