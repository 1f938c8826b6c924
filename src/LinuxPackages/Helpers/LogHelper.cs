/*
 * Writes the workflow logs next to the application: a step log that grows by one appended line per
 * call, and an error log that each write replaces. When writing fails, a fallback file in
 * AppContext.BaseDirectory receives a note about the failure instead.
 */
using System;
using System.IO;
using System.Text;

namespace LinuxPackages.Helpers
{
    public static class LogHelper
    {
        public static string StepLogPath => Path.Combine(GetLogDir(), "EncryptStep.log");
        public static string ErrorLogPath => Path.Combine(GetLogDir(), "EncryptError.log");

        private static string GetLogDir()
        {
            // BaseDirectory normally ends with a separator, so GetDirectoryName returns the same
            // directory without the trailing separator. The directory is created on every path
            // lookup.
            string dir = Path.GetDirectoryName(AppContext.BaseDirectory) ?? AppContext.BaseDirectory;
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void WriteStepLog(string step, string status, string detail = "")
        {
            try
            {
                // One pipe-separated line per call, with millisecond timestamps.
                string log = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] | {step} | {status} | {detail}\n";
                File.AppendAllText(StepLogPath, log, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "EncryptStep_Fallback.log"),
                    $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] 日志写入失败：{ex.Message}\n", Encoding.UTF8);
            }
        }

        public static void WriteErrorLog(string errorMessage)
        {
            try
            {
                string log = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] 错误：{errorMessage}\n";
                // WriteAllText replaces the file, so it keeps only the latest error.
                File.WriteAllText(ErrorLogPath, log, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // The fallback also replaces its file, and it keeps the original message after the
                // write error.
                File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "EncryptError_Fallback.log"),
                    $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] 错误日志写入失败：{ex.Message}\n原错误：{errorMessage}", Encoding.UTF8);
            }
        }

        public static void ClearStepLog()
        {
            try
            {
                if (File.Exists(StepLogPath))
                {
                    // The file is emptied rather than deleted, and any exception is ignored.
                    File.WriteAllText(StepLogPath, string.Empty, Encoding.UTF8);
                }
            }
            catch { }
        }
    }
}
