/*
 * Writes one BOM operation record by calling the Gp_InsertBomOperateLog stored procedure with
 * values from a string-keyed dictionary in LogData.Data. The connection is built from the entry's
 * connection string. Success is reported as a bool, and failures go to the injected ILogger
 * instead of being thrown, so LoggerManager's write loop keeps going.
 */
namespace TelriDor.Web.Logger.BomOperateLog
{
    using global::TelriDor.DbConnection;
    using System;
    using System.Collections.Generic;

    public class BomOperationLogExecute : LoggerAction
    {
        private IDbContextFactory dbContext;
        private ILogger logObject;
        public BomOperationLogExecute(ILogger logger, IDbContextFactory conn)
        {
            this.logObject = logger;
            this.dbContext = conn;
        }

        public override bool Execute(LogData logData)
        {
            if (logData == null || logData.Data == null)
                return false;
            Dictionary<string, object> info = logData.Data as Dictionary<string, object>;
            int ireturn = 0;
            try
            {
                SqlDbParameters parame = new SqlDbParameters();
                parame.Add("@OperateType", info.GetValue("operationtype", BomOperationType.Add));
                parame.Add("@EID", info.GetValue("eid", 0));
                // The time recorded is when the background writer runs this handler, not when the
                // entry was queued.
                parame.Add("@OperateTime", DateTime.Now);
                parame.Add("@bomtype", info.GetValue("bomtype", 0));
                parame.Add("@bomid", info.GetValue("bomid", 0));
                parame.Add("@pid", info.GetValue("pid", 0));
                parame.Add("@materialpid", info.GetValue("materialpid", 0));
                parame.Add("@operateip", info.GetValue("ip", string.Empty));
                parame.Add("@serjson", info.GetValue("serjson", string.Empty));
                parame.Add("@serjson2", info.GetValue("serjson2", string.Empty));
                // The procedure reports its outcome through this output parameter, which is read
                // only after Execute returns.
                parame.Add("@returnValue", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                using (IDbContext db = dbContext.CreateDbContext(logData.ConnectionString))
                {
                    db.Execute("Gp_InsertBomOperateLog", param: parame, transaction: db.Transaction, commandTimeout: null, commandType: System.Data.CommandType.StoredProcedure);
                    ireturn = parame.Get<int>("@returnValue");
                }
            }
            catch (Exception ex)
            {
                logObject.Error("[TelriDor]BillOperationLogExecute", ex);
                return false;
            }
            // Any negative return counts as a failed insert and is logged and reported as false;
            // zero and positive values count as success.
            if (ireturn < 0)
            {
                logObject.Error("创建单据日志失败，请确认后重试！");
                return false;
            }
            return true;
        }
    }

}
