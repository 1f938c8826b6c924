/*
 * Turns a batch-delete log, one hash object per deleted bill, into INSERT ... SELECT ... FROM
 * (VALUES ...) statements for dbo.Bill_DeleteOperateLog, all run in one Execute call. It acts only
 * when the log type is BillBatchDelete, the data is an IHashObjectList and a connection string is
 * present. Otherwise it returns false so the caller can take its single-row path. joinListSQL
 * assembles the text from joinSQL_Values_before, one joinSQL_Values call per row and
 * joinSQL_Values_After, starting a new statement after every three rows. Values are written
 * straight into the SQL text, with single quotes doubled in string fields.
 */
using System;
using System.Linq;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.DbConnection;

namespace TelriDor.Web.Logger.BillOperationLog
{
    /// <summary>
    /// 写入单据批量删除的日志
    /// </summary>
    public class DeleteOperateWrite
    {
        private IDbContextFactory dbFacotrty;
        private ILogger logObject;

        public DeleteOperateWrite(ILogger logger, IDbContextFactory dbFacotrty)
        {
            this.dbFacotrty = dbFacotrty;

            this.logObject = logger;
        }
        /// <summary>
        /// 写入批量删除的日志
        /// </summary>
        /// <param name="logData"></param>
        /// <returns></returns>
        public bool Execute(LogData logData)
        {
            try
            { 
                if (logData == null || logData.Data == null)
                {
                    return false;
                }

                // Every other log type returns false here; BillOperationLogExecute relies on this
                // to fall through to its own insert.
                if (logData.LogType != LogTypeItems.BillBatchDelete)
                    return false;

                var list = logData.Data as IHashObjectList;
                if (list == null)
                {
                    return false;
                }
                if (string.IsNullOrWhiteSpace(logData.ConnectionString))
                {
                    return false;
                }

                StringBuilder stb = new StringBuilder();
                this.joinListSQL(list, stb);
                // An empty list makes joinListSQL append nothing, so no command is sent and false
                // is returned.
                if (string.IsNullOrWhiteSpace(stb.ToString()))
                {
                    return false;
                }

                using (var dbHelper = dbFacotrty.CreateDbContext(logData.ConnectionString))
                {
                    // The whole batch goes as a single command with no parameters, on the
                    // context's transaction.
                    dbHelper.Execute(stb.ToString(), null, dbHelper.Transaction);
                }
                return true;
            }
            catch (Exception exp)
            {
                // Errors are logged and end in false, so the caller then tries its single-row
                // insert.
                logObject.Error("[TelriDor]DeleteOperateWrite批量删除的日志写入失败", exp);
            }
            return false;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' literal; for example, a'b
        /// becomes a''b. A null value becomes an empty string.
        /// </summary>
        static string sqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// i is the row's position within the current statement, and a nonzero i puts a comma
        /// before the row. The operate type is always BatchDelete (32), booleans are written as 1
        /// or 0, and a missing operatetime becomes the current time.
        /// </summary>
        void joinSQL_Values(int i, IHashObject item, StringBuilder stb)
        {
            int operatetype = (int)BillOperationType.BatchDelete;

            int operateEID = item.GetValue("operateeid", 0);
            string operateTime = item.GetValue("operatetime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            string IP = item.GetValue("ip", "");
            long billnumberID = item.GetValue("billnumberid", 0L);
            int billType = item.GetValue("billtype", 0);
            string billCode = item.GetValue("billcode", "");
            int draft = item.GetValue("draft", false) ? 1 : 0;
            int kInID = item.GetValue("kinid",0);
            int kOutID = item.GetValue("koutid", 0);
            int bid = item.GetValue("bid", 0);
            int dealbid = item.GetValue("dealbid", 0);
            int eid = item.GetValue("eid", 0);
            int did = item.GetValue("did", 0);
            decimal nTotalmoney = item.GetValue("ntotalmoney", 0m);
            int ifyearbill = item.GetValue("ifyearbill", false) ? 1 : 0;
            int isini = item.GetValue("isini", false) ? 1 : 0;
            string billdate = item.GetValue("billdate", DateTime.Now.ToString("yyyy-MM-dd"));
            if (i > 0)
            {
                stb.Append(",");
            }
            stb.Append("(");
            // The order of these values must match the column list in joinSQL_Values_After. String
            // fields are quoted, and numbers are written bare.
            stb.Append(string.Format(" {0},{1},'{2}','{3}',{4},{5},'{6}',",
                operatetype, operateEID, sqlText(operateTime), sqlText(IP), billnumberID, billType, sqlText(billCode)));
            stb.Append(string.Format(" '{0}',{1},{2},{3},{4},{5},{6},{7},{8},{9},{10} ",
                 sqlText(billdate), draft, kInID,kOutID, bid,dealbid,eid,did, nTotalmoney, ifyearbill, isini));
            stb.Append(" )");
        }

        void joinSQL_Values_before(StringBuilder stb)
        {
            // The leading semicolon separates this statement from the one before it when a batch
            // is split.
            stb.Append(";INSERT INTO dbo.Bill_DeleteOperateLog");
            stb.Append(@"(OperateType, OperateEID, OperateTime, IP, BillnumberID, 
                                    BillType, BillCode, BillDate, Draft, KInID, KOutID, BID, DealBID, EID, DID, NTotalMoney, IfYearBill, IsIni)");

            stb.Append(@"SELECT OperateType, OperateEID, OperateTime, IP, BillnumberID, 
                                    BillType, BillCode, BillDate, Draft, KInID, KOutID, BID, DealBID, EID, DID, NTotalMoney, IfYearBill, IsIni");
            stb.Append(" FROM(VALUES");
        }

        void joinSQL_Values_After(StringBuilder stb)
        {
            // Closes the VALUES list and names the derived table's columns in the order
            // joinSQL_Values writes them. The SELECT above reads them by these names.
            stb.Append(@" )tb(operatetype, operateeid, operatetime, ip, billnumberid, billtype, billcode, billdate, draft,
                             kinid, koutid, bid, dealbid, eid, did, ntotalmoney, ifyearbill, isini);");
        }

        /// <summary>
        /// With 7 items, rows 1–3 reach i=3 with count 3&lt;7, so the statement closes and a new
        /// one opens. Rows 4–6 do the same at count 6. Row 7 goes alone and the final call closes
        /// it, giving statements of 3, 3 and 1 rows. With exactly 3 items, count 3 is not below 3,
        /// so no empty statement is opened.
        /// </summary>
        void joinListSQL(IHashObjectList list, StringBuilder stb)
        {
            if (list.Count <= 0)
                return;

            int i = 0;
            int count = 0;
            this.joinSQL_Values_before(stb);
            foreach (var item in list)
            {
                joinSQL_Values(i, item, stb);

                i++;
                count++;
                if (i > 2 && count < list.Count)
                {
                    this.joinSQL_Values_After(stb);
                    this.joinSQL_Values_before(stb);
                    i = 0;
                }
            }
            this.joinSQL_Values_After(stb);
        }
    }
}
