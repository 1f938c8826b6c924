/*
 * Writes one bill operation log row, unless the log is a batch delete. Execute first hands the log
 * data to DeleteOperateWrite, and if that writes the batch it returns true at once. Otherwise the
 * data is read as a dictionary and sent as parameters to the Gp_InsertBillOperateLog stored
 * procedure. The procedure's @returnValue output decides success, and exceptions are logged and
 * turned into false.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TelriDor.DbConnection;

namespace TelriDor.Web.Logger.BillOperationLog
{
    /// <summary>
    /// 订单操作日志
    /// </summary>
    public class BillOperationLogExecute : LoggerAction
    {
        private IDbContextFactory dbContext;  
        private ILogger logObject;
        /// <summary>
        /// Built with the same logger and context factory as this class, so both write paths log
        /// and connect the same way.
        /// </summary>
        private readonly DeleteOperateWrite deleteWrite;

        public BillOperationLogExecute(ILogger logger, IDbContextFactory conn)
        {
            this.logObject = logger;
            this.dbContext = conn;
            this.deleteWrite = new DeleteOperateWrite(logger, conn);
        }
         
        public override bool Execute(LogData logData)
        {
            if (logData == null || logData.Data == null )
            {
                return false;
            }
            // DeleteOperateWrite returns false both for logs that are not batch deletes and when
            // its own write fails. In either case the code falls through to the single-row insert
            // with the same data.
            if (deleteWrite.Execute(logData))
            {
                return true;
            }
            var input = logData.Data as Dictionary<string, object>;

            int returnValue = 0;
            try
            {
                var parameters = new SqlDbParameters();
                // The key here is "operationtype", and a missing value defaults to
                // BillOperationType.Add (0).
                parameters.Add("@OperateType", input.GetValue<BillOperationType>("operationtype", BillOperationType.Add));
                parameters.Add("@OperateEID", input.GetValue<int>("operateeid"));
                parameters.Add("@IP", input.GetValue<string>("ip", string.Empty));
                // This uses the dictionary indexer, not GetValue. A missing key throws
                // KeyNotFoundException, which the catch below logs. A key that is present but null
                // is sent as 0L.
                parameters.Add("@BillnumberID", input["billnumberid"] ?? (object)0L);
                parameters.Add("@BillType", input.GetValue<int>("billtype"));
                parameters.Add("@BillCode", input.GetValue<string>("billcode", string.Empty));
                // A missing billdate becomes today's date formatted as yyyy-MM-dd, and draft
                // defaults to true.
                parameters.Add("@BillDate", input.GetValue<string>("billdate", DateTime.Now.ToString("yyyy-MM-dd")));
                parameters.Add("@Draft", input.GetValue<bool>("draft", true));
                parameters.Add("@RedWord", input.GetValue<int>("redword",0)); 
                parameters.Add("@BID", input.GetValue<int>("bid"));
                parameters.Add("@DealBID", input.GetValue<int>("dealbid"));
                parameters.Add("@EID", input.GetValue<int>("eid"));
                parameters.Add("@DID", input.GetValue<int>("did")); 
                parameters.Add("@NTotalMoney", input.GetValue<decimal>("ntotalmoney"));
                parameters.Add("@IfYearBill", input.GetValue<bool>("ifyearbill", false));
                parameters.Add("@IsIni", input.GetValue<bool>("isini", false));
                parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                using (var dbHelper = dbContext.CreateDbContext(logData.ConnectionString))
                {
                    dbHelper.Execute("Gp_InsertBillOperateLog", parameters, dbHelper.Transaction, commandType: CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@returnValue");
                }
            }
            catch (Exception exc)
            {
                logObject.Error("[TelriDor]BillOperationLogExecute", exc);
                return false;
            }
            // As with base-data logs, only a negative procedure result is a failure.
            if (returnValue < 0)
            {
                logObject.Error("创建单据日志失败，请确认后重试！");
                return false;
            }
            return true;
        }
    }
}
