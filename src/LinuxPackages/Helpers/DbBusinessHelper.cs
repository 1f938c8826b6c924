/*
 * Runs the database stages of the tool and turns each outcome into a DbOpResult. The stages are
 * restoring the master and business databases, running the two upgrade scripts, checking the
 * master database version against the configured target, writing account data into the business
 * database, and testing both connections. Each method runs its steps in order and returns at the
 * first non-empty error string or false result, so later steps do not run after a failure.
 * Lower-level work goes to DbOperationHelper, DbVersionHelper and DbConnectionService, and any
 * exception is caught and returned as ErrorMessage with a step-log entry.
 */
using LinuxPackages.Models;
using LinuxPackages.Services;
using Microsoft.Data.SqlClient;

namespace LinuxPackages.Helpers
{
    /// <summary>
    /// 业务解耦版：还原 + 执行SQL
    /// </summary>
    public static class DbBusinessHelper
    {
        /// <summary>
        /// 获取工具根目录（程序所在目录）
        /// </summary>
        private static string GetToolsDir()
        {
            // With a base directory such as /opt/tool/, GetDirectoryName only trims the trailing
            // separator and gives /opt/tool, the base directory itself; the ?? keeps the base path
            // if it returns null. Unlike AppSettingsHelper and CreateConnFile, which use the
            // parent directory, scripts and backups are resolved here inside the base directory.
            string baseDir = AppContext.BaseDirectory;
            return Path.GetFullPath(Path.GetDirectoryName(baseDir) ?? baseDir);
        }

        /// <summary>
        /// 执行安装包（还原bak）
        /// </summary>
        /// <param name="connEntity">连接实体</param>
        /// <returns>执行结果</returns>
        public static DbOpResult ExecuteInstallPackage(ConnectionEntity connEntity)
        {
            // Order matters: both databases are restored before the scripts run against them, and
            // the version check reads the master database only after its script has run.
            DbOpResult dbResult = new DbOpResult();
            try
            {
                // 1. 步骤1：检测数据库文件是否存在
                LogHelper.WriteStepLog("执行安装包", "执行中", "开始检测数据库文件");

                // 2. 步骤2：开始执行数据库的创建|恢复
                //1，先创建主库
                LogHelper.WriteStepLog("创建数据库", "执行中", "开始创建主库：" + connEntity.DBFxMasterName);

                // RestoreDatabase gets only the entity and the target name, unlike
                // OldRestoreDatabase, which is handed a .bak path; a non-empty return string is
                // the failure message.
                string restoreResult = DbOperationHelper.RestoreDatabase(connEntity, connEntity.DBFxMasterName);
                if (!string.IsNullOrEmpty(restoreResult))
                {
                    dbResult.ErrorMessage = restoreResult;
                    LogHelper.WriteStepLog("创建数据库", "失败", "主库" + restoreResult);
                    return dbResult;
                }
                LogHelper.WriteStepLog("创建数据库", "执行中", "开始创建务库：" + connEntity.DBBusinessName);
                restoreResult = DbOperationHelper.RestoreDatabase(connEntity, connEntity.DBBusinessName);
                if (!string.IsNullOrEmpty(restoreResult))
                {
                    dbResult.ErrorMessage = restoreResult;
                    LogHelper.WriteStepLog("创建数据库", "失败", "业务库" + restoreResult);
                    return dbResult;
                }
                // ========== 执行SQL脚本 ==========
                dbResult = DbBusinessHelper.ExecuteUpgradeDb(connEntity);
                // ExecuteUpgradeDb's result object replaces dbResult, so its StatusMessage carries
                // forward until overwritten below; returning here skips the version check and the
                // account write.
                if (!string.IsNullOrEmpty(dbResult.ErrorMessage)) { return dbResult; }

                // A. 先从XML读取目标版本（优先配置）
                string targetVersion = ConfigHelper.GetConfigValue("VersionConfig/TargetS3Version", "7.3.0.0");

                // ========== 步骤3：版本号校验 ==========
                //此处校验master库，非业务库
                bool versionPass = DbVersionHelper.CheckVersionNumber(connEntity,connEntity.DBFxMasterName, targetVersion, out string checkResult);
                if (!versionPass)
                {
                    dbResult.ErrorMessage = checkResult;
                    LogHelper.WriteStepLog("版本校验", "失败", checkResult);
                    return dbResult;
                }

                // ========== 步骤4：写入FMD_S3Rights表中的账号相关信息 ==========

                bool bakResult=DbOperationHelper.WriteAccountInfo(connEntity, connEntity.DBBusinessName, out string bakMessage);
                // WriteAccountInfo targets the business database, while the version check above
                // targets the master one; its out message is used only on failure.
                if (!bakResult)
                {
                    dbResult.ErrorMessage = bakMessage;
                    LogHelper.WriteStepLog("执行安装包", "失败", bakMessage);
                    return dbResult;
                }

                // ========== 全部成功 ==========
                LogHelper.WriteStepLog("执行安装包", "成功", "所有bak文件还原完成且版本校验通过");
                // Reached only after both restores, both scripts, the version check and the
                // account write have all succeeded.
                dbResult.StatusMessage = "安装包还原完成，版本校验通过！";
                return dbResult;
            }
            catch (Exception ex)
            {
                string errMsg = "安装包执行异常：" + ex.Message;
                LogHelper.WriteStepLog("执行安装包", "异常", errMsg);
                dbResult.ErrorMessage = errMsg;
                return dbResult;
            }
        }

        /// <summary>
        /// 老版执行安装包（还原bak）
        /// </summary>
        /// <param name="connEntity">连接实体</param>
        /// <returns>执行结果</returns>
        public static DbOpResult OldExecuteInstallPackage(ConnectionEntity connEntity)
        {
            // Follows the same sequence as ExecuteInstallPackage, except that the databases are
            // restored from .bak files named in AppConfig.xml and the upgrade scripts are not run.
            DbOpResult dbResult = new DbOpResult();
            try
            {
                //每一步的日志，记录操作步骤
                LogHelper.WriteStepLog("执行安装包", "执行中", "开始还原bak文件");

                //先获取命令行工具运行目录
                var baseDir=GetToolsDir();

                // 步骤1：先从XML读取还原配置（优先配置）
                string masterBakRelative = ConfigHelper.GetConfigValue("RestoreConfig/MasterBakPath", "SysTools/fxmasterdb.bak");
                string businessBakRelative = ConfigHelper.GetConfigValue("RestoreConfig/BusinessBakPath", "SysTools/S3_Data.bak");

                // 步骤2：拼接bak完整路径
                string masterBakPath = Path.Combine(baseDir, masterBakRelative);
                // Path.Combine returns the configured value unchanged when it is already absolute,
                // so the config may hold full paths; a relative one such as SysTools/S3_Data.bak
                // resolves under the base directory.
                string businessBakPath = Path.Combine(baseDir, businessBakRelative);
                // 验证备份文件存在性
                if (!File.Exists(masterBakPath))
                {
                    string errMsg = "主库备份文件不存在：" + masterBakPath;
                    LogHelper.WriteStepLog("验证文件", "失败", errMsg);
                    dbResult.ErrorMessage = errMsg;
                    return dbResult;
                }
                // Both files are checked before either restore starts, so a missing business
                // backup stops the run before this method restores the master database.
                if (!File.Exists(businessBakPath))
                {
                    string errMsg = "业务库备份文件不存在：" + businessBakPath;
                    LogHelper.WriteStepLog("验证文件", "失败", errMsg);
                    dbResult.ErrorMessage = errMsg;
                    return dbResult;
                }

                // ========== 步骤2：基于配置的bak路径执行还原 ==========
                // 还原主库
                LogHelper.WriteStepLog("还原bak", "执行中", "开始还原主库：" + connEntity.DBFxMasterName);
                // The master database is restored before the business one; a failure here means
                // the business restore is not attempted.
                string restoreResult = DbOperationHelper.OldRestoreDatabase(connEntity, masterBakPath, connEntity.DBFxMasterName);
                if (!string.IsNullOrEmpty(restoreResult))
                {
                    dbResult.ErrorMessage = restoreResult;
                    LogHelper.WriteStepLog("还原bak", "失败", restoreResult);
                    return dbResult;
                }

                // 还原业务库
                LogHelper.WriteStepLog("还原bak", "执行中", "开始还原业务库：" + connEntity.DBBusinessName);
                restoreResult = DbOperationHelper.OldRestoreDatabase(connEntity, businessBakPath, connEntity.DBBusinessName);
                if (!string.IsNullOrEmpty(restoreResult))
                {
                    dbResult.ErrorMessage = restoreResult;
                    LogHelper.WriteStepLog("还原bak", "失败", restoreResult);
                    return dbResult;
                }

                // ========== 步骤3：版本号校验 ==========
                // A. 先从XML读取目标版本（优先配置）
                string targetVersion = ConfigHelper.GetConfigValue("VersionConfig/TargetS3Version", "7.3.0.0");
                // 执行校验
                bool versionPass = DbVersionHelper.CheckVersionNumber(connEntity, connEntity.DBFxMasterName, targetVersion, out string checkResult);
                // As in ExecuteInstallPackage, the version is read from the master database, not
                // the business one.
                if (!versionPass)
                {
                    dbResult.ErrorMessage = checkResult;
                    LogHelper.WriteStepLog("版本校验", "失败", checkResult);
                    return dbResult;
                }

                // ========== 步骤4：写入FMD_S3Rights表中的账号相关信息 ==========

                bool bakResult = DbOperationHelper.WriteAccountInfo(connEntity, connEntity.DBBusinessName, out string bakMessage);
                if (!bakResult)
                {
                    dbResult.ErrorMessage = bakMessage;
                    LogHelper.WriteStepLog("执行安装包", "失败", bakMessage);
                    return dbResult;
                }

                // ========== 全部成功 ==========
                LogHelper.WriteStepLog("执行安装包", "成功", "所有bak文件还原完成且版本校验通过");
                dbResult.StatusMessage = "安装包还原完成，版本校验通过！";
                return dbResult;
            }
            catch (Exception ex)
            {
                string errMsg = "安装包执行异常：" + ex.Message;
                LogHelper.WriteStepLog("执行安装包", "异常", errMsg);
                dbResult.ErrorMessage = errMsg;
                return dbResult;
            }
        }

        /// <summary>
        /// 执行升级数据库（执行SQL脚本）
        /// </summary>
        /// <param name="connEntity">连接实体</param>
        /// <returns>执行结果</returns>
        public static DbOpResult ExecuteUpgradeDb(ConnectionEntity connEntity)
        {
            // Script names are fixed, not read from AppConfig.xml: SqlScript/fxmasterdb.sql for
            // the master and SqlScript/S3_Data.sql for the business database, under the directory
            // from GetToolsDir.
            DbOpResult dbResult = new DbOpResult();
            try
            {
                LogHelper.WriteStepLog("执行数据库脚本", "执行中", "开始执行SQL脚本");

                //先获取命令行工具运行目录
                var toolsdir = GetToolsDir();

                // 主库SQL路径
                string masterSqlPath = Path.Combine(toolsdir, "SqlScript", "fxmasterdb.sql");
                // 业务库SQL路径
                string businessSqlPath = Path.Combine(toolsdir, "SqlScript", "S3_Data.sql");

                // 验证文件存在
                LogHelper.WriteStepLog("验证文件", "执行中", "主库SQL路径：" + masterSqlPath);
                // Both scripts must exist before either runs, so a missing S3_Data.sql stops the
                // method before the master script is executed.
                if (!File.Exists(masterSqlPath))
                {
                    string errMsg = "主库SQL文件不存在：" + masterSqlPath;
                    LogHelper.WriteStepLog("验证文件", "失败", errMsg);
                    dbResult.ErrorMessage= errMsg;
                    return dbResult;
                }
                LogHelper.WriteStepLog("验证文件", "成功", "主库SQL文件存在：" + masterSqlPath);

                LogHelper.WriteStepLog("验证文件", "执行中", "业务库SQL路径：" + businessSqlPath);
                if (!File.Exists(businessSqlPath))
                {
                    string errMsg = "业务库SQL文件不存在：" + businessSqlPath;
                    LogHelper.WriteStepLog("验证文件", "失败", errMsg);
                    dbResult.ErrorMessage = errMsg;
                    return dbResult;
                }
                LogHelper.WriteStepLog("验证文件", "成功", "业务库SQL文件存在：" + businessSqlPath);
                // StatusMessage is overwritten at each stage, so on success it names the business
                // database, the last one handled.
                dbResult.StatusMessage = "开始执行升级包SQL脚本...";

                // 执行主库SQL
                LogHelper.WriteStepLog("执行SQL", "执行中", "开始执行主库：" + connEntity.DBFxMasterName);
                // The master script runs first; if it returns an error string the business script
                // is not attempted.
                string executeResult = DbOperationHelper.ExecuteSqlScript(connEntity, masterSqlPath, connEntity.DBFxMasterName);
                if (!string.IsNullOrEmpty(executeResult))
                {
                    LogHelper.WriteStepLog("执行SQL", "失败", "主库SQL执行失败：" + executeResult);
                    dbResult.ErrorMessage = executeResult;
                    return dbResult;
                }
                LogHelper.WriteStepLog("执行SQL", "成功", "主库[" + connEntity.DBFxMasterName + "]SQL执行完成");
                dbResult.StatusMessage = "主库[" + connEntity.DBFxMasterName + "]SQL执行成功！";

                // 执行业务库SQL
                LogHelper.WriteStepLog("执行SQL", "执行中", "开始执行业务库：" + connEntity.DBBusinessName);
                executeResult = DbOperationHelper.ExecuteSqlScript(connEntity, businessSqlPath, connEntity.DBBusinessName);
                if (!string.IsNullOrEmpty(executeResult))
                {
                    LogHelper.WriteStepLog("执行SQL", "失败", "业务库SQL执行失败：" + executeResult);
                    dbResult.ErrorMessage = executeResult;
                    return dbResult;
                }
                LogHelper.WriteStepLog("执行SQL", "成功", "业务库[" + connEntity.DBBusinessName + "]SQL执行完成");
                dbResult.StatusMessage = "业务库[" + connEntity.DBBusinessName + "]SQL执行成功！";

                LogHelper.WriteStepLog("执行数据库脚本", "成功", "所有SQL脚本执行完成");
                // When called from ExecuteInstallPackage, this object becomes that method's
                // result.
                return dbResult;
            }
            catch (Exception ex)
            {
                string errMsg = "升级数据库脚本异常：" + ex.Message;
                LogHelper.WriteStepLog("执行数据库脚本", "异常", errMsg);
                dbResult.ErrorMessage = errMsg;
                return dbResult;
            }
        }

        /// <summary>
        /// 双库连接验证
        /// </summary>
        /// <param name="connEntity">连接实体</param>
        /// <returns>验证结果</returns>
        public static DbOpResult TestDualDbConnection(ConnectionEntity connEntity)
        {
            // Opens a master connection through DbConnectionService, then a business connection
            // built with the same server and login.
            DbOpResult dbResult = new DbOpResult();
            try
            {
                LogHelper.WriteStepLog("验证双库连接", "执行中", "开始验证主库+业务库连接");
                dbResult.StatusMessage = "验证数据库连接...";

                var dbConnService = new DbConnectionService(connEntity);
                LogHelper.WriteStepLog("验证连接", "执行中", "验证主库：" + connEntity.DBFxMasterName);
                string masterConnResult = dbConnService.TestConnection();
                // Only the exact literal "Success" counts as a pass; any other text, such as a
                // "Database connection failed：" message, is returned as the error.
                if (masterConnResult != "Success")
                {
                    LogHelper.WriteStepLog("验证连接", "失败", "主库连接失败：" + masterConnResult);
                    dbResult.ErrorMessage = masterConnResult;
                    return dbResult;
                }
                LogHelper.WriteStepLog("验证连接", "成功", "主库[" + connEntity.DBFxMasterName + "]连接正常");

                LogHelper.WriteStepLog("验证参数", "执行中", "验证业务库名称是否为空");
                // Checked before connecting because an empty name gives an empty Initial Catalog,
                // and SQL Server would then open the login's default database and let the test
                // pass without reaching the business database.
                if (string.IsNullOrEmpty(connEntity.DBBusinessName))
                {
                    string errMsg = "业务数据库名称不能为空！";
                    LogHelper.WriteStepLog("验证参数", "失败", errMsg);
                    dbResult.ErrorMessage = errMsg;
                    return dbResult;
                }
                LogHelper.WriteStepLog("验证参数", "成功", "业务库名称非空");

                LogHelper.WriteStepLog("验证连接", "执行中", "验证业务库：" + connEntity.DBBusinessName);
                // Unlike the master check, a failure here throws from Open and the catch below
                // turns it into ErrorMessage, prefixed with this method's own failure text.
                string bizConnString = dbConnService.GetConnectionString(connEntity.DBBusinessName);
                using (var conn = new SqlConnection(bizConnString))
                    conn.Open();
                LogHelper.WriteStepLog("验证连接", "成功", "业务库[" + connEntity.DBBusinessName + "]连接正常");

                dbResult.StatusMessage = "双库连接验证通过！";
                LogHelper.WriteStepLog("验证双库连接", "成功", "主库+业务库连接均正常");
                return dbResult;
            }
            catch (Exception ex)
            {
                string errMsg = "双库连接验证失败：" + ex.Message;
                LogHelper.WriteStepLog("验证双库连接", "异常", errMsg);
                dbResult.ErrorMessage = errMsg;
                return dbResult;
            }
        }
    }
}
