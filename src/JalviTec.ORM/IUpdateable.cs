using System;
using System.Linq.Expressions;

namespace JalviTec.ORM
{
    /// <summary>
    /// 更新相关的接口定义
    /// </summary>
    /// <typeparam name="T">对应返回类型</typeparam>
    public interface IUpdateable<T> where T : class, new()
    {
        /// <summary>
        /// 描述:忽略的列, 不更新
        /// </summary>
        IUpdateable<T> IgnoreColumns(Expression<Func<T, object>> columnsExpression);

        /// <summary>
        /// 描述:只更新的列
        /// </summary>
        IUpdateable<T> UpdateColumns(Expression<Func<T, object>> columnsExpression);

        /// <summary>
        /// 描述:条件成立时只更新的列
        /// </summary>
        IUpdateable<T> UpdateColumnsIF(bool isUpdateColumns, Expression<Func<T, object>> columnsExpression);

        /// <summary>
        /// 描述:按这些列(代替主键)匹配记录
        /// </summary>
        IUpdateable<T> WhereColumns(Expression<Func<T, object>> keysExpression);

        /// <summary>
        /// 描述:设置列值, 如 t=>t.Qty==t.Qty+1
        /// </summary>
        IUpdateable<T> SetColumns(Expression<Func<T, bool>> keysExpression);

        /// <summary>
        /// 描述:设置列值, 如 t=>new T{ Qty = 1 }
        /// </summary>
        IUpdateable<T> SetColumns(Expression<Func<T, T>> keysExpression);

        /// <summary>
        /// 描述:Where条件，只更新满足条件的记录
        /// </summary>
        IUpdateable<T> Where(Expression<Func<T, bool>> keysExpression);

        /// <summary>
        /// 描述:执行更新操作
        /// </summary>
        /// <returns>返回影响的行数</returns>
        int Execute();
    }
}
