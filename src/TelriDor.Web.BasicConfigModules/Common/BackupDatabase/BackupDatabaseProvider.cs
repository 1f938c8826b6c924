/*
 * Reports whether the web server and the SQL Server instance run on different machines. It
 * compares the ComputerName environment variable with SERVERPROPERTY('MachineName') as returned by
 * a query on a fresh database context.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using JalviTec.Standard;
namespace TelriDor.Web.BasicConfigModules.Common.BackupDatabase
{
    public class BackupDatabaseProvider
    {
        /// <summary>
        /// 当前服务器是否与数据库实例不在同一台机器
        /// </summary>
        /// <returns></returns>
        public static bool IsWebHostSepre()
        {
            string pcName = Environment.GetEnvironmentVariable("ComputerName");
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                #region instance info

                string serverIpSql = $"select  SERVERPROPERTY('MachineName') as machinename";
                string instanceMachineName = Convert.ToString(db.QueryFirstOrDefault(serverIpSql).machinename);

                #endregion
                // The string comparison is ordinal and case-sensitive, so names that differ only
                // in letter case count as different machines. A missing environment variable gives
                // null, which differs from any non-null name and therefore returns true.
                if (pcName != instanceMachineName)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
