using System;
using System.Linq.Expressions;

namespace JalviTec.ORM
{
    /// <summary>
    /// 删除相关的接口定义
    /// </summary>
    /// <typeparam name="T">对应返回类型</typeparam>
    public interface IDeleteable<T> where T : class
    {
        /// <summary>
        /// 描述:Where条件，只删除满足条件的记录
        /// 使用:context.Deleteable~Where(t=>t.Need==false).Execute()
        /// </summary>
        /// <param name="keysExpression">需要判断的条件</param>
        /// <returns></returns>
        IDeleteable<T> Where(Expression<Func<T, bool>> keysExpression);

        /// <summary>
        /// 描述:执行删除操作
        /// </summary>
        /// <returns>返回影响的行数</returns>
        long Execute();
    }
}
