using System;
using System.Linq.Expressions;

namespace JalviTec.ORM
{
    /// <summary>
    /// 插入相关的接口定义
    /// </summary>
    public interface IInsertable<T> where T : class
    {
        /// <summary>
        /// 描述:Where条件，只插入满足条件的字段
        /// 使用:context.Insertable~columns(t => new { ItemId = t.MasterDataId, Qty = t.Plant }).Execute()
        /// </summary>
        /// <param name="columnsExpression">需要插入的类型，仅支持字段投影</param>
        IInsertable<T> InsertColumns(Expression<Func<T, object>> columnsExpression);

        /// <summary>
        /// 描述:Where条件，根据Id忽视插入，例如id:追加的时候Id会自动为0
        /// 使用:context.Insertable~IgnoreColumns(t => new { t.MasterDataId }).Execute();
        /// </summary>
        /// <param name="columnsExpression">需要插入的类型</param>
        IInsertable<T> IgnoreColumns(Expression<Func<T, object>> columnsExpression);

        /// <summary>
        /// 描述:执行插入操作
        /// </summary>
        /// <returns>返回影响的行数</returns>
        long Execute();

        /// <summary>
        /// 描述:执行插入操作
        /// </summary>
        /// <returns> 返回自增列的值 </returns>
        int ExecuteReturnIdentity();

        /// <summary>
        ///  描述:执行插入操作
        /// </summary>
        /// <returns></returns>
        int ExecuteCommand();

        /// <summary>
        /// 描述:执行插入操作
        /// </summary>
        /// <returns> 影响行数 </returns>
        bool ExecuteCommandIdentityIntoEntity();
    }
}
