using JalviTec.ORM;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// 数据上下文接口(DbContext、SqlSugarContext), 由IDbContextFactory创建
    /// </summary>
    public interface IDbContext : IORMContext
    {
    }
}
