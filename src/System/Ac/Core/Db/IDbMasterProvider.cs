/*
 * Declares the provider that returns the master-database connection.
 */
using Ac.Model.System;

namespace Ac.Core.Db
{
    /// <summary>
    /// 母库(保存所有账套信息的库)的连接信息，按系统类型注册
    /// </summary>
    public interface IDbMasterProvider
    {
        DbConnectionModel GetDbConnectionInfo();
    }
}
