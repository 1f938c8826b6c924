/*
 * Reads area base info for AreaBaseInfoCache from the database through two stored procedures. One
 * returns every row and the other returns a single row by id. Each method opens its own DbContext
 * and disposes it when it returns, so the provider keeps no state besides the connection string.
 */
using TelriDor.DbConnection;
using System;
using System.Data;

namespace TelriDor.Web.Config.BaseInfoCache.Area
{
    /// <summary>
    /// 地区基础信息缓存数据提供者
    /// </summary>
    public class AreaBaseInfoCacheDataProvider : IBaseInfoCacheDataProvider
    {
        #region 字段

        protected readonly string connectionString;

        #endregion 字段

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        ///
        /// <param name="connectionString">数据库连接字符串</param>
        public AreaBaseInfoCacheDataProvider(string connectionString)
        {
            // The connection string is stored as given and is not checked here.
            this.connectionString = connectionString;
        }

        #endregion 构造函数

        #region 方法

        /// <summary>
        /// 缓存所有基础信息
        /// </summary>
        public object CacheAllBaseInfo()
        {
            using (var dbContext = new DbContext(connectionString, null))
            {
                return dbContext.Select("GP_Cache_AreaBaseInfo", null, null, null, CommandType.StoredProcedure, true);
            }
        }

        /// <summary>
        /// 通过主键ID值与缓存的数据库连接字符串获取该ID对应的实体
        /// </summary>
        ///
        /// <param name="key">主键ID</param>
        ///
        /// <returns>object</returns>
        public object CacheBaseInfo(string key)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // The key is converted before any connection opens. For example, "15" becomes 15,
            // while a non-numeric key throws FormatException and a value outside the Int32 range
            // throws OverflowException.
            parameters.Add("@ARID", Convert.ToInt32(key));

            using (var dbContext = new DbContext(connectionString, null))
            {
                // The result is returned from inside the using block, so the DbContext is disposed
                // after the call completes.
                return dbContext.SelectFirstRow("GP_Cache_AreaBaseInfoById", parameters, null, null, CommandType.StoredProcedure, true);
            }
        }

        #endregion 方法
    }
}
