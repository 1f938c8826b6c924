/*
 * Records a menu-access event by passing menuname, eid and ip from a dictionary in LogData.Data to
 * the Gp_InsertEventLog stored procedure. Exceptions are caught, logged through the injected
 * ILogger and turned into false, so one bad entry does not stop the background writer.
 */
namespace TelriDor.Web.Logger
{
    using global::TelriDor.DbConnection;
    using System;
    using System.Collections.Generic;

    public class EventLogExecute : LoggerAction
    {
        private IDbContextFactory dbContext;
        private ILogger logObject;
        public EventLogExecute(ILogger logger, IDbContextFactory conn)
        {
            this.logObject = logger;
            this.dbContext = conn;
        }

        public override bool Execute(LogData logData)
        {
            // Entries without data are refused before any connection is opened.
            if (logData == null || logData.Data == null)
                return false;
            Dictionary<string, object> info = logData.Data as Dictionary<string, object>;
            int ireturn = 0;
            try
            {
                SqlDbParameters parame = new SqlDbParameters();
                parame.Add("@menuname", info.GetValue("menuname", string.Empty));
                parame.Add("@eid", info.GetValue("eid", 0));
                parame.Add("@ip", info.GetValue("ip", string.Empty));
                parame.Add("@returnValue", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                using (IDbContext db = dbContext.CreateDbContext(logData.ConnectionString))
                {
                    db.Execute("Gp_InsertEventLog", param: parame, transaction: db.Transaction, commandTimeout: null, commandType: System.Data.CommandType.StoredProcedure);
                    ireturn = parame.Get<int>("@returnValue");
                }
            }
            catch (Exception ex)
            {
                logObject.Error("[TelriDor]EventLogExecute", ex);
                return false;
            }
            // The procedure's output value decides the result: negative means failure, anything
            // else success.
            if (ireturn < 0)
            {
                logObject.Error("创建菜单操作日志失败，请确认后重试！");
                return false;
            }
            return true;
        }
    }

}
