/*
 * Writes one base-data operation log row. Execute reads the values from the log data's dictionary
 * and passes them as parameters to the Gp_InsertBasOperateLog stored procedure. The procedure runs
 * on a context opened for the log's connection string. Success comes back as a bool, and failures
 * go to the injected logger instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TelriDor.DbConnection;

namespace TelriDor.Web.Logger.BasOperateLog
{
    /// <summary>
    /// 基础资料日志
    /// </summary>
    public class BasOperateLogExecute : LoggerAction
    {
        private IDbContextFactory dbContext;  
        private ILogger logObject;


        public BasOperateLogExecute(ILogger logger, IDbContextFactory conn)
        {
            this.logObject = logger;
            this.dbContext = conn;
        }

        public override bool Execute(LogData logData)
        {
            // A missing log or payload is rejected without writing anything to the logger.
            if (logData == null || logData.Data == null)
            {
                return false;
            }

            // If Data is not a Dictionary<string, object>, input is null. The parameter building
            // that uses it sits inside the try, so any exception it raises is caught and logged.
            var input = logData.Data as Dictionary<string, object>;

            int returnValue = 0;
            try
            {
                var parameters = new SqlDbParameters();

                parameters.Add("@BaseLogType", input.GetValue<int>("baselogtype"));
                // A missing operatetype falls back to BasOperateLogType.Null (0).
                parameters.Add("@OperateType", input.GetValue<BasOperateLogType>("operatetype", BasOperateLogType.Null));
                parameters.Add("@EID", input.GetValue<int>("eid"));
                parameters.Add("@IP", input.GetValue<string>("ip", string.Empty));
                parameters.Add("@OldValue", input.GetValue<string>("oldvalue", string.Empty));
                parameters.Add("@NewValue", input.GetValue<string>("newvalue", string.Empty)); 
                parameters.Add("@Remarks", input.GetValue<string>("remarks", string.Empty));
                // The procedure sets this output parameter, and it is read back only after Execute
                // returns.
                parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                using (var dbHelper = dbContext.CreateDbContext(logData.ConnectionString))
                {
                    dbHelper.Execute("Gp_InsertBasOperateLog", parameters, dbHelper.Transaction, commandType: CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@returnValue");
                }
            }
            catch (Exception exc)
            {
                logObject.Error("[TelriDor]BasOperateLogExecute", exc);
                return false;
            }
            // Only a negative procedure result counts as failure. For example, -1 logs the message
            // and returns false, while 0 or any positive value returns true.
            if (returnValue < 0)
            {
                logObject.Error("创建基础资料日志失败，请确认后重试！");
                return false;
            }
            return true;
        }
    }
}
