/*
 * Keeps a process-wide ConcurrentDictionary of connection details keyed by config id and turns
 * those details into SQL Server connection strings. The main entry is loaded on first use from
 * Script/acs.dat under the application base directory: the file's bytes are transformed, parsed as
 * XML, and the attributes of Config/Connection are checked and stored under a fixed key. Other
 * entries are added through AddConnection or GetConnection's factory, and removed per company and
 * account. Timeout and log settings stay at 0, false and null until RefreshDefaultConnectTimeout
 * runs; createConnString and the log methods read those fields. Session-based strings are read
 * from the current HttpContext session.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using Galbenia.Web.ApplicationConfig;
using Galbenia.Configuration;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// 获取连接串操作类
    /// </summary>
    public class ConnectionUtils
    {
        /// <summary>
        /// 存储所有连接串的字典
        /// </summary>
        protected static readonly ConcurrentDictionary<string, ConnectionEntity> connectionCache = new ConcurrentDictionary<string, ConnectionEntity>();

        #region---- Configuration　
        /// <summary>
        /// 数据库连接超时时间
        /// </summary>
        private static int defaultConnectTimeout;

        /// <summary>
        /// Prefix for every cache key; the acs.dat entry uses it with "_file0" appended.
        /// </summary>
        private const string CONNECTION_DEFAULT_KEY = "TelriDor_db_";

        private const string template = "Data Source={0};Initial Catalog={1};User ID={2};Password={3};";

        private static bool LogSeparate;

        private static string LogSeparateConn;

        static ConnectionUtils()
        {
            connectionCache = new ConcurrentDictionary<string, ConnectionEntity>();
        }


        #endregion--------------
        /// <summary>
        /// 刷新：数据库连接超时时间，
        /// </summary>
        public static void RefreshDefaultConnectTimeout()
        {
            // Each setting falls back to its default argument: timeout 0 adds no Connect Timeout
            // clause, and Separate false sends log strings to the main database.
            defaultConnectTimeout = GalbeniaConfig.GetConfig<int>("SysConfig.DbConnectionConfig.Timeout", 0);

            LogSeparate = GalbeniaConfig.GetConfig<Boolean>("SysConfig.LogConfig.Separate", false);

            LogSeparateConn = GalbeniaConfig.GetConfig<String>("SysConfig.LogConfig.SeparateConnection", null);
        }



        /// <summary>
        /// Set when the type loads, then reset each time the acs.dat entry is about to be loaded
        /// into the cache.
        /// </summary>
        private static DateTime last_Utctime = DateTime.UtcNow;

        public static DateTime GetLastUtcTime { get { return last_Utctime; } set { last_Utctime = value; } }

        /// <summary>
        /// 扩展使用应用，添加各应用级的连接缓存池
        /// </summary>
        /// <param name="connection"></param>
        public static ConnectionEntity AddConnection(ConnectionConfig connection)
        {
            // Checks the wrapper, its entity, the server and the user name; database name and
            // password are not required here.
            if (connection == null)
                throw new ArgumentNullException("ConnectionConfig");
            // The ConnectionString member holds a ConnectionEntity, not a string.
            var entity = connection.ConnectionString;
            if (entity == null)
                throw new ArgumentNullException("ConnectionEntity");

            if (String.IsNullOrWhiteSpace(entity.DBServer))
                throw new ArgumentNullException("ConnectionEntity.DBServer");
            if (String.IsNullOrWhiteSpace(entity.DBUserName))
                throw new ArgumentNullException("ConnectionEntity.DBUserName");

            //返回新添加的值
            /* 添加数据库或更新指定库里的数据 */
            return connectionCache.AddOrUpdate(connection.ConfigId, connection.ConnectionString, (k, v) => { return connection.ConnectionString; });
        }

        public static String ConfigId(long companyID, long accountID)
        {
            // The prefix already ends with an underscore, so company 7 and account 3 give
            // "TelriDor_db__7_3" (two underscores).
            return string.Format("{0}_{1}_{2}", CONNECTION_DEFAULT_KEY, companyID, accountID);
        }
        /// <summary>
        /// Returns the cached entry for company and account. On a miss it returns null when no
        /// factory is given; otherwise it caches the factory's result.
        /// </summary>
        public static ConnectionEntity GetConnection(long companyID, long accountID, Func<long, long, ConnectionEntity> fun = null)
        {
            var configId = ConfigId(companyID, accountID);
            if (connectionCache.ContainsKey(configId))
            {
                return connectionCache[configId];
            }
            else
            {
                // Without a factory a miss stays a miss and nothing is stored.
                if (fun == null)
                {
                    return null;
                }
                var conn = fun != null ? fun(companyID, accountID) : null;
                // If the factory returns null or an entity with a blank server or user,
                // AddConnection throws and nothing is cached, so the factory runs again on the
                // next call.
                return AddConnection(new ConnectionConfig() { ConfigId = configId, ConnectionString = conn });
            }
        }

        /// <summary>
        /// 删除缓存中的连接信息
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="accountID"></param>
        /// <returns></returns>
        public static bool RemoveConnection(long companyID, long accountID)
        {
            // Both the company-level entry (account 0) and the account entry are removed; true is
            // returned if either was present.
            return RemoveConnection(ConfigId(companyID, 0)) | RemoveConnection(ConfigId(companyID, accountID));
        }
        /// <summary>
        /// Returns false when the key was not cached.
        /// </summary>
        private static bool RemoveConnection(string configId)
        {
            ConnectionEntity connection;
            /* 删除数据库或删除指定库里的数据 */
            return connectionCache.TryRemove(configId, out connection);
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        public static void ClearConnection()
        {
            // Also drops the acs.dat entry, so the next GetConfigCacheEntity call reads the file
            // again.
            connectionCache.Clear();
        }


        #region---- 得到连接 connection string　  
        /// <summary>
        /// 获取配置文件中的主数据库
        /// </summary>
        public static string GetFxMasterDBName
        {
            get
            {
                try
                {
                    // Any failure while loading or reading acs.dat gives an empty string instead
                    // of an exception.
                    return GetConfigCacheEntity().DBName;
                }
                catch
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Returns the acs.dat database name lowercased and trimmed. For example, " FxMaster "
        /// gives "fxmaster".
        /// </summary>
        public static string GetFxMasterDBNameToLower(bool ignoreCaseError = false, string defaultDBName = "fxmasterdb")
        {
            try
            {
                return GetConfigCacheEntity().DBName.ToLower().Trim();
            }
            catch (Exception ex)
            {
                // When ignoreCaseError is true, a load failure gives the default name lowercased
                // instead of throwing.
                if (ignoreCaseError)
                {
                    return defaultDBName.ToLower();
                }
                else
                {
                    throw ex;
                }
            }
        }

        public static string GetFxMasterDBConnection()
        {
            return createConnString(GetConfigCacheEntity());
        }
        public static string GetConnectionString(string dbname)
        {
            return GetConnectionString(dbname, 0);
        }

        public static string GetConnectionString(string dbname, int TenantModulesID)
        {
            // Only dbname affects the result; a blank dbname keeps the acs.dat database.
            return createConnString(GetConfigCacheEntity(), dbname);
        }

        /// <summary>
        /// 生成连接串
        /// 用于生成DbFactory中的连接串
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static string CreateConnectionString(ConnectionEntity entity)
        {
            return createConnString(entity);
        }

        internal static string createConnString(ConnectionEntity entity, string replaceDbName = "")
        {
            // The replacement name wins only when it is not blank.
            var DBName = String.IsNullOrWhiteSpace(replaceDbName) ? entity.DBName : replaceDbName;
            StringBuilder connection = new StringBuilder(string.Format(template, entity.DBServer, DBName, entity.DBUserName, entity.DBPassword));
            // Optional clauses follow the template in this order: min pool, max pool, timeout. For
            // MinPool 5, MaxPool 0 and a timeout of 30, the suffix is " Min Pool Size=5;  Connect
            // Timeout=30;".
            if (entity.MinPool > 0)
            {
                connection.AppendFormat(" Min Pool Size={0}; ", entity.MinPool);
            }
            if (entity.MaxPool > 0)
            {
                connection.AppendFormat(" Max Pool Size={0}; ", entity.MaxPool);
            }
            // defaultConnectTimeout is static, so the timeout applies to every string built after
            // RefreshDefaultConnectTimeout has run.
            if (defaultConnectTimeout > 0)
            {
                connection.AppendFormat(" Connect Timeout={0};", defaultConnectTimeout);
            }

            return connection.ToString();
        }

        /// <summary>
        /// 获取缓存中配置文件的主库连接信息
        /// </summary>
        /// <returns></returns>
        public static ConnectionEntity GetConfigCacheEntity()
        {
            // With the prefix this key is "TelriDor_db__file0". ClearConnection removes it, but
            // RemoveConnection cannot match it.
            var configId = String.Format("{0}_file0", CONNECTION_DEFAULT_KEY);
            return connectionCache.GetOrAdd(configId, (k) =>
             {
                 // GetOrAdd runs this factory only when the key is missing. If two threads miss at
                 // the same time, the file can be read twice, and only one result is kept.
                 last_Utctime = DateTime.UtcNow;
                 return GetFileConnectionEntity();
             });
        }
        /// <summary>
        /// 从文件中解密acs.dat
        /// </summary>
        /// <returns></returns>
        private static ConnectionEntity GetFileConnectionEntity()
        {
            ConnectionEntity entity = new ConnectionEntity();

            // A missing file throws FileNotFoundException before anything is read.
            if (!isExists())
            {
                throw new FileNotFoundException("网站配制信息异常!", "acs.dat");
            }
            var path = Path.Combine("Script", "acs.dat");
            // Decrypt returns an empty string on any read failure, so unreadable content ends up
            // in the blank check below.
            var config = Decrypt(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));

            if (String.IsNullOrWhiteSpace(config))
            {
                throw new StartupException(Exception_Status.创建文件夹出错, "网站配制信息异常!");
            }
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.LoadXml(config);
                // Expects a root element Config with a child Connection that carries the settings
                // as attributes.
                XmlNode node = xDoc.SelectSingleNode("Config/Connection");
                if (node == null)
                {
                    throw new StartupException(Exception_Status.创建文件夹出错, "网站配制信息异常!错误原因如下：找不到连接字符串");
                }
                entity.DBServer = GetValue(node, "source");
                if (string.IsNullOrWhiteSpace(entity.DBServer))
                {
                    throw new StartupException(Exception_Status.创建文件夹出错, "网站配制信息异常!错误原因如下：无服务器地址");
                }
                entity.DBName = GetValue(node, "dbname");
                if (string.IsNullOrWhiteSpace(entity.DBName))
                {
                    throw new StartupException(Exception_Status.创建文件夹出错, "网站配制信息异常!错误原因如下：无数据库名称");
                }
                entity.DBUserName = GetValue(node, "username");
                if (string.IsNullOrWhiteSpace(entity.DBUserName))
                {
                    throw new StartupException(Exception_Status.创建文件夹出错, "网站配制信息异常!错误原因如下：无用户名");
                }
                // The password is stored even when empty; only server, database name and user are
                // required.
                entity.DBPassword = GetValue(node, "pwd");
                var maxPool = GetValue(node, "maxpool");
                var minPool = GetValue(node, "minpool");

                // GetValue gives an empty string for a missing attribute, so TryParse fails and
                // the pool value stays 0, which leaves its clause out.
                int _maxPool = 0;
                if (Int32.TryParse(maxPool.Trim(), out _maxPool))
                {
                    entity.MaxPool = _maxPool;
                }
                int _minPool = 0;
                if (Int32.TryParse(minPool.Trim(), out _minPool))
                {
                    entity.MinPool = _minPool;
                }


            }
            catch
            {
                // Any parse or validation failure, including the StartupExceptions thrown above,
                // is passed on to the caller, so nothing is cached.
                entity = new ConnectionEntity();
                throw;
            }
            return entity;
        }
        /// <summary>
        /// Returns an empty string, never null, for a missing attribute or a null value, so callers
        /// can call Trim safely.
        /// </summary>
        private static string GetValue(XmlNode node, string key)
        {
            var attr = node.Attributes[key];
            if (attr == null)
                return string.Empty;
            return attr.Value ?? string.Empty;
        }
        /// <summary>
        /// acs.dat解密
        /// </summary>
        /// <param name="datFileName"></param>
        /// <returns></returns>
        private static string Decrypt(string datFileName)
        {
            try
            {
                // Reads the whole file into memory, then works only on the bytes before the first
                // carriage return.
                if (File.Exists(datFileName))
                {
                    byte[] buf;
                    using (Stream sr = new FileStream(Path.GetFullPath(datFileName), FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        buf = new byte[sr.Length];
                        sr.Read(buf, 0, buf.Length);
                    }
                    var readLen = buf.Length;

                    // readLen becomes the position of the first byte 13. For example, a file of 40
                    // bytes with byte 13 at position 32 keeps 32 bytes; without a byte 13 all
                    // bytes are kept.
                    for (int i = 0; i < buf.Length; i++)
                    {
                        if (buf[i] == 13)
                        {
                            readLen = i;
                            break;
                        }
                    }
                    // Each kept byte has its top bit flipped with XOR 128; bytes after readLen are
                    // left as they are and are not decoded.
                    for (int i = 0; i < readLen; i++)
                    {
                        byte temp = buf[i];
                        buf[i] = (byte)(temp ^ 128);
                    }

                    // Decodes with the platform default encoding, so the result depends on the
                    // machine's code page.
                    return Encoding.Default.GetString(buf, 0, readLen);
                }
                else
                    return string.Empty;
            }
            catch
            {
                // Any I/O or decoding error is turned into an empty string instead of an
                // exception.
                return string.Empty;
            }
        }


        /// <summary>
        /// Checks the same path that GetFileConnectionEntity reads, built from the base directory,
        /// "Script" and "acs.dat".
        /// </summary>
        private static bool isExists()
        {
            return File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Script", "acs.dat"));
        }

        public static bool IsExists
        {
            get { return isExists(); }
        }

        public static string GetSessionConnectionString
        {
            get
            {
                // The config value names the session variable; the session holds the complete
                // connection string.
                var sessionVar = GalbeniaConfig.GetConfig<string>("SysConfig.LogConfig.ConnectionStringSessionVar", null);
                if (String.IsNullOrWhiteSpace(sessionVar))
                {
                    throw new KeyNotFoundException("Web.Config中缺少LogModule.ConnectionStringSessionVar的键或值");
                }
                if (HttpContext.Current == null || HttpContext.Current.Session == null)
                {
                    throw new InvalidOperationException("找不到当前用户会话");
                }
                // A missing session variable gives an empty string, not an exception.
                return (HttpContext.Current.Session[sessionVar] ?? string.Empty).ToString();
            }
        }


        public static string GetConnectionStringForLog(string dbName = "")
        {
            try
            {
                // When logs are kept separate, the string configured as
                // SysConfig.LogConfig.SeparateConnection is returned as it is, and dbName is
                // ignored. It may be null if that setting is absent.
                if (!LogSeparate)
                    return createConnString(GetConfigCacheEntity(), dbName);
                else
                    return LogSeparateConn;
            }
            catch
            {
                return String.Empty;
            }
        }

        public static string GetSessionConnectionStringForLog()
        {
            try
            {
                // Same lookup as GetSessionConnectionString, but every failure returns an empty
                // string instead of throwing.
                if (!LogSeparate)
                {
                    var sessionVar = GalbeniaConfig.GetConfig<string>("SysConfig.LogConfig.ConnectionStringSessionVar", null);
                    if (String.IsNullOrWhiteSpace(sessionVar))
                    {
                        return String.Empty;
                    }
                    if (HttpContext.Current == null || HttpContext.Current.Session == null)
                    {
                        return String.Empty;
                    }
                    return (HttpContext.Current.Session[sessionVar] ?? string.Empty).ToString();
                }
                else
                    return LogSeparateConn;
            }
            catch
            {
                return String.Empty;
            }
        }
        #endregion-------------------------

    }
}
