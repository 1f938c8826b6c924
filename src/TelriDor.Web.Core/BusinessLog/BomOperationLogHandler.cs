/*
 * Writes BOM operation log rows after a bill method returns. RecordLog reads the BillResultOutput
 * result and the first method argument, and builds a lower-case keyed dictionary of fields: eid,
 * ip, operation type, the argument's public properties and the BOM id. It then has
 * SerializeBOMData attach JSON snapshots of the BOM read from the database and passes each row to
 * LogWrite.BomOperation. RecordBillOperationLog skips the dictionary path and inserts rows through
 * a stored procedure on a caller-supplied context and transaction. GetIP supplies the client
 * address to both paths, and any exception inside RecordLog is caught and logged rather than
 * rethrown.
 */
using Galbenia.Dependency;
using System.Data;
using System.Reflection;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BomOperateLog;
using TelriDor.Web.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System;

namespace TelriDor.Web.Core.BusinessLog
{
    [IocServiceNamed("BOM_OPERATIONLOG_HANDLE")]
    public class BomOperationLogHandler : IOperationLogHandler, ITransientDependency
    {
        /// <summary>
        /// Acts only when the result is a BillResultOutput with a non-null Result and a non-null
        /// first argument; otherwise it returns without writing anything.
        /// </summary>
        public void RecordLog(MethodInfo methodInfo, object[] methodParams, object result, OperationLogAttribute operationLogAttribute)
        {
            try
            {
                var bomOperationLoggerAttribute = operationLogAttribute as BomOperationLogAttribute;

                #region 业务单据
                if ((result as Core.Billings.BillResultOutput) != null && (result as Core.Billings.BillResultOutput).Result != null)
                {
                    // && binds tighter than ||, so any success (WithOk) or WithAuditConfirm result is
                    // logged, while an Error result is logged only when BillNumberid is above
                    // zero.
                    if ((result as Core.Billings.BillResultOutput).Result.Type == Core.Billings.MsgType.WithOk
                        || (result as Core.Billings.BillResultOutput).Result.Type == Core.Billings.MsgType.WithAuditConfirm
                        || (result as Core.Billings.BillResultOutput).Result.State == Core.Billings.BillHandleState.Error
                        && (result as Core.Billings.BillResultOutput).Result.BillNumberid > 0)
                    {
                        // The first argument is either a List<int> of BOM ids (cancel and
                        // reconsider) or a DTO whose public properties become log fields.
                        if (methodParams.Count() > 0 && methodParams[0] != null)
                        {
                            var _bomParam = methodParams[0];
                            Dictionary<string, object> dicbomoperate = new Dictionary<string, object>();
                            dicbomoperate.Add("eid", SessionManager.EID);
                            dicbomoperate.Add("ip", GetIP());
                            dicbomoperate.Add("operationtype", bomOperationLoggerAttribute.OperationType);

                            // Result.MetaData must unbox to int for the (int) cast on the bomtype
                            // value below, or the cast throws and the outer catch logs it.
                            if (bomOperationLoggerAttribute.OperationType == BomOperationType.BomCancel ||
                                bomOperationLoggerAttribute.OperationType == BomOperationType.BomReconsider)
                            {
                                dicbomoperate.Add("bomtype", (result as Core.Billings.BillResultOutput).Result.MetaData);
                                dicbomoperate.Add("materialpid", 0);
                                dicbomoperate.Add("pid", 0);
                                // One dictionary serves every id: bomid, serjson and serjson2 are
                                // overwritten on each pass before the row is written, so each id
                                // produces one row carrying its own snapshot.
                                foreach (var bomid in _bomParam as List<int>)
                                {
                                    dicbomoperate["bomid"] = bomid;
                                    SerializeBOMData((int)dicbomoperate["bomtype"], bomid, dicbomoperate);
                                    LogWrite.BomOperation(dicbomoperate);
                                }
                                // Returning here skips the property copy and the single-row logic
                                // below.
                                return;
                            }
                            // The ContainsKey check keeps the eid, ip and operationtype already
                            // set, so a property with one of those names in any case is ignored,
                            // and of two properties differing only in case the first one
                            // enumerated wins.
                            foreach (var property in _bomParam.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                            {
                                if (!dicbomoperate.ContainsKey(property.Name.ToLower()))
                                {
                                    dicbomoperate.Add(property.Name.ToLower(), property.GetValue(_bomParam));
                                }
                            }
                            // The logged bomid is the id the bill operation reported, not the
                            // argument's bomid, which for a new bill is zero or below.
                            long bomid_new = (result as Core.Billings.BillResultOutput).Result.BillNumberid;
                            // bomtype must come from an argument property boxed as int. Type 1
                            // rows carry zero material and parent ids, while other types take
                            // materialpid from the pid of the first detail item.
                            if ((int)dicbomoperate["bomtype"] == 1)
                            {
                                dicbomoperate.Add("materialpid", 0);
                                dicbomoperate.Add("pid", 0);
                            }
                            else
                            {
                                // The null-conditional chain yields null when detail, its
                                // converted list or its first item is null.
                                dicbomoperate.Add("materialpid", dicbomoperate["detail"]?.ToHashObjectList()?.FirstOrDefault()?["pid"]);
                            }
                            // No context is passed, so the snapshot is read through a context
                            // SerializeBOMData creates itself, keyed by the reported id.
                            SerializeBOMData((int)dicbomoperate["bomtype"], bomid_new, dicbomoperate);

                            #region 特殊处理保存并审核方法
                            // Save-and-audit emits up to two rows: a bomid of zero or below means
                            // a new or modified bill, so the first row keeps the save (or
                            // Modify when negative) and the final row is BomCancel; a positive
                            // bomid means an existing bill being audited, logged as Auditing then
                            // BomCancel.
                            if (bomOperationLoggerAttribute.OperationType == BomOperationType.Save_BomDevelopment)
                            {
                                // ifaudit is read from the argument's properties and must be a
                                // boxed bool; saveoraudit below must likewise be a boxed int.
                                if ((bool)dicbomoperate["ifaudit"])
                                {
                                    if (Convert.ToInt64(dicbomoperate["bomid"]) <= 0)
                                    {
                                        // The first row is written from a copy, so switching
                                        // operationtype to BomCancel afterwards does not alter the
                                        // row already handed to the logger.
                                        var newDicbomoperate = new Dictionary<string, object>(dicbomoperate);
                                        if (Convert.ToInt64(dicbomoperate["bomid"]) < 0)
                                        {
                                            newDicbomoperate["operationtype"] = BomOperationType.Modify;
                                        }
                                        newDicbomoperate["bomid"] = bomid_new;
                                        LogWrite.BomOperation(newDicbomoperate);
                                        dicbomoperate["operationtype"] = BomOperationType.BomCancel;
                                    }
                                    else
                                    {
                                        LogWrite.BomOperation(new Dictionary<string, object>(dicbomoperate)
                                        {
                                            ["operationtype"] = BomOperationType.Auditing,
                                            ["bomid"] = bomid_new
                                        });
                                        dicbomoperate["operationtype"] = BomOperationType.BomCancel;
                                    }
                                }
                                else
                                {
                                    // Without audit, a negative bomid gives one Modify row and
                                    // zero gives one row keeping Save_BomDevelopment. A positive
                                    // bomid gives Auditing; for example, bomid 7 with saveoraudit
                                    // 1 writes an Auditing row and then a BomReconsider row, both
                                    // with the reported id.
                                    if (Convert.ToInt64(dicbomoperate["bomid"]) < 0)
                                    {
                                        dicbomoperate["operationtype"] = BomOperationType.Modify;
                                    }
                                    else if (Convert.ToInt64(dicbomoperate["bomid"]) > 0)
                                    {
                                        dicbomoperate["operationtype"] = BomOperationType.Auditing;
                                        if ((int)dicbomoperate["saveoraudit"] == 1)
                                        {
                                            LogWrite.BomOperation(new Dictionary<string, object>(dicbomoperate)
                                            {
                                                ["bomid"] = bomid_new
                                            });
                                            dicbomoperate["operationtype"] = BomOperationType.BomReconsider;
                                        }
                                    }
                                }
                                // Every Save_BomDevelopment branch ends by writing the final row
                                // with the reported id.
                                dicbomoperate["bomid"] = bomid_new;
                                LogWrite.BomOperation(dicbomoperate);
                            }
                            #endregion
                            else
                            {
                                dicbomoperate["bomid"] = bomid_new;
                                LogWrite.BomOperation(dicbomoperate);
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Logging failures are recorded here and not rethrown, so the intercepted call's
                // result is unaffected by them.
                Logger.Error("[TelriDor]BomOperationLogHandler.RecordLog", ex);
            }
        }

        /// <summary>
        /// Address precedence is the X-Forwarded-For header, then REMOTE_ADDR, then
        /// UserHostAddress. An empty string is returned when there is no current HTTP context or
        /// request.
        /// </summary>
        public static string GetIP()
        {
            if (System.Web.HttpContext.Current == null)
            {
                return string.Empty;
            }
            var request = System.Web.HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }
            string temUserIP = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(temUserIP))
            {
                temUserIP = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(temUserIP))
            {
                temUserIP = request.UserHostAddress;
            }
            string _IPREG = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(temUserIP) && System.Text.RegularExpressions.Regex.IsMatch(temUserIP, _IPREG))
            {
                return temUserIP;
            }
            return "127.0.0.1";
        }

        /// <summary>
        /// Resolved once when the type initializes and shared by every instance and by the static
        /// methods.
        /// </summary>
        private static ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        /// <summary>
        /// Ids of zero or below are skipped. Each remaining id gets its own snapshot and one insert
        /// through Gp_InsertBomOperateLog, with pid and materialpid fixed at zero.
        /// </summary>
        public static void RecordBillOperationLog(List<int> bomids, int bomtype, BomOperationType type, IDbContext dbContext)
        {
            foreach (var bomid in bomids)
            {
                if (bomid > 0)
                {
                    var inputdto = new Dictionary<string, object>();
                    // Passing the caller's context makes the snapshot queries run on its
                    // connection and transaction, so they see the caller's uncommitted changes.
                    SerializeBOMData(bomtype, bomid, inputdto, dbContext);
                    var parms2 = new SqlDbParameters();
                    parms2.Add("@OperateType", type);
                    parms2.Add("@EID", SessionManager.EID);
                    parms2.Add("@OperateTime", DateTime.Now);
                    parms2.Add("@bomtype", bomtype);
                    parms2.Add("@bomid", bomid);
                    parms2.Add("@pid", 0);
                    parms2.Add("@materialpid", 0);
                    parms2.Add("@operateip", GetIP());
                    parms2.Add("@serjson", inputdto["serjson"]);
                    parms2.Add("@serjson2", inputdto["serjson2"]);
                    parms2.Add("@returnValue", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                    // Running on dbContext.Transaction ties the log rows to the caller's
                    // transaction, so they commit or roll back with its work.
                    dbContext.Execute("Gp_InsertBomOperateLog", parms2, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);//直接生成日志
                }
            }
        }
        /// <summary>
        /// Always sets both serjson and serjson2 in inputdto. bomType 0 takes the standard BOM
        /// branch and any other value the order BOM branch; when no context is given, a new one is
        /// created from the factory.
        /// </summary>
        public static void SerializeBOMData(int bomType, long bomId, Dictionary<string, object> inputdto, IDbContext dbContext = null)
        {
            if (dbContext == null) dbContext = IocInstance.Resolve<IDbContextFactory>().Create();
            if (bomType == 0)
            {
                // The index row is the root object; detail rows, side products and procedures are
                // attached to it as properties before the whole object is serialized.
                dynamic detailResult = dbContext.QueryFirstOrDefault("Web_LoadBomIndex", new { bomId }, dbContext.Transaction, null, CommandType.StoredProcedure);
                var tempResult =
                    dbContext.Query("Web_LoadBomDetail", new { bomId }, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                if (tempResult != null && tempResult.Any())
                {
                    // Range-loss rows are loaded once per BOM and then given to each detail row
                    // whose Id equals their DetailId, rather than queried per detail.
                    var rangeDetailResult = dbContext.Query("select * from Bas_BomDetail_RangeLoss where bomid=@bomid", new { bomId }, dbContext.Transaction, true).ToList();
                    tempResult.ForEach(a => a.Detailrangelist = rangeDetailResult.Where(b => b.DetailId == a.Id).ToList());
                }
                var sideproducts = dbContext.Query("Web_LoadBomSideProduct", new { bomId }, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                var processResults = dbContext.Query("Web_LoadBomProcedure", new { bomId }, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                detailResult.detail = tempResult;
                detailResult.sideproducts = sideproducts;
                detailResult.procedures = processResults;
                inputdto["serjson"] = JObject.FromObject(detailResult).ToString();
                // The key is still set so readers such as RecordBillOperationLog find serjson2
                // when indexing inputdto.
                inputdto["serjson2"] = "";//无需序列化
            }
            else
            {
                // Here bomId names an order BOM; its joined order bill row supplies
                // OrderBillNumberID, OrderBillID and pid for the queries that follow.
                dynamic bomLastOrder = dbContext.QueryFirstOrDefault("select *,b.pid from Bas_OrderBomIndex a inner join Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillType=b.BillType and a.OrderBillID=b.ID where bomid=@bomId", new { bomId }, dbContext.Transaction);
                dynamic orderBom = dbContext.QueryFirstOrDefault("Web_OrderBomById", new { pid = bomLastOrder.OrderBillNumberID, orderid = bomLastOrder.OrderBillID }, dbContext.Transaction, null, CommandType.StoredProcedure);
                var sideproducts = dbContext.Query("Web_LoadOrderBomSideProduct", new { bomId }, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                var processResults = dbContext.Query("Web_LoadOrderBomProcedure", new { bomId }, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                orderBom.sideproducts = sideproducts;
                orderBom.procedures = processResults;
                inputdto["serjson"] = JObject.FromObject(orderBom).ToString();
                // serjson2 carries the order BOM tree, serialized from the DataTable as a JSON
                // array.
                var tree = dbContext.QueryDataTable("Web_OrderBomTree", new { pid = bomLastOrder.pid, orderbillnumberid = bomLastOrder.OrderBillNumberID, orderbillid = bomLastOrder.OrderBillID }, dbContext.Transaction, null, CommandType.StoredProcedure, true);
                inputdto["serjson2"] = JArray.FromObject(tree).ToString();
            }
        }
    }
}
