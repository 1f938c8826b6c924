/*
 * Two IConnectionStringProvider implementations. The first gets every string from ConnectionUtils:
 * the main string is built from the cached acs.dat entry, the account database name is read from
 * the session, and the module string is taken directly from a session variable. The second builds
 * every string from fixed constructor values with a bare template, with no pool or timeout
 * settings.
 */
using Galbenia.Web.ApplicationConfig;
using System;
using System.Web;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// 连接串：在程序中使用
    /// </summary>
    public class ConnectionStringProvider : IConnectionStringProvider
    {
        public ConnectionStringProvider()
        {
        }

        /// <summary>
        /// 获取配置文件中主数据库的连接串
        /// </summary>
        /// <returns></returns>
        public string GetWebConnectionString()
        {
            // Uses the server, credentials and database name from the acs.dat entry, and adds pool
            // and timeout settings when they are set.
            return ConnectionUtils.GetFxMasterDBConnection();
        }
        /// <summary>
        /// 获取SESSION指定连接串，当前企业应用的账套连接串
        /// </summary>
        /// <returns></returns>
        public string GetModuleConnection(ModuleConnectionEntity moduleID)
        {
            // Unlike GetSessionConnectionString, this does no building. It returns the whole
            // string stored in the session variable named by
            // SysConfig.LogConfig.ConnectionStringSessionVar, or an empty string when that
            // variable is unset.
            return ConnectionUtils.GetSessionConnectionString;
        }
        /// <summary>
        /// 获取指定账套数据库的链接字符串
        /// </summary>
        /// <returns></returns>
        public string GetProfileConnectionString(string replaceDBName)
        {
            // Keeps the acs.dat server and credentials and swaps in the given database name. A
            // blank name falls back to the file's own database.
            return ConnectionUtils.GetConnectionString(replaceDBName);
        }
        /// <summary>
        /// 当前企业应用的账套连接串，获取当前公司的用户对应的账套库连接
        /// </summary>
        /// <returns></returns>
        public string GetSessionConnectionString()
        {
            // Builds from the acs.dat server and credentials with the account database name taken
            // from the session, so it works only inside a request that has a logged-in session.
            return ConnectionUtils.GetConnectionString(DataBase());
        }

        /// <summary>
        /// Throws InvalidOperationException when there is no current request or session, or when
        /// the session has no database-name entry. A missing entry is not turned into an empty
        /// name.
        /// </summary>
        private string DataBase()
        {

            if (HttpContext.Current == null || HttpContext.Current.Session == null)
            {
                throw new System.InvalidOperationException("找不到当前用户会话");
            }

            if (HttpContext.Current.Session[TelriDorSessionSettings.SessionDBNameKey] == null)
            {
                throw new System.InvalidOperationException("找不到当前登录用户的账套数据库");
            }
            return HttpContext.Current.Session[TelriDorSessionSettings.SessionDBNameKey].ToString();
        }
    }

    /// <summary>
    /// Builds from the server, database, user and password given to its constructor, so it needs
    /// neither HttpContext nor acs.dat.
    /// </summary>
    public class Test_ConnectionStringProvider : IConnectionStringProvider
    {
        private const string template = "Data Source={0};Initial Catalog={1};User ID={2};Password={3};";

        protected string ServerURL { get; set; }

        protected string DBName { get; set; }

        protected string UserID { get; set; }

        protected string Pwd { get; set; }

        public Test_ConnectionStringProvider(string serverURL, string dbname, string userid, string pwd)
        {
            this.ServerURL = serverURL;
            this.DBName = dbname;
            this.UserID = userid;
            this.Pwd = pwd;
        }

        /// <summary>
        /// Only this method changes the database; the other three return the same string with the
        /// constructor's database name.
        /// </summary>
        public string GetProfileConnectionString(string replaceDBName)
        {
            return string.Format(template, ServerURL, replaceDBName, UserID, Pwd);
        }
        public string GetSessionConnectionString()
        {
            return string.Format(template, ServerURL, DBName, UserID, Pwd);
        }
        public string GetModuleConnection(ModuleConnectionEntity modules)
        {
            return string.Format(template, ServerURL, DBName, UserID, Pwd);
        }
        public string GetWebConnectionString()
        {
            return string.Format(template, ServerURL, DBName, UserID, Pwd);
        }
    }
}
