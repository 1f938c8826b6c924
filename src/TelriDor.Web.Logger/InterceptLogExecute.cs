/*
 * Inserts an intercept row into Logs_Intercept with the entry's ID, date and message, plus the
 * method name, target name and parameter text from an InterceptLog_Model in LogData.Data. One
 * extra column is added per configured session variable. The SQL is assembled on each call from
 * LogWriteHelper's setting and is guarded by a table-existence check. Failures are logged through
 * the injected ILogger and reported as false.
 */
namespace TelriDor.Web.Logger
{
    using global::TelriDor.DbConnection;
    using System;
    using System.Linq;
    using System.Text;

    public class InterceptLogExecute : LoggerAction
    {
        private IDbContextFactory dbContext;
        private ILogger logObject;
        public InterceptLogExecute(ILogger logger, IDbContextFactory conn)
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
                using (IDbContext db = dbContext.CreateDbContext(logData.ConnectionString))
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@LogID", logData.IdentityID);
                    parameters.Add("@log_date", logData.DateTime);
                    parameters.Add("@message", logData.Message);
                    string methodName = string.Empty, TargetName = string.Empty, paramsItems = string.Empty;
                    // If Data is null or of another type, the three fields stay empty strings and
                    // the row is still written with just the message and session columns.
                    if (logData.Data is InterceptLog_Model)
                    {
                        InterceptLog_Model model = logData.Data as InterceptLog_Model ?? new InterceptLog_Model();
                        methodName = model.MethodName;
                        TargetName = model.TargetName;
                        paramsItems = model.ParamsItems;
                    }
                    parameters.Add("@methodName", methodName);
                    parameters.Add("@targetName", TargetName);
                    parameters.Add("@paramsItems", paramsItems);
                    // A setting such as "UserId=LoginUserId" adds column UserId and parameter
                    // @UserId here. Its value is the one read from Session["LoginUserId"] on the
                    // request thread when the entry was queued.
                    foreach (var item in logData.SessionItems)
                    {
                        parameters.Add(string.Format("@{0}", item.Key), LogWriteHelper.GetSessionValue(logData, item.Key));
                    }
                    db.Execute(Executesql(), parameters);
                }
            }
            catch (Exception ex)
            {
                logObject.Error("[TelriDor]InterceptLogExecute异常", ex);
                return false;
            }
            return true;
        }
        private string Executesql()
        {
            string colummAppend = string.Empty, paramsAppend = string.Empty;
            LogWriteHelper.AppendStringBuilder(out colummAppend, out paramsAppend);

            StringBuilder sb = new StringBuilder();
            // Without a Logs_Intercept user table the statement does nothing and Execute still
            // returns true.
            sb.AppendLine($" IF  EXISTS(select 1 from dbo.sysobjects where id = object_id(N'[dbo].[Logs_Intercept]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) ");
            sb.AppendLine($" BEGIN");
            sb.Append("    INSERT INTO Logs_Intercept ( ");
            sb.Append($"LogID,[LogDate],msg,[methodName],targetName,paramsItems");
            if (!string.IsNullOrWhiteSpace(colummAppend))
            {
                sb.Append(colummAppend);
            }
            sb.Append("    ) ");
            // The appended session placeholders keep the VALUES list aligned with the column list,
            // because both are produced in the same order from one split of the setting.
            sb.AppendLine($"    VALUES(@LogID, @log_date, @message,@methodName,@targetName,@paramsItems");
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
