/*
 * Creates, restores and fills SQL Server databases, and registers a business database in the main
 * database's account table. Database-level work connects to master through GetMasterConnStr,
 * script execution connects to the target database, and account insertion connects to the main
 * database named in the connection entity. Public methods catch their own exceptions and report
 * through return values: an empty string or true means success, and anything else is a message for
 * the caller. Script files are read as UTF-8 when they start with a BOM and otherwise as GBK, then
 * split on GO and run batch by batch. The static constructor registers the code-page encodings
 * that GBK decoding needs.
 */
using LinuxPackages.Models;
using LinuxPackages.Services;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace LinuxPackages.Helpers
{
    public static class DbOperationHelper
    {
        /// <summary>
        /// The runtime runs this once, before the first access to any static member, so code page
        /// 936 is available to every method of this class.
        /// </summary>
        static DbOperationHelper()
        {
            // ✅ 必须加这行！否则 GB2312 报错！
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// The empty body is enough: calling it triggers the static constructor, so a caller can
        /// register the encodings before any other work starts.
        /// </summary>
        public static void EnsureInitialized()
        {
            // 哪怕只调用空方法，也会触发静态构造函数 → 注册编码器
        }

        /// <summary>
        /// 恢复：数据库创建
        /// </summary>
        /// <param name="connEntity">数据库连接实体</param>
        /// <param name="targetDbName">目标数据库名称（主库/业务库）</param>
        /// <returns>成功返回空字符串，已存在或失败返回说明信息</returns>
        public static string RestoreDatabase(ConnectionEntity connEntity, string targetDbName)
        {
            try
            {
                // CREATE DATABASE cannot target the database it creates, so this connects to
                // master instead.
                using var conn = new SqlConnection(GetMasterConnStr(connEntity));
                conn.Open();

                // 2. 检查并创建缺失的数据库（主库 & 业务库）
                LogHelper.WriteStepLog("数据库初始化", "开始", $"检查并创建缺失的数据库（主库 & 业务库）");
                // An existing database is not treated as an error, but the method still returns a
                // non-empty message, so callers that test for an empty string will see this as not
                // created.
                if (!IsDatabaseExists(conn, targetDbName))
                {
                    LogHelper.WriteStepLog("数据库初始化", "检测", $"数据库 [{targetDbName}] 不存在，正在创建...");
                    // Each closing bracket is doubled so the name stays a single bracketed
                    // identifier, for example a]b becomes [a]]b]. The collation is fixed to
                    // Chinese_PRC_CI_AS.
                    var bakcreate = new SqlCommand($"CREATE DATABASE [{targetDbName.Replace("]", "]]")}] COLLATE Chinese_PRC_CI_AS", conn);
                    bakcreate.ExecuteNonQuery();
                    LogHelper.WriteStepLog("数据库初始化", "成功", $"✅ 数据库 [{targetDbName}] 创建成功（中文排序规则）");
                }
                else
                {
                    LogHelper.WriteStepLog("数据库初始化", "跳过", $"数据库 [{targetDbName}] 已存在，跳过创建");
                    return $"[{targetDbName}] 已存在，跳过创建";
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                // Connection, permission and SQL errors all end here, so the method never throws
                // to its caller.
                string errMsg = $"数据库初始化异常：{ex.Message}";
                LogHelper.WriteStepLog("数据库初始化", "异常", errMsg);
                return errMsg;
            }
        }

        /// <summary>
        /// 通用SQL Server数据库还原方法
        /// </summary>
        /// <param name="connEntity">SQL Server连接实体</param>
        /// <param name="bakFilePath">bak备份文件的「绝对路径」（如D:\DBBackup\config.bak）</param>
        /// <param name="targetDbName">目标数据库名称（如config/brush）</param>
        /// <returns>成功返回空字符串，失败返回错误信息</returns>
        public static string OldRestoreDatabase(ConnectionEntity connEntity, string bakFilePath, string targetDbName)
        {
            // The steps run in a fixed order: file check, master connection, existence check,
            // default directories, backup file list, built RESTORE statement, execution and
            // finally MULTI_USER. Each failed step returns its own message before any later step
            // runs.
            try
            {
                // 1. 校验备份文件是否存在
                if (!File.Exists(bakFilePath))
                {
                    return $"备份文件不存在：{bakFilePath}";
                }

                // 2. 连接master库执行还原（关键！还原不能连接到目标库）
                using var conn = new SqlConnection(GetMasterConnStr(connEntity));
                conn.Open();

                // 3. 判断目标数据库是否已存在（避免覆盖）
                if (IsDatabaseExists(conn, targetDbName))
                {
                    // An existing target stops the method here, before the backup file is read or
                    // any SQL is built.
                    return $"目标数据库[{targetDbName}]已存在，无需还原（如需覆盖请先删除）";
                }

                // 4. 获取SQL Server默认数据/日志存储路径（占位符，自动适配）
                var dirs = GetSqlServerDefaultDir(conn);
                var defaultDataDir = dirs.Item1;
                var defaultLogDir = dirs.Item2;
                // Only the data directory is tested, because GetSqlServerDefaultDir already
                // replaces an empty log directory with the data directory.
                if (string.IsNullOrEmpty(defaultDataDir))
                {
                    return "无法获取SQL Server默认数据目录，还原失败";
                }

                // 5. 从bak文件读取逻辑文件名（适配占位符）
                var fileListTable = GetBackupFileList(conn, bakFilePath);
                // Null means reading the list threw an exception. Zero rows means the backup
                // listed no files. Both cases are reported the same way.
                if (fileListTable == null || fileListTable.Rows.Count == 0)
                {
                    return $"读取bak文件[{bakFilePath}]的逻辑文件名失败，请检查bak文件是否损坏";
                }

                // 6. 拼接通用还原SQL（核心！比之前更精简，无写死内容）
                string restoreSql = BuildUniversalRestoreSql(fileListTable, targetDbName, bakFilePath, defaultDataDir, defaultLogDir);
                if (string.IsNullOrEmpty(restoreSql))
                {
                    return "拼接还原SQL失败";
                }

                // 7. 执行还原+解除单用户模式
                var cmd = new SqlCommand(restoreSql, conn);
                // The whole RESTORE runs as one command with the default command timeout of 30
                // seconds, unlike the 300 seconds allowed per batch in ExecuteSqlScript.
                cmd.ExecuteNonQuery();

                // 解除还原后的单用户模式（防止业务库锁死）
                var alterCmd = new SqlCommand($"ALTER DATABASE [{targetDbName.Replace("]", "]]")}] SET MULTI_USER", conn);
                // This runs on the same master connection after the restore has finished, with the
                // name bracket-escaped as in CREATE DATABASE.
                alterCmd.ExecuteNonQuery();

                return string.Empty;
            }
            catch (Exception ex)
            {
                // Any exception from the connection, the restore or the ALTER becomes a message
                // naming the target database.
                return $"还原[{targetDbName}]失败：{ex.Message}";
            }
        }

        // ======================== 辅助方法（无任何写死内容） ========================
        /// <summary>
        /// 检查数据库是否存在
        /// </summary>
        private static bool IsDatabaseExists(SqlConnection conn, string dbName)
        {
            // COUNT(1) always yields exactly one row, so ExecuteScalar returns a number, and any
            // value above zero means the database exists.
            var cmd = new SqlCommand("SELECT COUNT(1) FROM sys.databases WHERE name = @dbName", conn);
            cmd.Parameters.AddWithValue("@dbName", dbName);
            return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
        }

        /// <summary>
        /// 自动获取SQL Server默认数据/日志目录（无写死，原生函数）
        /// </summary>
        private static (string, string) GetSqlServerDefaultDir(SqlConnection conn)
        {
            // Returns a pair of data directory and log directory. An empty data directory in that
            // pair is how callers detect failure.
            try
            {
                // 原生函数获取安装默认目录（SQL Server 2012+支持）
                var getDirSql = @"SELECT 
                SERVERPROPERTY('InstanceDefaultDataPath') AS DataDir,
                SERVERPROPERTY('InstanceDefaultLogPath') AS LogDir
                ";
                // The reader is disposed before any other command runs on this connection, which a
                // connection without multiple active result sets requires.
                using (var reader = new SqlCommand(getDirSql, conn).ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // Trailing slashes and backslashes are trimmed so that Path.Combine adds
                        // exactly one separator, for example C:\Data\ becomes C:\Data. A NULL
                        // server property reads as DBNull, whose ToString gives an empty string.
                        string dataDir = reader["DataDir"]?.ToString()?.TrimEnd('\\', '/');
                        string logDir = reader["LogDir"]?.ToString()?.TrimEnd('\\', '/');
                        // 无日志目录时使用数据目录
                        if (string.IsNullOrEmpty(logDir))
                        {
                            logDir = dataDir;
                        }
                        // If both properties are empty, the pair returned here is empty too, and
                        // the caller reports that no data directory could be found.
                        return (dataDir, logDir);
                    }
                }

                // 兼容旧版SQL Server手动获取目录
                var oldSql = @"
                    EXEC sp_configure 'show advanced options', 1;
                    RECONFIGURE;
                    EXEC sp_configure 'default data directory';
                    EXEC sp_configure 'default log directory';
                    ";
                // The sp_configure output is executed but never read, so this branch always
                // returns an empty pair.
                new SqlCommand(oldSql, conn).ExecuteNonQuery();
                return (string.Empty, string.Empty);
            }
            catch (Exception ex)
            {
                // Errors are written to the console rather than LogHelper, and the empty pair
                // makes OldRestoreDatabase fail with its own message.
                Console.WriteLine($"获取SQL Server目录异常：{ex.Message}");
                return (string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// 读取bak文件的逻辑文件名列表（核心适配占位符）
        /// </summary>
        private static DataTable GetBackupFileList(SqlConnection conn, string bakFilePath)
        {
            try
            {
                // RESTORE FILELISTONLY returns one row per file stored in the backup.
                // BuildUniversalRestoreSql reads the LogicalName and Type columns of these rows.
                var sql = "RESTORE FILELISTONLY FROM DISK = @bakPath";
                var cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@bakPath", bakFilePath);
                var adapter = new SqlDataAdapter(cmd);
                var dt = new DataTable();
                adapter.Fill(dt);
                return dt;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"读取bak文件列表异常：{ex.Message}");
                // Null, rather than an empty table, signals an exception. The caller treats both
                // the same way.
                return null;
            }
        }

        /// <summary>
        /// 通用拼接还原SQL（无写死，基于文件列表自动生成）
        /// </summary>
        private static string BuildUniversalRestoreSql(DataTable fileList, string targetDbName, string bakFilePath, string dataDir, string logDir)
        {
            try
            {
                var sql = new StringBuilder();
                // The database name is bracket-escaped and the path has its single quotes doubled,
                // so both stay valid literals inside the concatenated statement.
                sql.Append($"RESTORE DATABASE [{targetDbName.Replace("]", "]]")}] FROM DISK = '{bakFilePath.Replace("'", "''")}' WITH REPLACE");

                foreach (DataRow row in fileList.Rows)
                {
                    var logicalName = row["LogicalName"].ToString();
                    var fileType = row["Type"].ToString();

                    // 动态生成文件名（带目标库名）
                    var newFileName = $"{targetDbName}_{logicalName}.{(fileType == "D" ? "mdf" : fileType == "L" ? "ldf" : "ndf")}";
                    // Types D and F go to the data directory and every other type goes to the log
                    // directory. Path.Combine uses the separator of the process running this code.
                    var moveTargetPath = Path.Combine(fileType == "D" || fileType == "F" ? dataDir : logDir, newFileName);

                    // MOVE 子句
                    sql.Append($", MOVE '{logicalName.Replace("'", "''")}' TO '{moveTargetPath.Replace("'", "''")}'");
                }

                sql.Append(";");
                return sql.ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"拼接还原SQL异常：{ex.Message}");
                // Null makes OldRestoreDatabase report that building the SQL failed.
                return null;
            }
        }

        /// <summary>
        /// 执行SQL脚本文件（按编码读取 + 安全分批）
        /// </summary>
        /// <param name="connEntity">连接实体</param>
        /// <param name="sqlFilePath">SQL脚本文件完整路径</param>
        /// <param name="targetDbName">目标数据库名</param>
        /// <returns>成功返回空字符串，失败返回错误信息</returns>
        public static string ExecuteSqlScript(ConnectionEntity connEntity, string sqlFilePath, string targetDbName)
        {
            // The script runs against targetDbName in the order: read file, split on GO, open one
            // connection, then run batches in sequence. The method opens no transaction, so
            // batches that succeeded before a failure stay applied.
            try
            {
                // 1. 校验SQL文件是否存在
                if (!File.Exists(sqlFilePath))
                {
                    return $"SQL文件不存在：{sqlFilePath}";
                }

                // 2. 安全读取SQL文件内容（UTF-8 BOM / GBK）
                var sqlContent = ReadSqlFileSafe(sqlFilePath);
                // A file that is empty or contains only whitespace is rejected before any
                // connection is opened.
                if (string.IsNullOrWhiteSpace(sqlContent))
                {
                    return $"SQL文件为空：{sqlFilePath}";
                }

                // 3. 按GO分批分割
                var sqlBatches = SplitSqlScriptIntoBatches(sqlContent);

                // 4. 生成可执行的目标库连接字符串
                var dbConnService = new DbConnectionService(connEntity);
                // The connection string for the target database is built by DbConnectionService,
                // unlike the master connection strings built in this class.
                var targetConnStr = dbConnService.GetConnectionString(targetDbName);

                // 5. 逐批执行SQL
                using var conn = new SqlConnection(targetConnStr);
                conn.Open();

                // The batch number in an error message is i + 1 and counts empty batches too, so
                // it matches the position of the batch in the split file.
                for (int i = 0; i < sqlBatches.Length; i++)
                {
                    var batchSql = sqlBatches[i].Trim();
                    if (string.IsNullOrEmpty(batchSql))
                        continue;

                    try
                    {
                        using var cmd = new SqlCommand(batchSql, conn);
                        // Each batch gets 300 seconds instead of the 30-second default.
                        cmd.CommandTimeout = 300; // 延长超时时间
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // The failed batch's full SQL text is logged. The first failure ends the
                        // run, and the remaining batches are not executed.
                        LogHelper.WriteStepLog("执行[" + targetDbName + "]SQL失败", batchSql, "");

                        return $"执行[{targetDbName}]SQL失败（第{i + 1}批）：{ex.Message}";
                    }

                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                // Reached for failures outside the batch loop, such as reading the file or opening
                // the connection.
                Console.WriteLine("❌ 全局执行错误：" + ex.Message);

                return $"执行[{targetDbName}]SQL失败：{ex.Message}";
            }
        }

        /// <summary>
        /// 安全分割SQL脚本（保护字符串/注释内的GO）
        /// </summary>
        private static string[] SplitSqlScriptIntoBatches(string script)
        {
            // Splits the script on standalone GO words, tracking whether the scanner is inside a
            // string, a line comment or a block comment so that a GO inside any of them is kept.
            // The GO separators themselves are dropped.
            if (string.IsNullOrWhiteSpace(script))
                return Array.Empty<string>();

            var batches = new List<string>();
            var currentBatch = new StringBuilder();

            // 状态标记
            bool inString = false;       // 是否在单引号字符串内
            bool inLineComment = false;  // 是否在单行注释 --
            bool inBlockComment = false; // 是否在块注释 /* */

            for (int i = 0; i < script.Length; i++)
            {
                char c = script[i];
                // A next value of '\0' at the end of the script lets the two-character checks
                // below run without going past the last character.
                char next = i + 1 < script.Length ? script[i + 1] : '\0';

                // 1. 处理字符串（单引号）
                if (!inLineComment && !inBlockComment && c == '\'')
                {
                    // Two quotes in a row are copied together and skipped without changing
                    // inString. This covers both an escaped quote inside a string and the empty
                    // literal '' outside one.
                    if (i + 1 < script.Length && script[i + 1] == '\'')
                    {
                        // 转义单引号 '' → 保持原样
                        currentBatch.Append("''");
                        i++; // 跳过下一个 '
                        continue;
                    }
                    inString = !inString;
                }

                // 2. 处理注释
                if (!inString)
                {
                    // 单行注释 --
                    if (!inLineComment && !inBlockComment && c == '-' && next == '-')
                    {
                        // The dashes are still appended by the normal step below, because comments
                        // stay in the batch text. Only the state changes here.
                        inLineComment = true;
                    }
                    else if (inLineComment && c == '\n')
                    {
                        inLineComment = false;
                    }
                    // 块注释 /*
                    else if (!inLineComment && !inBlockComment && c == '/' && next == '*')
                    {
                        inBlockComment = true;
                        currentBatch.Append(c);
                        currentBatch.Append(next);
                        i++;
                        continue;
                    }
                    else if (inBlockComment && c == '*' && next == '/')
                    {
                        inBlockComment = false;
                        currentBatch.Append(c);
                        currentBatch.Append(next);
                        i++;
                        continue;
                    }
                }

                // 3. 安全检测 GO（必须：不在字符串、不在注释、是独立单词）
                if (!inString && !inLineComment && !inBlockComment)
                {
                    // Matching ignores case, so GO, go and Go all split the script.
                    if ((c == 'G' || c == 'g') &&
                        (next == 'O' || next == 'o'))
                    {
                        // 检查是否是独立单词（前面是空格/换行，后面也是空格/换行）
                        bool isStart = (i == 0) || char.IsWhiteSpace(script[i - 1]) ||
                                      script[i - 1] == '\r' || script[i - 1] == '\n';

                        // GO counts only when whitespace or the script boundary surrounds it, so
                        // CATEGORY or GOTO do not split. A GO in the middle of a line between
                        // spaces still does.
                        bool isEnd = (i + 2 >= script.Length) || char.IsWhiteSpace(script[i + 2]) ||
                                    script[i + 2] == '\r' || script[i + 2] == '\n';

                        // Example: for CREATE TABLE t(a int) followed by a newline, GO and another
                        // newline, then INSERT..., the first batch is the CREATE line with its
                        // trailing newline, and the second batch starts with the newline after GO.
                        if (isStart && isEnd)
                        {
                            batches.Add(currentBatch.ToString());
                            currentBatch.Clear();
                            // Together with the loop's increment, this skips both letters of GO,
                            // so they never reach any batch.
                            i++; // 跳过 G O 两个字符
                            continue;
                        }
                    }
                }

                // 4. 正常追加字符
                currentBatch.Append(c);
            }

            // 添加最后一批
            if (currentBatch.Length > 0)
            {
                // Text after the last GO becomes a final batch. A script that ends in GO adds no
                // trailing empty batch here.
                batches.Add(currentBatch.ToString());
            }

            return batches.ToArray();
        }
        /// <summary>
        /// 安全读取SQL文件（UTF-8 BOM 优先，否则按GBK读取）
        /// </summary>
        private static string ReadSqlFileSafe(string filePath)
        {
            // 读取原始字节
            var fileBytes = File.ReadAllBytes(filePath);

            // 1. 先检查 UTF-8 BOM
            if (fileBytes.Length >= 3 && fileBytes[0] == 0xEF && fileBytes[1] == 0xBB && fileBytes[2] == 0xBF)
            {
                // UTF-8 with BOM
                return Encoding.UTF8.GetString(fileBytes, 3, fileBytes.Length - 3);
            }

            // 2. 再尝试 GBK（编码 936）—— 最关键！
            try
            {
                // gbk codePage = 936
                return Encoding.GetEncoding(936).GetString(fileBytes);
            }
            catch (Exception ex)
            {
                // Reached only when decoding with code page 936 throws. The text is then decoded
                // as UTF-8 without a BOM.
                LogHelper.WriteStepLog("读取SQL文件失败", ex.Message, "");
                // 3. 兜底：UTF-8 无 BOM
                return Encoding.UTF8.GetString(fileBytes);
            }

        }

        /// <summary>
        /// 插入账号信息
        /// </summary>
        /// <param name="connEntity">连接实体</param>
        /// <param name="businessDbName">业务库名称</param>
        /// <param name="errorMsg">失败时的错误信息</param>
        /// <returns>成功true，失败false</returns>
        public static bool WriteAccountInfo(ConnectionEntity connEntity, string businessDbName, out string errorMsg)
        {
            // errorMsg stays empty on success and is set only in the catch block.
            errorMsg = string.Empty;

            try
            {
                // Connects to the main database named in DBFxMasterName rather than master,
                // because FMD_AccountList lives there.
                var connStr = $"Server={connEntity.DBServer};User ID={connEntity.DBUserName};Password={connEntity.DBPassword};Database={connEntity.DBFxMasterName};TrustServerCertificate=True;";

                using var mainConn = new SqlConnection(connStr);
                mainConn.Open();
                using var mainCommand = mainConn.CreateCommand();

                // The names are the database name, the current culture's short date with hyphens
                // removed, and a suffix. Only hyphens are removed, so separators such as slashes
                // remain.
                var aName = businessDbName + DateTime.Now.ToShortDateString().Replace("-", "") + "Name";
                var aCode = businessDbName + DateTime.Now.ToShortDateString().Replace("-", "") + "Code";

                // DisplayOrder is one more than the current maximum, and 0 is used for an empty
                // table, so the first row gets 1. The lookup and the insert run in one batch.
                mainCommand.CommandText = @"
                        DECLARE @order int;
                        SET @order = (SELECT ISNULL(MAX(DisplayOrder), 0) FROM fmd_accountlist) + 1;                                  
                        INSERT INTO FMD_AccountList (DBNAME, ACODE, ANAME, ACTIVED, DisPlay, displayorder) 
                        VALUES(@DBName, @ACode, @AName, @Actived, @DisPlay, @order);";
                mainCommand.Parameters.AddWithValue("@DBName", businessDbName);
                mainCommand.Parameters.AddWithValue("@ACode", aCode);
                mainCommand.Parameters.AddWithValue("@AName", aName);
                // Actived and DisPlay are always inserted as 1.
                mainCommand.Parameters.AddWithValue("@Actived", 1);
                mainCommand.Parameters.AddWithValue("@DisPlay", 1);

                mainCommand.ExecuteNonQuery();
                LogHelper.WriteStepLog("插入账号信息", "成功", "往主库[" + connEntity.DBFxMasterName + "]插入FMD_AccountList数据完成，业务库名：" + businessDbName);

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a connection error, returns false with this message
                // instead of throwing.
                errorMsg = $"插入主库FMD_AccountList失败：" + ex.Message;
                LogHelper.WriteStepLog("插入账号信息", "失败", errorMsg);

                return false;
            }
        }

        /// <summary>
        /// 生成主库连接字符串
        /// </summary>
        /// <param name="connEntity">连接实体</param>
        /// <returns>主库连接字符串</returns>
        private static string GetMasterConnStr(ConnectionEntity connEntity)
        {
            // Every master-level operation in this class uses this connection string. It accepts
            // the server certificate without validating it.
            return $"Server={connEntity.DBServer};User ID={connEntity.DBUserName};Password={connEntity.DBPassword};Database=master;TrustServerCertificate=True;";
        }
    }
}
