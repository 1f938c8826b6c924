/*
 * Entry point of the console tool: it reads flags into static fields, builds one ConnectionEntity,
 * logs it with the password masked, then runs the selected stages in a fixed order. Install, file
 * copy, script upgrade and port update each run only while the shared DbOpResult has no error;
 * stages that return a DbOpResult replace it, and any error ends the run. The dual database
 * connection test and the acs.dat encryption then run in every mode. The process always ends
 * through ExitProgram, with exit code 0 only when every stage succeeds.
 */
using LinuxPackages.Helpers;
using LinuxPackages.Models;
using LinuxPackages.Services;
using Microsoft.Data.SqlClient;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.Json;

class Program
{
    // 全局静态参数（各型号独立）
    private static string _dbServer = string.Empty;
    private static string _dbUserName = string.Empty;
    private static string _dbPassword = string.Empty;
    private static string _dbBusinessName = string.Empty;
    private static string _dbFxMasterName = string.Empty;
    private static bool _installPackage = false;
    private static bool _upgradepackage = false;
    private static bool _upgradedb = false;
    private static string _programurl = string.Empty;
    private static string _port = "5005";  // 默认启动端口

    // 文件拷贝结果跟踪
    public static bool _updateProResult = false;
    static void Main(string[] args)
    {
        // Exceptions from argument parsing also land in the catch at the end, which logs the
        // message with its stack trace, writes it to standard error and exits with code 1.
        try
        {
            // 1. 解析参数
            ParseCommandLineArgs(args);


            // 2. 清空日志
            LogHelper.ClearStepLog();
            // The step log is cleared only after parsing succeeds, so a bad command line never
            // reaches ClearStepLog.
            LogHelper.WriteStepLog("程序启动", "执行中", "控制台加密程序开始执行");

            // 3. 构建连接实体
            var connEntity = new ConnectionEntity
            {
                DBServer = _dbServer,
                DBUserName = _dbUserName,
                DBPassword = _dbPassword,
                DBBusinessName = _dbBusinessName,
                DBFxMasterName = _dbFxMasterName,
                InstallPackage = _installPackage,
                UpgradePackage = _upgradepackage,
                Upgradedb = _upgradedb,
                ProgramUrl = _upgradepackage ? _programurl : "",
                Port=_port
            };

            // 日志中不记录明文密码
            var logEntity = JsonSerializer.Deserialize<ConnectionEntity>(JsonSerializer.Serialize(connEntity));
            // The serialize-deserialize round trip produces a separate copy, so masking the
            // password here leaves connEntity unchanged. ProgramUrl was filled only for the
            // upgrade package; otherwise it is empty, and UpdateKestrelPort falls back to the
            // parent of the base directory.
            logEntity.DBPassword = "******";
            var conFig = JsonSerializer.Serialize(logEntity, new JsonSerializerOptions
            {
                WriteIndented = true
            });
            LogHelper.WriteStepLog("参数初始化", "完整参数", conFig);
            LogHelper.WriteStepLog("参数初始化", "成功", "ConnectionEntity构建完成");

            // 4. 流程调度
            DbOpResult dbresult = new DbOpResult();

            // 4.1 安装包流程
            if (_installPackage)
            {
                // Install runs first so the restored databases exist before the later stages; its
                // result replaces the empty starting DbOpResult, whose empty ErrorMessage lets the
                // later guards pass when install is off.
                LogHelper.WriteStepLog("流程调度", "执行中", "触发安装包执行逻辑");
                dbresult = DbBusinessHelper.ExecuteInstallPackage(connEntity);
            }

            // 4.2 升级包流程（仅升级包，文件覆盖）
            //说明： 复制文件放在这里完成！
            if (_upgradepackage && string.IsNullOrEmpty(dbresult.ErrorMessage))
            {
                LogHelper.WriteStepLog("流程调度", "执行中", "触发升级包执行逻辑");
                LogHelper.WriteStepLog("流程调度", "执行中", "触发文件拷贝逻辑");
                string targetDir = _programurl;
                // The copy target is the raw --programurl value; a false return becomes the error
                // that blocks the remaining stages.
                _updateProResult = UpdateCopyFiles.CopyFolderFromParentDirectory("Files", targetDir);
                if (!_updateProResult)
                {
                    dbresult.ErrorMessage = "触发升级文件拷贝逻辑失败";
                }
            }

            // 4.3 升级数据库流程
            if (_upgradedb && string.IsNullOrEmpty(dbresult.ErrorMessage))
            {
                LogHelper.WriteStepLog("流程调度", "执行中", "触发升级数据库执行逻辑");
                // With both --installpackage and --upgradedb true, the scripts run twice, since
                // ExecuteInstallPackage already calls ExecuteUpgradeDb.
                dbresult = DbBusinessHelper.ExecuteUpgradeDb(connEntity);
            }

            //执行修改端口
            if (string.IsNullOrEmpty(dbresult.ErrorMessage))
            {
                LogHelper.WriteStepLog("流程调度", "执行中", "修改端口的执行逻辑");
                // Runs in every mode while no error is pending, so a missing appsettings.json
                // fails the run with exit code 1; an unchanged port counts as success.
                dbresult=AppSettingsHelper.UpdateKestrelPort(connEntity);
            }
            if (dbresult != null && !string.IsNullOrEmpty(dbresult.ErrorMessage))
            {
                LogHelper.WriteErrorLog(dbresult.ErrorMessage);
                LogHelper.WriteStepLog("流程调度", "失败", dbresult.ErrorMessage);
                ExitProgram(1);
                return;
            }

            // 4.3 双库连接验证
            LogHelper.WriteStepLog("流程调度", "执行中", "触发双库连接验证");
            // Runs even when no install or upgrade flag is set, so every successful run needs both
            // databases reachable.
            var testResult = DbBusinessHelper.TestDualDbConnection(connEntity);
            if (testResult != null && !string.IsNullOrEmpty(testResult.ErrorMessage))
            {
                LogHelper.WriteErrorLog(testResult.ErrorMessage);
                LogHelper.WriteStepLog("流程调度", "失败", testResult.ErrorMessage);
                ExitProgram(1);
                return;
            }

            // 4.4 加密流程（所有型号都执行——配置文件加密）
            LogHelper.WriteStepLog("流程调度", "执行中", "触发加密流程");
            var encryptResult = EncryptBusinessHelper.ExecuteEncryptFullFlow(connEntity);
            // Only the first item of the returned tuple is inspected, and Contains is
            // case-sensitive, so "error" in lower case is not treated as a failure.
            var result = encryptResult.Item1;
            if (result.Contains("Error") || result.Contains("failed"))
            {
                LogHelper.WriteStepLog("流程调度", "失败", result);
                ExitProgram(1);
                return;
            }
            LogHelper.WriteStepLog("流程调度", "成功", "全流程执行完成");
            ExitProgram(0);
        }
        catch (Exception ex)
        {
            string errMsg = $"执行失败：{ex.Message}\n{ex.StackTrace}";
            LogHelper.WriteStepLog("程序异常", "致命错误", errMsg);
            LogHelper.WriteErrorLog(errMsg);
            Console.Error.WriteLine(errMsg);
            ExitProgram(1);
        }
    }

    /// <summary>
    /// 命令行参数解析
    /// </summary>
    private static void ParseCommandLineArgs(string[] args)
    {
        // Flags match case-insensitively through ToLower, and each one reads the next element
        // through ++i, so a repeated flag keeps its last value. A flag given last with no value
        // throws IndexOutOfRangeException, which Main catches.
        if (args == null || args.Length == 0)
            throw new ArgumentException("未传入任何参数！请指定--server、--user等必要参数");

        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i].ToLower())
            {
                case "--server":
                    _dbServer = args[++i];
                    break;
                case "--user":
                    _dbUserName = args[++i];
                    break;
                case "--pwd":
                    _dbPassword = args[++i];
                    break;
                case "--business":
                    _dbBusinessName = args[++i];
                    break;
                case "--master":
                    _dbFxMasterName = args[++i];
                    break;
                case "--installpackage":
                    // bool.Parse accepts only true or false in any letter case; "1" or "yes"
                    // throws FormatException and ends the run with exit code 1.
                    _installPackage = bool.Parse(args[++i]);
                    break;
                case "--upgradepackage":
                    _upgradepackage = bool.Parse(args[++i]);
                    break;
                case "--programurl":
                    _programurl = args[++i];
                    break;
                case "--upgradedb":
                    _upgradedb = bool.Parse(args[++i]);
                    break;
                case "--port":
                     // The port is stored unchecked here; its 1-65535 range is validated in
                     // UpdateKestrelPort.
                     _port =args[++i];
                    break;
                default:
                    throw new ArgumentException($"未知参数：{args[i]}");
            }
        }

        // 必要参数校验
        if (string.IsNullOrEmpty(_dbServer))
            throw new ArgumentNullException("--server", "数据库地址不能为空");
        // Only server, user and password are required at parse time; of the database names, only
        // the business name is checked later, in TestDualDbConnection.
        if (string.IsNullOrEmpty(_dbUserName))
            throw new ArgumentNullException("--user", "数据库账号不能为空");
        if (string.IsNullOrEmpty(_dbPassword))
            throw new ArgumentNullException("--pwd", "数据库密码不能为空");
    }

    /// <summary>
    /// 程序退出
    /// </summary>
    private static void ExitProgram(int exitCode)
    {
        // Environment.Exit ends the process, so this entry is the last step-log line of every run.
        LogHelper.WriteStepLog("程序退出", "执行中", $"程序退出，退出码：{exitCode}");
        Environment.Exit(exitCode);
    }
}
