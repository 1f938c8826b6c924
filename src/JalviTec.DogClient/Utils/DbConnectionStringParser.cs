/*
 * Extracts the database name from a connection string, either for a named database type or by
 * guessing the type from keywords. Both entry points hand off to a per-type parser. Every parser
 * reads values through GetParamValue, which treats the string as semicolon-separated key=value
 * pairs with case-insensitive keys. AppIDentity uses the auto-detecting form on the master
 * connection string.
 */
using System;
using System.IO;
using System.Linq;

namespace JalviTec.DogClient.Utils
{
    /// <summary>
    /// 数据库连接字符串解析器
    /// 从连接字符串中提取数据库名称
    /// </summary>
    public static class DbConnectionStringParser
    {
        /// <summary>
        /// 根据数据库类型解析连接字符串，返回数据库名称
        /// </summary>
        /// <param name="connectionString">数据库连接字符串（如 "Server=127.0.0.1;Initial Catalog=MyDB;"）</param>
        /// <param name="dbType">数据库类型（必填）：
        /// SqlServer/MySql/Sqlite/PostgreSql/Oracle</param>
        /// <returns>提取到的数据库名称，如 "MyDB"</returns>
        /// <exception cref="ArgumentNullException">连接字符串为null</exception>
        /// <exception cref="NotSupportedException">不支持的数据库类型</exception>
        public static string GetDatabaseName(string connectionString, string dbType)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException("connectionString", "连接字符串不能为空");

            // dbType is compared case-insensitively, so "SqlServer" and "SQLSERVER" both select
            // the SQL Server parser. Any unlisted name throws NotSupportedException.
            switch (dbType.ToLower())
            {
                case "sqlserver":
                    return ParseSqlServer(connectionString);
                case "mysql":
                    return ParseMySql(connectionString);
                case "sqlite":
                    return ParseSqlite(connectionString);
                case "postgresql":
                    return ParsePostgreSql(connectionString);
                case "oracle":
                    return ParseOracle(connectionString);
                default:
                    throw new NotSupportedException("不支持的数据库类型：" + dbType);
            }
        }
        /// <summary>
        /// 自动识别数据库类型并获取数据库名称
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        /// <returns>数据库名称，未识别时返回空字符串</returns>
        public static string GetDatabaseNameAutoDetect(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return string.Empty;

            // SQL Server特征
            if (connectionString.Contains("Initial Catalog", StringComparison.OrdinalIgnoreCase))
                return ParseSqlServer(connectionString);
            // MySQL特征
            if (connectionString.Contains("Database", StringComparison.OrdinalIgnoreCase) &&
                !connectionString.Contains("PostgreSQL", StringComparison.OrdinalIgnoreCase))
                return ParseMySql(connectionString);
            // SQLite特征
            if (connectionString.Contains("Data Source", StringComparison.OrdinalIgnoreCase))
            {
                // Data Source alone is not enough: the whole string must end in ".db" or contain
                // "Version=3". So "Data Source=C:\data\app.db" yields "app.db", but "Data
                // Source=app.db;" with a trailing semicolon does not match here.
                if (connectionString.EndsWith(".db", StringComparison.OrdinalIgnoreCase) ||
                    connectionString.Contains("Version=3"))
                    return ParseSqlite(connectionString);
            }
            // PostgreSQL特征
            if (connectionString.Contains("PostgreSQL", StringComparison.OrdinalIgnoreCase) ||
                connectionString.Contains("pg_", StringComparison.OrdinalIgnoreCase))
                return ParsePostgreSql(connectionString);
            // Oracle特征
            if (connectionString.Contains("SID=", StringComparison.OrdinalIgnoreCase) ||
                connectionString.Contains("Service Name", StringComparison.OrdinalIgnoreCase))
                return ParseOracle(connectionString);

            // Reached when no keyword matched, as for "Server=x;User Id=y;", which has neither a
            // catalog nor a database key.
            return string.Empty;
        }
        #region 各数据库解析逻辑（内部使用）
        // SQL Server解析
        private static string ParseSqlServer(string connectionString)
        {
            // "Database" is the fallback when "Initial Catalog" is absent. GetParamValue returns
            // null for a missing key, which is what lets the ?? chain fall through.
            return GetParamValue(connectionString, "Initial Catalog") ?? GetParamValue(connectionString, "Database") ?? string.Empty;
        }

        // MySQL解析
        private static string ParseMySql(string connectionString)
        {
            return GetParamValue(connectionString, "Database") ?? GetParamValue(connectionString, "DataBase") ?? string.Empty;
        }

        // SQLite解析
        private static string ParseSqlite(string connectionString)
        {
            string dataSource = GetParamValue(connectionString, "Data Source") ?? GetParamValue(connectionString, "DataSource");
            // Only the file name is kept, so "Data Source=/var/app/data.db" yields "data.db".
            return !string.IsNullOrEmpty(dataSource) ? Path.GetFileName(dataSource) : string.Empty;
        }

        // PostgreSQL解析
        private static string ParsePostgreSql(string connectionString)
        {
            return GetParamValue(connectionString, "Database") ?? string.Empty;
        }

        // Oracle解析
        private static string ParseOracle(string connectionString)
        {
            // Without a Data Source key, the whole connection string is searched.
            string dataSource = GetParamValue(connectionString, "Data Source") ?? connectionString;
            // The name is the text after the first "SID=" up to the next ')' or ';'. For "Data
            // Source=(DESCRIPTION=(CONNECT_DATA=(SID=ORCL)))" the Data Source value keeps
            // everything after its first '=', and the result is "ORCL".
            if (dataSource.Contains("SID=", StringComparison.OrdinalIgnoreCase))
                return dataSource.Split(new[] { "SID=" }, StringSplitOptions.None)[1].Split(new[] { ')', ';' }, StringSplitOptions.None)[0].Trim();
            if (dataSource.Contains("SERVICE_NAME=", StringComparison.OrdinalIgnoreCase))
                return dataSource.Split(new[] { "SERVICE_NAME=" }, StringSplitOptions.None)[1].Split(new[] { ')', ';' }, StringSplitOptions.None)[0].Trim();
            return string.Empty;
        }

        // 通用参数值提取（工具方法）
        private static string GetParamValue(string connectionString, string paramName)
        {
            // Empty segments from doubled or trailing semicolons are dropped, and segments without
            // '=' are skipped below.
            var parts = connectionString.Split(';').Select(p => p.Trim()).Where(p => !string.IsNullOrEmpty(p)).ToList();
            foreach (var part in parts)
            {
                // For "Password=a=b" the key is "password" and the value "a=b".
                var keyValue = part.Split(new[] { '=' }, 2); // 拆分key和value（支持值中含=）
                if (keyValue.Length != 2) continue;
                var key = keyValue[0].Trim().ToLower();
                var value = keyValue[1].Trim();
                // Both sides are lowercased before comparing, and the first matching segment wins.
                // Null means the key is absent, which callers turn into a fallback or an empty
                // string.
                if (key == paramName.ToLower())
                    return value;
            }
            return null;
        }
        #endregion




    }
}
