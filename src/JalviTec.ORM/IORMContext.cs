using System.Data;

namespace JalviTec.ORM
{
    /// <summary>
    /// 数据库操作类接口定义
    /// </summary>
    public interface IORMContext : IDbConnection
    {
        /// <summary>
        /// 数据库操作配置信息
        /// </summary>
        IORMContextConfiguration Configuration { get; set; }
        /// <summary>
        /// 事务
        /// </summary>
        IDbTransaction Transaction { get; }

        /// <summary>
        /// 是否已经开启事务，以供在数据库业务中临时判断
        /// </summary>
        /// <returns></returns>
        bool HasBeginTransaction();

        /// <summary>
        /// 事务回滚
        /// </summary>
        void Rollback();

        /// <summary>
        /// 事务提交
        /// </summary>
        void Commit();

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        string ConnectionString { get; }
    }
}
