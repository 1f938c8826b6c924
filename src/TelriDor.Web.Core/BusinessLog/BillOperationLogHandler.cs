/*
 * Turns the outcome of an intercepted bill method into bill operation log entries passed to
 * LogWrite.BillOperation. RecordLog, resolved by name as an IOperationLogHandler, flattens the
 * method's first argument into a dictionary with lowercase keys, can merge in the bill's stored
 * row, remaps the operation type and draft flag, and can write an extra entry before the main one.
 * RecordExcelBillLog and the two RecordBillOperationLog overloads build entries directly from an
 * input object or a bill row. GetIP supplies the client address for RecordLog and the
 * RecordBillOperationLog overloads, and every entry carries SessionManager.EID as the operator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using static TelriDor.Web.Logger.BillOperationLog.BillOperationLogAttribute;
using static TelriDor.Web.Logger.IOperationLogHandler;

namespace TelriDor.Web.Core.BusinessLog
{
    /// <summary>
    /// 订单日志处理器
    /// </summary>
    [IocServiceNamed("BILL_OPERATIONLOG_HANDLE")]
    public class BillOperationLogHandler : IOperationLogHandler, ITransientDependency
    {
        /// <summary>
        /// Resolved from the container once, when the type is first used, and shared by all
        /// instances; it is used only in the catch blocks to record failures.
        /// </summary>
        private static ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        /// <summary>
        /// 记录订单日志
        /// </summary>
        /// <param name="methodInfo">执行方法的 MethodInfo</param>
        /// <param name="methodParams">执行方法的参数值</param>
        /// <param name="result">执行方法的返回值</param>
        /// <param name="operationLogAttribute">操作日志特性</param>
        public void RecordLog(MethodInfo methodInfo, object[] methodParams, object result, OperationLogAttribute operationLogAttribute)
        {
            try
            {
                BillOperationLogAttribute op = operationLogAttribute as BillOperationLogAttribute;
                // Logs only when the bill result is a success (WithOk), needs audit confirmation, or
                // failed after a bill number was assigned; a quick-number change logs only when
                // the ResultOutput code is "SUCCESS". op is used without a null check, so a
                // non-BillOperationLogAttribute throws here and ends up in the catch below.
                if (result is BillResultOutput && (result as BillResultOutput).Result != null && ((result as BillResultOutput).Result.Type == MsgType.WithOk
                    || (result as BillResultOutput).Result.Type == MsgType.WithAuditConfirm
                    || ((result as BillResultOutput).Result.State == BillHandleState.Error && (result as BillResultOutput).Result.BillNumberid > 0)) //处理异常，但要记录日志，生成新版本
                    || (op.OperationType == BillOperationType.修改快捷单号 && (result as ResultOutput).Code == "SUCCESS") //修改快捷单号，结果正确就记录日志
                    )
                {
                    // Only the first argument is read; with no arguments or a null first argument
                    // nothing is logged.
                    if (methodParams.Count() > 0 && methodParams[0] != null)
                    {
                        var param = methodParams[0];
                        var dictionary = new Dictionary<string, object>();
                        // Public instance properties become entries keyed by the lowercase
                        // property name; if two names differ only in case, the first one returned
                        // by reflection wins.
                        PropertyInfo[] props = param.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                        foreach (PropertyInfo prop in props)
                        {
                            if (!dictionary.ContainsKey(prop.Name.ToLower()))
                                dictionary.Add(prop.Name.ToLower(), prop.GetValue(param));
                        }
                        //单号ID
                        long billNumberId = op.OperationType == BillOperationType.修改快捷单号 ? Convert.ToInt64(dictionary["billnumberid"]) : (result as BillResultOutput).Result.BillNumberid;

                        // For these five operation types the stored bill row is merged in. The
                        // bill type's IndexTable in Sys_BillName names the table, and the columns
                        // of its first matching row overwrite same-named entries, so values such
                        // as billnumberid then come from the database rather than the argument.
                        if (op.OperationType == BillOperationType.草稿 || op.OperationType == BillOperationType.正式审核反审核
                            || op.OperationType == BillOperationType.正常订单反审核 || op.OperationType == BillOperationType.强制保存
                            || op.OperationType == BillOperationType.修改快捷单号)
                        {
                            // The context is disposed at the end of the block. The lookup needs
                            // billtype and billnumberid in the dictionary; if either key is
                            // missing it throws, and the catch below logs the error.
                            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                            {
                                #region 获取业务订单的编码日期、业务伙伴ID
                                string sql = "SELECT IndexTable FROM dbo.Sys_BillName WHERE BillType=@billtype";
                                SqlDbParameters param_Name = new SqlDbParameters();
                                param_Name.Add("@billtype", Convert.ToInt32(dictionary["billtype"]));
                                IHashObject billName = dbContext.SelectFirstRow(String.Format(sql), param_Name, dbContext.Transaction);

                                sql = string.Format("SELECT  TOP 1 * FROM {0} WHERE BillnumberID=@billnumberid AND BillType=@billtype",
                                    billName.GetValue("indextable", string.Empty));
                                SqlDbParameters param_A = new SqlDbParameters();
                                // Prefers the id from the result; when that is zero or less, it
                                // falls back to the argument's billnumberid.
                                param_A.Add("@billnumberid", billNumberId > 0 ? billNumberId : Convert.ToInt64(dictionary["billnumberid"]));
                                param_A.Add("@billtype", Convert.ToInt32(dictionary["billtype"]));
                                var obj = dbContext.SelectFirstRow(sql.ToString(), param_A, dbContext.Transaction);
                                // With no matching row the dictionary keeps only the argument's
                                // values.
                                if (obj != null)
                                {
                                    foreach (var item in obj)
                                    {
                                        if (!dictionary.ContainsKey(item.Key.ToLower()))
                                            dictionary.Add(item.Key.ToLower(), item.Value);
                                        else
                                            dictionary[item.Key.ToLower()] = item.Value;
                                    }
                                }
                                #endregion
                            }
                        }

                        // These three keys are added with Add, so they must not already come from
                        // the argument or the row; a duplicate throws, the catch logs it and
                        // nothing is written.
                        dictionary.Add("operateeid", SessionManager.EID);
                        dictionary.Add("ip", GetIP());
                        dictionary.Add("operationtype", op.OperationType);


                        // Equality marks a bill that already had its number. For example, an
                        // argument billnumberid of 500 with a result BillNumberid of 500 takes
                        // this branch, while -1 with a result of 500 falls to the -1 branches
                        // below.
                        if (Convert.ToInt64(dictionary["billnumberid"]) == billNumberId)
                        {
                            if (op.OperationType == BillOperationType.终审)
                            {
                                dictionary["operationtype"] = BillOperationType.正式;
                            }
                            else if (op.OperationType == BillOperationType.快捷单)
                            {
                                dictionary["operationtype"] = BillOperationType.快捷单快速修改;
                                // A fromsearchorder value of 1 selects 快捷单修改 instead of 快捷单快速修改.
                                if (StringExtensions.GetValue(dictionary, "fromsearchorder", 0) == 1)
                                {
                                    dictionary["operationtype"] = BillOperationType.快捷单修改;
                                }
                            }
                            else if (op.OperationType == BillOperationType.Modify)
                            {
                                // The extra entry is built from a snapshot, so the edits made to
                                // it do not reach the main dictionary.
                                Dictionary<string, object> paramCopy = new Dictionary<string, object>(dictionary);
                                // When isallmodify is true, the main entry is only relabelled
                                // 修改构建新版本 and no extra entry is written; the flag must be a bool
                                // when present.
                                if (paramCopy.ContainsKey("isallmodify") && (bool)paramCopy["isallmodify"])
                                {
                                    dictionary["operationtype"] = BillOperationType.修改构建新版本;
                                } else {
                                    //插入新版本
                                    paramCopy["operationtype"] = BillOperationType.正式;
                                    if (paramCopy.ContainsKey("draft"))
                                    {
                                        paramCopy["draft"] = true;
                                    }
                                    else
                                    {
                                        paramCopy.Add("draft", true);
                                    }
                                    // Uses the result's id so that the extra entry points at the
                                    // same bill as the main one, which gets the same override
                                    // further down.
                                    if (billNumberId > 0)
                                    {
                                        paramCopy["billnumberid"] = billNumberId;
                                    }
                                    // Written at once, so this 正式 draft entry comes before the
                                    // main entry in the log.
                                    LogWrite.BillOperation(paramCopy);
                                    // The main entry keeps the Modify type after the extra entry
                                    // above.
                                    dictionary["operationtype"] = BillOperationType.Modify;
                                }
                            }
                            else if (op.OperationType == BillOperationType.草稿)
                            {
                                // Saving a draft marks the entry as non-draft; only when
                                // frombusinessprocess is present and false is it relabelled 保存草稿.
                                if (dictionary.ContainsKey("draft"))
                                {
                                    dictionary["draft"] = false;
                                }
                                else
                                {
                                    dictionary.Add("draft", false);
                                }
                                if (dictionary.ContainsKey("frombusinessprocess") && !dictionary.GetValue("frombusinessprocess", true))
                                {
                                    dictionary["operationtype"] = BillOperationType.保存草稿;
                                }
                            }
                            else if (op.OperationType == BillOperationType.ReverseAudit)
                            {
                                // Reverse-audit entries are logged as non-draft with redword set
                                // to true.
                                if (dictionary.ContainsKey("draft"))
                                {
                                    dictionary["draft"] = false;
                                }
                                else
                                {
                                    dictionary.Add("draft", false);
                                }
                                if (dictionary.ContainsKey("redword"))
                                {
                                    dictionary["redword"] = true;
                                }
                                else
                                {
                                    dictionary.Add("redword", true);
                                }
                            }
                            else if (op.OperationType == BillOperationType.正常订单反审核 && dictionary.ContainsKey("auditstatus") && dictionary.GetValue("auditstatus", false))
                            {
                                // Only when auditstatus, taken from the argument or the merged
                                // row, is true does 正常订单反审核 become 正式审核反审核.
                                dictionary["operationtype"] = BillOperationType.正式审核反审核;
                            }
                        }
                        else if (Convert.ToInt64(dictionary["billnumberid"]) == -1 && op.OperationType == BillOperationType.Modify)
                        {
                            // A Modify whose argument id is -1 logs a 终审 draft entry first. For
                            // example, an argument of -1 with a result of 500 yields a 终审 entry
                            // with billnumberid 500, then a Modify entry with billnumberid 500.
                            Dictionary<string, object> paramCopy = new Dictionary<string, object>(dictionary);
                            paramCopy["operationtype"] = BillOperationType.终审;
                            if (paramCopy.ContainsKey("draft"))
                            {
                                paramCopy["draft"] = true;
                            }
                            else
                            {
                                paramCopy.Add("draft", true);
                            }
                            if (billNumberId > 0)
                            {
                                paramCopy["billnumberid"] = billNumberId;
                            }
                            LogWrite.BillOperation(paramCopy);
                            dictionary["operationtype"] = BillOperationType.Modify;
                        }
                        else if (Convert.ToInt64(dictionary["billnumberid"]) == -1)
                        {
                            // A new 终审 or 快捷单 bill whose importtype reads "-888" is relabelled
                            // BillImport; any other importtype keeps the declared type.
                            if (op.OperationType == BillOperationType.终审 || op.OperationType == BillOperationType.快捷单)
                            {
                                if (dictionary.Keys.Contains("importtype") && dictionary["importtype"].ToString() == "-888")
                                {
                                    dictionary["operationtype"] = BillOperationType.BillImport;
                                }
                            }
                        }
                        // The result's id wins whenever it is positive, so the main entry names
                        // the saved bill even if the argument held -1.
                        if (billNumberId > 0)
                        {
                            dictionary["billnumberid"] = billNumberId;
                        }
                        // Forces draft to true for audit-confirmation results, for 生成订单, and for
                        // the SEND_BACK_VCHTYPE and BUY_RECEIPT_VCHTYPE bill types, overriding any
                        // false set above. The first clause binds its && terms before the ||
                        // alternatives.
                        if (result is BillResultOutput && (result as BillResultOutput).Result != null && (result as BillResultOutput).Result.Type == MsgType.WithAuditConfirm
                            || (op.OperationType == BillOperationType.生成订单)
                            //批量转成正式，出库单和入库单不记录新版本
                            || (Convert.ToInt32(dictionary["billtype"]) == (int)BillType.SEND_BACK_VCHTYPE
                            || Convert.ToInt32(dictionary["billtype"]) == (int)BillType.BUY_RECEIPT_VCHTYPE))
                        {
                            if (dictionary.ContainsKey("draft"))
                            {
                                dictionary["draft"] = true;
                            }
                            else
                            {
                                dictionary.Add("draft", true);
                            }
                        }
                        // In the Modify cases this main entry follows the extra entry written
                        // earlier.
                        LogWrite.BillOperation(dictionary);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the body are logged here instead of reaching the intercepted
                // method's caller.
                Logger.Error("[TelriDor]BillOperationLogHandler.RecordBillLog", ex);
            }
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="excelinput"></param>
        public static void RecordExcelBillLog(object excelinput)
        {
            try
            {
                // A null input writes nothing.
                if (excelinput != null)
                {
                    Dictionary<string, object> param_Log = new Dictionary<string, object>();
                    // Uses the same lowercase, first-wins flattening as RecordLog; the entry gets
                    // the 导出 type and the operator but no ip.
                    PropertyInfo[] props = excelinput.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    foreach (PropertyInfo prop in props)
                    {
                        if (!param_Log.ContainsKey(prop.Name.ToLower()))
                        {
                            param_Log.Add(prop.Name.ToLower(), prop.GetValue(excelinput));
                        }
                    }
                    // Add throws if the input already has a property named OperationType or
                    // OperateEID in any case; the catch then logs the error and nothing is
                    // written.
                    param_Log.Add("operationtype", BillOperationType.导出);
                    param_Log.Add("operateeid", SessionManager.EID);
                    LogWrite.BillOperation(param_Log);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("[TelriDor]BillOperationLogHandler.RecordExcelBillLog", ex);
            }
        }

        /// <summary>
        /// 获取请求IP
        /// </summary>
        public static string GetIP()
        {
            // Outside an HTTP request there is no current context, so the address is an empty
            // string.
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }
            var request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }
            // Tries X-Forwarded-For, then REMOTE_ADDR, then UserHostAddress, taking the first
            // non-empty value.
            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }
            string regex_ip = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, regex_ip))
            {
                return ip;
            }
            return "127.0.0.1";
        }

        /// <summary>
        /// 记录订单操作日志
        /// </summary>
        public static void RecordBillOperationLog(long BillNumberID, int billtype, string indextable, bool draft, BillOperationType type)
        {
            // Opens and disposes its own context, and the query runs on that context's
            // transaction. indextable is placed directly into the SQL text, so it must name a
            // table that has BillnumberID and BillType columns.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = string.Format("SELECT  TOP 1 * FROM {0} WHERE BillnumberID=@billnumberid AND BillType=@billtype", indextable);
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billnumberid", BillNumberID);
                param.Add("@billtype", billtype);
                // Nothing is logged if no bill row matches.
                var billObj = dbContext.SelectFirstRow(sql.ToString(), param, dbContext.Transaction);
                if (billObj != null)
                {
                    // Logging also needs the BillOperationLogExecute action to resolve and to
                    // report IsWrite true for that name.
                    var logAction = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                    if (logAction != null && logAction.IsWrite("BillOperationLogExecute"))
                    {
                        HashObject log = new HashObject();
                        log.Add("billnumberid", BillNumberID);
                        log.Add("billtype", billtype);
                        // The second argument of each GetValue call is the default used for that
                        // column.
                        log.Add("billcode", billObj.GetValue("billcode", ""));
                        log.Add("billdate", billObj.GetValue("billdate", ""));
                        log.Add("dealbid", billObj.GetValue("dealbid", 0));
                        log.Add("bid", billObj.GetValue("bid", 0));
                        log.Add("eid", billObj.GetValue("eid", 0));
                        log.Add("did", billObj.GetValue("did", 0));
                        log.Add("ntotalmoney", billObj.GetValue("ntotalmoney", decimal.Zero));
                        // Unlike RecordLog, the draft flag and operation type are used as given
                        // with no remapping, and exceptions are not caught here.
                        log.Add("operationtype", type);
                        log.Add("operateeid", SessionManager.EID);
                        log.Add("draft", draft);
                        log.Add("ip", GetIP());
                        LogWrite.BillOperation(log);
                    }
                }
            }
        }

        /// <summary>
        /// 记录订单操作日志
        /// </summary>
        public static void RecordBillOperationLog(long BillNumberID, int billtype, string indextable, bool draft, BillOperationType type, IDbContext dbContext)
        {
            // Works like the overload above but runs on the caller's context and its transaction,
            // so the caller keeps ownership of the context and must dispose it.
            string sql = string.Format("SELECT  TOP 1 * FROM {0} WHERE BillnumberID=@billnumberid AND BillType=@billtype", indextable);
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", BillNumberID);
            param.Add("@billtype", billtype);
            var billObj = dbContext.SelectFirstRow(sql.ToString(), param, dbContext.Transaction);
            if (billObj != null)
            {
                var logAction = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                if (logAction != null && logAction.IsWrite("BillOperationLogExecute"))
                {
                    HashObject log = new HashObject();
                    log.Add("billnumberid", BillNumberID);
                    log.Add("billtype", billtype);
                    log.Add("billcode", billObj.GetValue("billcode", ""));
                    log.Add("billdate", billObj.GetValue("billdate", ""));
                    log.Add("dealbid", billObj.GetValue("dealbid", 0));
                    log.Add("bid", billObj.GetValue("bid", 0));
                    log.Add("eid", billObj.GetValue("eid", 0));
                    log.Add("did", billObj.GetValue("did", 0));
                    log.Add("ntotalmoney", billObj.GetValue("ntotalmoney", decimal.Zero));
                    log.Add("operationtype", type);
                    log.Add("operateeid", SessionManager.EID);
                    log.Add("draft", draft);
                    log.Add("ip", GetIP());
                    LogWrite.BillOperation(log);
                }
            }
        }

    }//Class_End
}
