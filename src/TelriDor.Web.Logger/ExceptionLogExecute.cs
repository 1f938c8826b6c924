/*
 * Inserts an exception row into Logs_Exception using SQL assembled on each call. The fixed columns
 * are LogID, LogDate, msg and Exception, plus one extra column per session variable configured in
 * LogWriteHelper. The session values captured when the entry was queued supply the extra
 * parameters, so the column list and the parameter names both depend on the same setting. Errors
 * are logged and returned as false.
 */
namespace TelriDor.Web.Logger
{
    using global::TelriDor.DbConnection;
    using System;
    using System.Linq;
    using System.Text;

    public class ExceptionLogExecute : LoggerAction
    {
        private IDbContextFactory dbContext;
        private ILogger logObject;
        public ExceptionLogExecute(ILogger logger, IDbContextFactory conn)
        {
            this.logObject = logger;
            this.dbContext = conn;
        }

        public override bool Execute(LogData logData)
        {
            try
            {
                if (logData == null)
                    return false;
                Exception exception = logData.Exception;
                string stackTrace = string.Empty;
                // Only the stack trace is stored in the Exception column, not the exception's
                // message or type; without an exception the column gets an empty string.
                if (exception != null)
                {
                    stackTrace = exception.StackTrace;
                }
                using (IDbContext db = dbContext.CreateDbContext(logData.ConnectionString))
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@LogID", logData.IdentityID);
                    parameters.Add("@log_date", logData.DateTime);
                    parameters.Add("@message", logData.Message);
                    parameters.Add("@exception", stackTrace);
                    // Adds one parameter per captured session item, named after its key, which
                    // matches the @column placeholders that AppendStringBuilder builds from the
                    // same LogSessionVar setting.
                    foreach (var item in logData.SessionItems)
                    {
                        parameters.Add(string.Format("@{0}", item.Key), LogWriteHelper.GetSessionValue(logData, item.Key));
                    }
                    db.Execute(Executesql(), parameters);
                }
            }
            catch (Exception ex)
            {
                logObject.Error("[TelriDor]ExceptionLogExecute异常", ex);
                return false;
            }
            return true;
        }

        private string Executesql()
        {
            string colummAppend = string.Empty, paramsAppend = string.Empty;
            LogWriteHelper.AppendStringBuilder(out colummAppend, out paramsAppend);
            StringBuilder sb = new StringBuilder();

            // The insert runs only if a user table named Logs_Exception exists; otherwise nothing
            // is written and Execute still returns true.
            sb.AppendLine($" IF  EXISTS(select 1 from dbo.sysobjects where id = object_id(N'[dbo].[Logs_Exception]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) ");
            sb.AppendLine($" BEGIN");
            sb.Append("    INSERT INTO Logs_Exception ( ");
            sb.Append($"LogID,[LogDate],[msg],[Exception]");
            if (!string.IsNullOrWhiteSpace(colummAppend))
            {
                sb.Append(colummAppend);
            }
            sb.Append("    ) ");
            sb.AppendLine($"    VALUES (@LogID, @log_date, @message, @exception ");
            // Both appended strings begin with a comma, for example ",UserId" and ",@UserId", so
            // they extend the column and value lists directly; they are either both empty or both
            // non-empty.
            if (!string.IsNullOrWhiteSpace(colummAppend))
            {
                sb.Append(paramsAppend);
            }
            sb.Append("  ) ");
            sb.AppendLine($" END");
            return sb.ToString();
        }
    }

}
