/*
 * Holds the log settings read from application configuration and the helpers that use them. These
 * include the switch LoggerManager checks, the separate-connection option, and the LogSessionVar
 * list. That list controls which session values are captured per entry and which extra columns the
 * SQL inserts carry. RereshLogConfig must run before these settings take effect; until then
 * IsWriteFxLog is false and every batch is dropped. Session capture and column building parse the
 * same setting in the same order, which keeps parameters and columns aligned.
 */
namespace TelriDor.Web.Logger
{
    using Galbenia.Web;
    using ApplicationConfig = global::Galbenia.Web.ApplicationConfig;
    using global::TelriDor.DbConnection;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Web;

    public class LogWriteHelper
    {
        /// <summary>
        /// Checked by LoggerManager before each batch; false discards the whole batch.
        /// </summary>
        public static bool IsWriteFxLog;
        /// <summary>
        /// A comma-separated list whose items are either "Name" or "Column=SessionKey".
        /// </summary>
        static string logSessionVar;
        static bool LogSeparate;
        static string LogSeparateConn;
        /// <summary>
        /// 刷新配置参数
        /// </summary>
        public static void RereshLogConfig()
        {
            IsWriteFxLog = ApplicationConfig.GalbeniaConfig.GetConfig<Boolean>("SysConfig.LogConfig.FxLog", false);
            LogSeparate = ApplicationConfig.GalbeniaConfig.GetConfig<Boolean>("SysConfig.LogConfig.Separate", false);
            LogSeparateConn = ApplicationConfig.GalbeniaConfig.GetConfig("SysConfig.LogConfig.SeparateConnection", "");
            logSessionVar = ApplicationConfig.GalbeniaConfig.GetConfig("SysConfig.LogConfig.LogSessionVar", "");
        }
        
        /// <summary>
        /// 获取扩展列---Session中变量
        /// </summary>
        /// <param name="colummAppend"></param>
        /// <param name="paramsAppend"></param>
        internal static void AppendStringBuilder(out string colummAppend, out string paramsAppend)
        {
            colummAppend = string.Empty;
            paramsAppend = string.Empty;
            StringBuilder sbColumm = new StringBuilder();
            StringBuilder sbInsert = new StringBuilder();
            // Only the part before '=' matters for the SQL. For example, "UserId=LoginUserId,
            // Dept" yields ",UserId,Dept" and ",@UserId,@Dept".
            if (string.IsNullOrEmpty(logSessionVar)) return;
            string[] items = logSessionVar.Split(',');
            if (items.Length == 0) return;
            int length = items.Length;
            for (int i = 0; i < length; i++)
            {
                string temp = items[i].Trim(), columnName, value;
                string[] result = temp.Split('=');
                if (result.Length == 1)
                {
                    columnName = temp;
                }
                else
                {
                    columnName = result[0].Trim();
                    value = result[1].Trim();
                }
                sbColumm.AppendFormat(",{0}", columnName);
                sbInsert.AppendFormat(",@{0}", columnName);

            }
            colummAppend = sbColumm.ToString();
            paramsAppend = sbInsert.ToString();
        }  
        /// <summary>
        /// 获取Session中变量
        /// </summary>
        internal static IDictionary<string, object> GetSessionData()
        {
            HttpContext httpContext = HttpContext.Current;
            IDictionary<string, object> result = new Dictionary<string, object>();
            // Without an HTTP context, a session or a setting, the result is an empty dictionary
            // and no session columns are filled.
            if (httpContext == null||httpContext.Session==null)
                return result;
            if (string.IsNullOrEmpty(logSessionVar)) return result;
            string[] items = logSessionVar.Split(',');
            if (items.Length == 0) return result;
            int length = items.Length;
            for (int i = 0; i < length; i++)
            {
                string temp = items[i].Trim(), columnName, value;
                string[] strResult = temp.Split('=');
                // A bare item uses its name as both column and session key, while "a=b" stores
                // Session["b"] under key a. A repeated column name makes Add throw
                // ArgumentException to the caller.
                if (strResult.Length == 1)
                {
                    columnName = temp;
                    value = temp;
                }
                else
                {
                    columnName = strResult[0].Trim();
                    value = strResult[1].Trim();
                }
                result.Add(columnName, GetSessionValue(value));
            }
            return result;
        }
        /// <summary>
        /// Any failure, including a missing key whose null value cannot be converted with ToString,
        /// yields an empty string instead of an exception.
        /// </summary>
        private static string GetSessionValue(string key)
        {
            try
            {
                HttpContext httpContext = HttpContext.Current;
                if (httpContext == null)
                    return string.Empty;
                if (httpContext.Session == null)
                    return string.Empty;
                return httpContext.Session[key].ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Matches the key ignoring case and returns an empty string when nothing was captured or
        /// no key matches.
        /// </summary>
        internal static object GetSessionValue(LogData data,string key)
        {
            try
            {
                var dic = data.SessionItems;
                if (dic == null)
                    return string.Empty;
                foreach (var item in dic)
                {
                    if (string.Equals(item.Key, key, StringComparison.CurrentCultureIgnoreCase))
                        return item.Value;
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Captured values are strings that are empty when the session lacked them, so this returns
        /// an empty string rather than null for an absent key.
        /// </summary>
        internal static string GetLoginUserId(LogData logData)
        {
            return GetSessionValue(logData, "LoginUserId").ToString();
        }
        internal static string GetProfileId(LogData logData)
        {
            return GetSessionValue(logData, "ProfileId").ToString();
        }
        /// <summary>
        /// With the separate option on, the configured separate connection replaces the session's
        /// connection string entirely.
        /// </summary>
        internal static IDbContext CreateDbContext(IDbContextFactory dbContext, string connString)
        {
            if (!LogSeparate)
            {
                return dbContext.CreateDbContext(connString);
            }
            return dbContext.CreateDbContext(LogSeparateConn);
        }
    }

}
