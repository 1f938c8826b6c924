/*
 * Times a single database command and gathers context for its log entry. A caller calls
 * BeginExecute, optionally Executing to capture row count, error and elapsed time, and then
 * EndExecute, which stops the clock and hands the database name, SQL and parameters to
 * GalbeniaLog. Instance fields hold the state of the command being timed, while the two static
 * settings are shared by all instances and loaded from configuration by RereshSqlLogHelperConfig.
 * The private helpers turn parameters and SQL into readable text and read the user, domain, path
 * and client IP from the current HTTP request, returning empty strings when there is no request.
 */
using System;
using Galbenia.Web.ApplicationConfig;
using Galbenia.Logging;
using System.Data;
using System.Diagnostics;
using System.Web;
using Dapper;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// 程序运行日志帮助类
    /// （1）可记载SQL语句
    /// （2）可记载执行时间
    /// （3）可记载影响行数
    /// （4）可记载相关的错误信息
    /// </summary>
    public partial class SqlLogHelper
    {
        /// <summary>
        /// 记录TRACE级SQl语句
        /// </summary>
        private static bool LogSql;
        /// <summary>
        /// 记录SQl语句查询耗时阀值时间(ms毫秒)
        /// </summary>
        private static int LogSqlElapsedThreshold;
        /// <summary>
        /// 调用存储过程时间[存储过程执行时间]
        /// </summary>
        private long _executeElapsedMilliseconds;
        /// <summary>
        /// 记录sql语句查询的行数
        /// </summary>
        private int _rowCount;
        /// <summary>
        /// 记录执行的类型（sql文本、存储过程等）
        /// </summary>
        private CommandType _commandType;
        /// <summary>
        /// 错误记录
        /// </summary>
        private string _error = string.Empty;
        /// <summary>
        /// 用来记录sql语句执行时间
        /// </summary>
        private Stopwatch _stopwatch = new Stopwatch();

        /// <summary>
        /// 构造函数
        /// </summary>
        public SqlLogHelper()
        {

            _stopwatch = new Stopwatch();
        }
        /// <summary>
        /// 重载日志帮助者的SQL相关配置
        /// </summary>
        public static void RereshSqlLogHelperConfig()
        {
            // Until this runs, the static settings keep their type defaults, false and 0. The
            // second argument of each GetConfig call is the fallback for a missing key. The
            // threshold is a duration in milliseconds.
            LogSql = GalbeniaConfig.GetConfig<bool>("SysConfig.LogConfig.LogSql", false);
            LogSqlElapsedThreshold = GalbeniaConfig.GetConfig<int>("SysConfig.LogConfig.LogSqlElapsedThreshold", 0);
        }
        /// <summary>
        /// 开始执行：重置状态并开始计时
        /// </summary>
        /// <param name="commandType"></param>
        public void BeginExecute(CommandType? commandType = null)
        {

            // Clears the results of a previous command, so a reused instance does not report a
            // stale row count, time or error.
            _executeElapsedMilliseconds = 0;
            _rowCount = 0;
            _error = string.Empty;

            _stopwatch.Start();
            // A null command type is recorded as Text, which later makes FormatCopySQL substitute
            // parameter values into the SQL.
            _commandType = commandType ?? CommandType.Text;

        }
        /// <summary>
        /// 记录执行中的某些状态
        /// </summary>
        /// <param name="count"></param>
        /// <param name="error"></param>
        public void Executing(int count = 0, string error = "")
        {

            // Takes a snapshot while the stopwatch keeps running, so the recorded time covers only
            // the work done before this call, not the logging that follows.
            _executeElapsedMilliseconds = _stopwatch.ElapsedMilliseconds;
            _rowCount = count;
            _error = error;
        }

        /// <summary>
        /// 结束执行：停止计时并记录日志
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        public void EndExecute(string dbName, string sql, object param = null)
        {
            // Stopping first keeps the time spent building the log entry out of the stopwatch.
            _stopwatch.Stop();

            try
            {

                GalbeniaLog(dbName, sql, param);


            }
            catch (Exception ex)
            {
                // Any exception while logging is written through Log.Error instead of propagating,
                // so a logging problem never reaches the caller of the database operation.
                Log.Error(ex);
            }
        }

        /// <summary>
        /// 获取当前会话的用户ID
        /// </summary>
        /// <returns></returns>
        private string GetUserID()
        {
            // Each check returns an empty string rather than throwing: no HTTP request, no
            // session, or an empty session all mean no user, and any exception on the way is
            // swallowed the same way.
            try
            {
                if (HttpContext.Current == null)
                    return string.Empty;
                if (HttpContext.Current.Session == null)
                    return string.Empty;
                if (HttpContext.Current.Session.Count > 0)
                {
                    // A missing userid entry becomes an empty string; any other stored object is
                    // converted with ToString.
                    return (HttpContext.Current.Session["userid"] ?? "").ToString();

                }

                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取请求的域名
        /// </summary>
        /// <returns></returns>
        private string getDomain()
        {
            if (HttpContext.Current == null || HttpContext.Current.Request == null)
            {
                return string.Empty;
            }
            else
            {
                // Authority is the host, plus the port when the port is not the scheme's default.
                return HttpContext.Current.Request.Url.Authority;
            }
        }

        /// <summary>
        /// 获取参数内容
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private static string GetParams(object param)
        {

            string strContent = string.Empty;
            if (param == null)
            {
                strContent = string.Empty;
            }
            else if (param is DynamicParameters)
            {
                // Builds name=value pairs separated by a comma and a space, with null shown as
                // empty. For a=1 and b=null the loop yields "a=1, b=, "; Trim drops the trailing
                // space and TrimEnd the final comma, giving "{a=1, b=}". No parameters give "{}".
                string content = string.Empty;
                var dynamicParams = param as DynamicParameters;
                foreach (var item in dynamicParams.ParameterNames)
                {
                    var value = dynamicParams.Get<object>(item);
                    value = value == null ? string.Empty : value.ToString();
                    content += $"{item}={value}, ";
                }
                content = "{" + content.Trim().TrimEnd(',') + "}";
                strContent = content;
            }
            else
            {
                // Any other parameter object is turned into text by the ToJsonString extension.
                strContent = param == null ? string.Empty : param.ToJsonString();
            }
            return strContent;
        }

        /// <summary>
        /// 去除换行和多余空格
        /// </summary>
        /// <param name="sqlstr"></param>
        /// <returns></returns>
        private static string FormattingSQL(string sqlstr)
        {
            // CR and LF are deleted outright and the rest is split on spaces with empty entries
            // dropped, so runs of spaces collapse to one: "select *\r\n   from t" becomes "select
            // * from t". Tabs are not treated as separators.
            string[] strArr = sqlstr.Replace("\n", "").Replace("\r", "").Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); //以空格分割
            return string.Join(" ", strArr);
        }

        /// <summary>
        /// 复制格式化SQL语句
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private string FormatCopySQL(string sql, object parameters)
        {
            // Produces SQL with parameter values written in place of their names, for copying and
            // running by hand. Without parameters the SQL is returned unchanged.
            if (parameters == null)
                return sql;
            if (_commandType == CommandType.Text)
            {

                if (parameters is DynamicParameters)
                {
                    var dynamicParams = parameters as DynamicParameters;
                    IDictionary<string, object> dic = new ExpandoObject();
                    foreach (var item in dynamicParams.ParameterNames)
                    {
                        var value = dynamicParams.Get<object>(item);
                        // In this branch every value is converted to a string first (null to
                        // empty), so each one is quoted below; a parameter id holding 5 replaces
                        // @id with '5'.
                        value = value == null ? string.Empty : value.ToString();
                        dic.Add("@" + item, value);
                    }

                    foreach (var p in dic)
                    {
                        string key = p.Key;
                        object value = p.Value;
                        string strValue = value is string ? string.Format("'{0}'", value) : value.ToString();
                        // Replace is plain text replacement of every occurrence of the key
                        // anywhere in the SQL.
                        sql = sql.Replace(key, strValue);
                    }
                }
                else
                {
                    // For plain objects each public property becomes an @name key with its raw
                    // value. With new { name = "a", age = 3 } and "where name=@name and age=@age"
                    // the result is "where name='a' and age=3"; a null value is replaced by
                    // nothing.
                    IDictionary<string, object> dic = new ExpandoObject();
                    PropertyInfo[] pps = parameters.GetType().GetProperties();
                    foreach (PropertyInfo p in pps)
                    {
                        dic.Add("@" + p.Name, p.GetValue(parameters));
                    }

                    foreach (var p in dic)
                    {
                        string key = p.Key;
                        object value = p.Value;
                        string strValue = value is string ? string.Format("'{0}'", value) : (value == null ? string.Empty : value.ToString());
                        sql = sql.Replace(key, strValue);
                    }
                }
                return sql;
            }
            else if (_commandType == CommandType.StoredProcedure)
            {
                // Stored procedure calls return the procedure text untouched; any other command
                // type yields an empty string.
                return sql;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 获取请求路由（http请求上下文）
        /// </summary>
        /// <returns></returns>
        private static string GetRequestPath()
        {
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }
            HttpRequest httpRequest = HttpContext.Current.Request;
            if (httpRequest == null)
            {
                return string.Empty;
            }
            else
            {
                // Path is the virtual path of the request without the query string.
                return httpRequest.Path;
            }
        }
        /// <summary>
        /// 获取请求IP地址
        /// </summary>
        /// <returns></returns>
        private static string GetIP()
        {
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }
            HttpRequest httpRequest = HttpContext.Current.Request;
            if (httpRequest == null)
            {
                return string.Empty;
            }
            // Prefers the X-Forwarded-For header, then the address of the direct peer, then
            // UserHostAddress.
            string result = httpRequest.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(result))
            {
                result = httpRequest.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(result))
            {
                result = httpRequest.UserHostAddress;
            }
            // The result is kept only if it is a single dotted IPv4 address with each part from 0
            // to 255; an IPv6 address, a comma-separated forwarded list or an empty value all fall
            // back to 127.0.0.1.
            Regex regex = new Regex(@"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$");
            if (!string.IsNullOrEmpty(result) && regex.IsMatch(result))
            {
                return result;
            }
            return "127.0.0.1";
        }
    }
}
