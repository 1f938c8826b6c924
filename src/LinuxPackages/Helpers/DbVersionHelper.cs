/*
 * Checks that the main database's recorded version matches the version the program expects. It
 * reads a table name and a column name from configuration, selects that column, and compares the
 * first row's value after cutting it at the first hyphen. A match returns true, and every other
 * outcome, including exceptions, returns false with a message in errorMsg and a step log entry.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using LinuxPackages.Models;

namespace LinuxPackages.Helpers
{
    public static class DbVersionHelper
    {
        #region 对外方法
        /// <summary>
        /// 校验数据库
        /// </summary>
        /// <param name="connEntity">连接实体</param>
        /// <param name="mainDbName">主库名称</param>
        /// <param name="targetEdition">目标版本号</param>
        /// <param name="errorMsg">失败时的错误信息</param>
        public static bool CheckVersionNumber(ConnectionEntity connEntity, string mainDbName, string targetEdition, out string errorMsg)
        {
            errorMsg = string.Empty;


            try
            {
                // Connects directly to mainDbName instead of master, because the version table
                // lives in that database.
                var connStr = $"Server={connEntity.DBServer};User ID={connEntity.DBUserName};Password={connEntity.DBPassword};Database={mainDbName};TrustServerCertificate=True;";

                using var mainConn = new SqlConnection(connStr);
                mainConn.Open();

                // 从配置文件读取版本表和字段
                var versionTable = ConfigHelper.GetConfigValue("VersionConfig/VersionCheckTable", "FMD_S3Info");
                var versionField = ConfigHelper.GetConfigValue("VersionConfig/VersionCheckField", "ver");
                // Both configured names are bracket-escaped the same way as database names, so
                // each stays one identifier under the dbo schema.
                var verSql = $"SELECT [{versionField.Replace("]", "]]")}] FROM dbo.[{versionTable.Replace("]", "]]")}]";

                using var verCmd = new SqlCommand(verSql, mainConn);              
                
                using var adapter = new SqlDataAdapter(verCmd);
                var ds = new DataSet();
                adapter.Fill(ds);                

                // No rows means no version is recorded, and that counts as a failure rather than a
                // match.
                if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    errorMsg = $"主库[{mainDbName}]的{versionTable}表无版本数据";
                    LogHelper.WriteStepLog("版本校验", "失败", errorMsg);
                    return false;
                }

                // Only the first row is used. A NULL value reads as an empty string and then fails
                // to match any non-empty target.
                var dbVer = ds.Tables[0].Rows[0][versionField].ToString().Trim();

                if (dbVer.Contains("-"))
                {
                    // Everything from the first hyphen on is dropped, for example 5.2-beta becomes
                    // 5.2.
                    dbVer = dbVer.Split('-')[0];
                }

                // 执行：比较程序版本 ↔ 数据库版本
                if (!dbVer.Equals(targetEdition, StringComparison.OrdinalIgnoreCase))
                {
                    errorMsg = $"现有主库版本 {dbVer}，程序版本 {targetEdition}，版本不匹配";
                    LogHelper.WriteStepLog("版本校验", "失败", errorMsg);
                    return false;
                }

                LogHelper.WriteStepLog("版本校验", "成功", $"主库[{mainDbName}]版本{dbVer}匹配程序版本{targetEdition}");
                return true;
            }
            catch (Exception ex)
            {
                // ex.ToString includes the stack trace, so the logged message is longer than
                // ex.Message.
                errorMsg = $"检查版本错误："+ex.ToString();
                LogHelper.WriteStepLog("版本校验", "异常", errorMsg);
                return false;
            }
        }
        #endregion
    }

}
