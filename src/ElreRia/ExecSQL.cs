/*
 * Runs a SQL script file against a database by starting a command-line client with the server,
 * login, password, database and script path from a SqlEntity. It waits for the client to exit and
 * then sets the entity's MREvent so a thread waiting on that event can go on. ExecSQLScript starts
 * osql.exe from the application's base directory, and ExecuteSqlCmd starts sqlcmd by name without
 * the shell. Both take object, which fits the thread-start and thread-pool callback signature, and
 * set the event on success, on a missing script file and on an exception inside the try. QuoteArg
 * wraps each argument so that spaces, quotes and backslashes reach the client unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.IO;
using System.Diagnostics;
using S3UpdateTools;

public class ExecSQL
{
    public void ExecSQLScript(object obj)
    {
        UpdateTools uTool = new UpdateTools();
        SqlEntity sentity = (SqlEntity)obj;
        try
        {
            if (File.Exists(sentity.Path))
            {
                Process p = new Process();
                p.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory.ToString(), "osql.exe");
                p.StartInfo.Arguments = "-S " + QuoteArg(sentity.Service) + " -U" + QuoteArg(sentity.UserName) + " -P" + QuoteArg(sentity.Password) + " -d" + QuoteArg(sentity.DBName) + " -i" + QuoteArg(sentity.Path);
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.Start();
                // Blocks until the client has run the whole script, so MREvent below is set only
                // after the script has finished.
                p.WaitForExit();
                p.Close();
            }
            else
            {
                S3UpdateTools.Logs.Info(string.Format("------------数据库 {0} 执行 {1} 脚本失败(脚本文件不存在)--------------", sentity.DBName, UpdateTools.GetUpdateTypeStr(sentity.Type)));
                uTool._updateDbResult = uTool._updateDbResult && false ? true : false;
            }
            uTool._updateDbResult = uTool._updateDbResult;
            sentity.MREvent.Set();
        }
        catch (System.Exception ex)
        {
            uTool._updateDbResult = uTool._updateDbResult && false ? true : false;
            S3UpdateTools.Logs.Error(string.Format("------------数据库 {0} 执行 {1} 脚本失败--------------" + ex.Message, sentity.DBName, UpdateTools.GetUpdateTypeStr(sentity.Type)), ex);
            sentity.MREvent.Set();
        }
    }

    public void ExecuteSqlCmd(object obj)
    {
        SqlEntity sentity = (SqlEntity)obj;
        UpdateTools uTool = new UpdateTools();
        try
        {
            if (File.Exists(sentity.Path))
            {
                var start = new ProcessStartInfo
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    RedirectStandardError = false,
                    RedirectStandardOutput = false,
                    Arguments = "-S " + QuoteArg(sentity.Service) + " -U" + QuoteArg(sentity.UserName) + " -P" + QuoteArg(sentity.Password) + " -d" + QuoteArg(sentity.DBName) + " -i" + QuoteArg(sentity.Path),
                    FileName = "sqlcmd"
                };

                using (var process = new Process())
                {
                    process.StartInfo = start;
                    process.Start();
                    process.WaitForExit();

                    uTool._updateDbResult = uTool._updateDbResult;
                    sentity.MREvent.Set();
                }
            }
            else
            {
                S3UpdateTools.Logs.Info(string.Format("------------数据库 {0} 执行 {1} 脚本失败(脚本文件不存在)--------------", sentity.DBName, UpdateTools.GetUpdateTypeStr(sentity.Type)));
                uTool._updateDbResult = uTool._updateDbResult && false ? true : false;
                sentity.MREvent.Set();
            }
        }
        catch (Exception ex)
        {
            uTool._updateDbResult = uTool._updateDbResult && false ? true : false;
            S3UpdateTools.Logs.Error(string.Format("------------数据库 {0} 执行 {1} 脚本失败--------------" + ex.Message, sentity.DBName, UpdateTools.GetUpdateTypeStr(sentity.Type)), ex);
            sentity.MREvent.Set();
        }
    }

    /// <summary>
    /// Quotes one argument by the Windows command-line parsing rules: backslashes are literal
    /// except before a quote, where they must be doubled and the quote escaped. For example a\"b
    /// becomes "a\\\"b", the trailing backslash in C:\dir\ is doubled to give "C:\dir\\", and null
    /// becomes an empty pair of quotes.
    /// </summary>
    private static string QuoteArg(string value)
    {
        StringBuilder sb = new StringBuilder("\"");
        int slashes = 0;
        foreach (char c in value ?? string.Empty)
        {
            if (c == '\\')
            {
                slashes++;
                continue;
            }
            if (c == '"')
                sb.Append('\\', slashes * 2 + 1);
            else
                sb.Append('\\', slashes);
            sb.Append(c);
            slashes = 0;
        }
        // Doubles trailing backslashes so the closing quote is not read as escaped.
        sb.Append('\\', slashes * 2);
        sb.Append('"');
        return sb.ToString();
    }
}
