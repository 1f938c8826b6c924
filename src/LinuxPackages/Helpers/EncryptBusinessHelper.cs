/*
 * Runs the encryption workflow for a database connection: it clears the old error log, checks that
 * the required connection fields are filled, tests the main-database connection through
 * DbConnectionService, then calls CreateConnFile.Encrypt. Each stage writes step logs and stops at
 * its first failure. The result is a pair: on success the first item is Encrypt's returned string
 * and the second is a message that embeds it. On every failure, both items hold the same error
 * text.
 */
using LinuxPackages.Models;
using LinuxPackages.Services;
using System;
using System.IO;

namespace LinuxPackages.Helpers
{
    public static class EncryptBusinessHelper
    {
        /// <summary>
        /// 执行数据库连接加密操作
        /// </summary>
        public static (string encryptedConnStr, string rawTestResult) ExecuteEncryptFullFlow(ConnectionEntity connEntity)
        {
            // Declared outside the try so the catch can overwrite the last stage's status text.
            string rawTestResult = "";
            try
            {
                LogHelper.WriteStepLog("加密流程", "执行中", "开始执行加密全流程");

                // 1. 清空旧错误日志
                LogHelper.WriteStepLog("日志初始化", "执行中", "清空旧错误日志");
                if (File.Exists(LogHelper.ErrorLogPath))
                {
                    // The old error log is deleted first, and WriteErrorLog overwrites that file,
                    // so after a run it holds only this run's final outcome, whether success or
                    // failure.
                    File.Delete(LogHelper.ErrorLogPath);
                }
                LogHelper.WriteStepLog("日志初始化", "成功", "旧错误日志已清空");

                // 2. 字段校验
                rawTestResult = "Testing database connection...";
                LogHelper.WriteStepLog("参数校验", "执行中", "验证数据库配置是否完整");
                // All four fields must contain non-whitespace text. The main database name is
                // required because the connection test targets it.
                if (string.IsNullOrWhiteSpace(connEntity.DBServer) ||
                    string.IsNullOrWhiteSpace(connEntity.DBUserName) ||
                    string.IsNullOrWhiteSpace(connEntity.DBPassword) ||
                    string.IsNullOrWhiteSpace(connEntity.DBFxMasterName))
                {
                    rawTestResult = "Error: Please fill in complete database configuration information!";
                    LogHelper.WriteStepLog("参数校验", "失败", rawTestResult);
                    LogHelper.WriteErrorLog(rawTestResult);
                    return (rawTestResult, rawTestResult);
                }
                LogHelper.WriteStepLog("参数校验", "成功", "数据库配置信息完整");

                // 3. 先测试连接
                LogHelper.WriteStepLog("连接测试", "执行中", $"测试主库连接：{connEntity.DBFxMasterName}");
                var dbService = new DbConnectionService(connEntity);
                rawTestResult = dbService.TestConnection();
                // Success is detected by the substring Success in TestConnection's text, and any
                // other text is returned as the error.
                if (!rawTestResult.Contains("Success"))
                {
                    LogHelper.WriteStepLog("连接测试", "失败", rawTestResult);
                    LogHelper.WriteErrorLog(rawTestResult);
                    return (rawTestResult, rawTestResult);
                }
                LogHelper.WriteStepLog("连接测试", "成功", "主库连接正常");

                // 4. 执行加密流程
                rawTestResult = "Database connection successful, starting encryption...";
                LogHelper.WriteStepLog("执行加密", "执行中", "调用CreateConnFile.Encrypt()生成加密文件");
                var encryptHelper = new CreateConnFile(connEntity);
                string cryptToStr = encryptHelper.Encrypt();

                // A null or empty string from Encrypt counts as failure.
                if (!string.IsNullOrEmpty(cryptToStr))
                {
                    rawTestResult = "Encryption successful! File saved to: " + cryptToStr;
                    LogHelper.WriteStepLog("执行加密", "成功", "加密文件生成完成：" + cryptToStr);
                    LogHelper.WriteStepLog("加密流程", "成功", "加密全流程执行完成");
                    // The success message is also written to the error log file, so that file
                    // records the last result even when nothing failed.
                    LogHelper.WriteErrorLog(rawTestResult);
                    return (cryptToStr, rawTestResult);
                }
                else
                {
                    rawTestResult = "Encryption failed, please check input!";
                    LogHelper.WriteStepLog("执行加密", "失败", rawTestResult);
                    LogHelper.WriteErrorLog(rawTestResult);
                    return (rawTestResult, rawTestResult);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any stage, including deleting the log file, are reported in the
                // same pair shape as the other failures.
                rawTestResult = "Error: " + ex.Message;
                LogHelper.WriteStepLog("加密流程", "异常", rawTestResult);
                LogHelper.WriteErrorLog(rawTestResult);
                return (rawTestResult, rawTestResult);
            }
        }
    }
}
