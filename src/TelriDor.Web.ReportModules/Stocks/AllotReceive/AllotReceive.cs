/*
 * Backs the allot bill receive-check report page. Initialize puts button permission keys, a
 * default date range, a department flag and a data provider into Context for the page. Web methods
 * then run three batch operations on the selected bills: receive, receive cancel and generating
 * return bills. Each public method resolves a logger, calls a private Core method and turns its
 * result or exception into a BillResultOutput. Each Core method runs one stored procedure inside
 * its own transaction. It commits on success, and rolls back and returns the procedure's message
 * on a reported error. A separate method checks, before a cancel, which bills already have a
 * posted return bill.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Stocks.AllotReceive;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Logger;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.DataProviderQuery;


namespace TelriDor.Web.ReportModules.Stocks.AllotReceive
{
    /// <summary>
    /// The generic argument is the parameter type that the base controller holds as pageParams,
    /// which Initialize hands on to the data provider.
    /// </summary>
    public class AllotReceive : ReportBaseController<AllotReceivePageParam>    
    {

        /// <summary>
        /// Fills Context with the query, print and export permission constants and a default range
        /// from the month's first day to now. It also stores the department switch and a provider
        /// built from the current pageParams under the key AllotReceiveDataSource.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            //设置按钮权限
            Context["SearchButton"] = LimitSetting.LIMIT_ALLOTBILL_RECEIVECHECK_QUERY;
            Context["PrintButton"] = LimitSetting.LIMIT_ALLOTBILL_RECEIVECHECK_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_ALLOTBILL_RECEIVECHECK_EXPORT;

            //开始日期 
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            //结束日期 
            Context["enddate"] = UserConfigSetting.NowDate;
            //是否启用部门
            Context["showStype"] = UserConfigSetting.IfSType;

            //表单数据集
            Context["AllotReceiveDataSource"] = new AllotReceiveDataProvider(pageParams);
        }

        /// <summary>
        /// 初始化配置标识
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The entity argument is ignored, so the result is always
            // "LIMIT_ALLOTBILL_RECEIVECHECK_0".
            var pagecode = "LIMIT_ALLOTBILL_RECEIVECHECK";
            return string.Format("{0}_0", pagecode);
        }

        /// <summary>
        /// 报表标题
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            // PageID uses the same code as the config id and the permission constants set in
            // Initialize.
            return new ReportPageInfo()
            {
                PageID = "LIMIT_ALLOTBILL_RECEIVECHECK",
                PageTitle = "调拨单收货验收"
            };
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Resolving the load URL is left wholly to SelectorUtilsService for the given bill
            // type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// The page receives a BillResultOutput in every case. A success result, or the handle
        /// result from a reported error, is wrapped as is. A null result or any other exception
        /// becomes a failure message.
        /// </summary>
        [WebMethod]
        public BillResultOutput DoBatchReceive(string billnumberids)
        {
            var logger = IocInstance.Resolve<ILogger>();
            try
            {
                var result = BatchReceiveCore(billnumberids);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    // A null result from the Core method is logged with the raw id string and
                    // returned as a generic failure.
                    logger.Error("批量整单收货验收失败，billnumberids：" + billnumberids);
                    return BillResultOutput.Failed("批量整单收货验收失败，请确认后重试！");
                }
            }
            catch (BillHandleResultException ex)
            {
                // The exception's own HandleResult goes back to the caller, so the message reaches
                // the page.
                logger.Error(billnumberids, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var exceptionId = logger.Error("批量整单收货验收失败，billnumberid：" + billnumberids, ex);
                // The exception ID from the logger is appended only when the logger returned one.
                // Otherwise the text ends after the failure message.
                return BillResultOutput.Failed("批量整单收货验收失败！" + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty));
            }
        }

        /// <summary>
        /// Passes the billnumberids string whole to Gp_Allot_BatchReceive together with the session
        /// EID. It returns a success result after commit, or the HandleResult of a
        /// BillHandleResultException after rollback.
        /// </summary>
        private BillHandleResult BatchReceiveCore(string billnumberids)
        {
            // The connection is opened for the current tenant and the Storage component. The using
            // block disposes it on every path, including rethrown exceptions.
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateModuleConn_Report(IocInstance.Resolve<IUserIdentifier>().TenantId, ComponentInReport.Storage))
            {
                // The transaction starts before the call so that the procedure's changes can be
                // undone by the Rollback calls below.
                db.BeginTransaction();
                try
                {
                    string message = string.Empty;
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@strBillNumberIDs", billnumberids);
                    parameters.Add("@intEID", SessionManager.EID);
                    // Both output parameters start as 0 and empty. Their values are read back from
                    // the same parameters object after Execute.
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    db.Execute("Gp_Allot_BatchReceive", parameters, db.Transaction, null, CommandType.StoredProcedure);

                    int Return = parameters.Get<int>("@intReturn");
                    message = parameters.Get<string>("@strMsg");
                    
                    // The batch is treated as failed only when the return code is nonzero and the
                    // procedure also sent a message. That message is passed to ThrowError.
                    if (Return != 0 && !string.IsNullOrEmpty(message))
                    {
                        BillHandleResultException.ThrowError(true, message);
                    }

                    // Commit comes after the output check, so a reported error never reaches it.
                    db.Commit();
                    return new BillHandleResult()
                    {
                        Type = MsgType.Success,
                        Message = "批量整单收货验收成功！"
                    };
                }
                catch (BillHandleResultException ex)
                {
                    // The rollback undoes the procedure's work, and the handle result is returned
                    // rather than rethrown. The public wrapper therefore gets a non-null result
                    // that carries the error.
                    db.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception is rolled back and rethrown. The public wrapper logs it
                    // and replies with a failure that may carry an exception ID.
                    db.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no selected bill has a posted return bill. Otherwise it
        /// returns one line per such bill, and on any exception a fixed failure text. Example: if
        /// ids "5,6" and codes "A,B" both have posted returns, it returns two lines joined by CRLF.
        /// </summary>
        [WebMethod]
        public string DoBatchReceiveCancelValidate(string billnumberids, string billcodes)
        {
            var logger = IocInstance.Resolve<ILogger>();
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateModuleConn_Report(IocInstance.Resolve<IUserIdentifier>().TenantId, ComponentInReport.Storage))
            {
                try
                {
                    string message = string.Empty;
                    StringBuilder builder = new StringBuilder();
                    // The ids and codes are split on commas and paired by position, so the id and
                    // the code at the same index must belong to the same bill.
                    var list_ids = billnumberids.Split(',').ToList();
                    var list_code = billcodes.Split(',').ToList();

                    if (list_ids.Count() > 0 && list_code.Count() > 0)
                    {
                        var parameters = new SqlDbParameters();
                        for (int i = 0; i < list_ids.Count(); i++)
                        {
                            string strBillNumberID = list_ids[i];
                            string strBillCode = list_code[i];

                            // Pairs with an empty id or an empty code are skipped. For example,
                            // the empty last entry that "5,6," yields is skipped.
                            if (string.IsNullOrEmpty(strBillNumberID) || string.IsNullOrEmpty(strBillCode))
                            {
                                continue;
                            }
                            parameters = new SqlDbParameters();
                            parameters.Add("@strBillNumberID", strBillNumberID);
                            // Looks up the first non-draft return bill whose MoveBillNumberID is
                            // this id. It then takes the billcode of that bill's Bill_StockIndex
                            // row with BillType 23, so at most one return bill is reported per id.
                            var item = db.SelectFirstRow(@"SELECT TOP 1 billcode FROM Bill_StockIndex WHERE BillNumberId IN (SELECT TOP 1 BillNumberID FROM Bill_AllotBackBill WHERE MoveBillNumberID=@strBillNumberID AND Draft=0) AND BillType=23", parameters, null, null);

                            // A row with a non-empty billcode adds a line naming both the selected
                            // bill's code and the return bill's code.
                            if (item != null && !string.IsNullOrEmpty(item.GetValue<string>("billcode", string.Empty)))
                            {
                                builder.Append("\r\n");
                                builder.Append("单据【" + strBillCode + "】关联的调拨退回单【" + item.GetValue<string>("billcode", string.Empty) + "】已过账，请先红冲后才能进行收货作废！");
                                continue;
                            }
                        }
                    }
                    if (builder.Length > 0)
                    {
                        // Every line is appended with a leading CRLF. Trimming CR and then LF
                        // removes it from the first line: "\r\nA\r\nB" becomes "A\r\nB".
                        message = builder.ToString().Trim('\r').Trim('\n');
                    }
                    return message;
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, and the caller gets a fixed text
                    // instead of the exception.
                    logger.Error("批量整单收货作废验证失败：" + ex.Message);
                    return "批量整单收货作废验证失败";
                }
            }
        }

        /// <summary>
        /// Handles results and exceptions the same way as DoBatchReceive, but calls
        /// BatchReceiveCancelCore.
        /// </summary>
        [WebMethod]
        public BillResultOutput DoBatchReceiveCancel(string billnumberids)
        {
            var logger = IocInstance.Resolve<ILogger>();
            try
            {
                var result = BatchReceiveCancelCore(billnumberids);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    logger.Error("批量整单收货作废失败，billnumberids：" + billnumberids);
                    return BillResultOutput.Failed("批量整单收货作废失败，请确认后重试！");
                }
            }
            catch (BillHandleResultException ex)
            {
                logger.Error(billnumberids, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var exceptionId = logger.Error("批量整单收货作废失败，billnumberid：" + billnumberids, ex);
                // Unlike the receive and refund wrappers, this one always adds the exception-ID
                // label. The label is followed by an empty value when the logger returned no ID.
                return BillResultOutput.Failed(string.Format("批量整单收货作废失败！异常ID：{0}", !string.IsNullOrEmpty(exceptionId) ? exceptionId : string.Empty));
            }
        }

        /// <summary>
        /// Follows the same transaction and output-check steps as BatchReceiveCore, but runs
        /// Gp_Allot_BatchReceiveCancel.
        /// </summary>
        private BillHandleResult BatchReceiveCancelCore(string billnumberids)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateModuleConn_Report(IocInstance.Resolve<IUserIdentifier>().TenantId, ComponentInReport.Storage))
            {
                db.BeginTransaction();
                try
                {
                    string message = string.Empty;
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@strBillNumberIDs", billnumberids);
                    parameters.Add("@intEID", SessionManager.EID);
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    db.Execute("Gp_Allot_BatchReceiveCancel", parameters, db.Transaction, null, CommandType.StoredProcedure);

                    int Return = parameters.Get<int>("@intReturn");
                    message = parameters.Get<string>("@strMsg");

                    if (Return != 0 && !string.IsNullOrEmpty(message))
                    {
                        BillHandleResultException.ThrowError(true, message);
                    }

                    db.Commit();
                    return new BillHandleResult()
                    {
                        Type = MsgType.Success,
                        Message = "批量整单收货作废成功！"
                    };
                }
                catch (BillHandleResultException ex)
                {
                    db.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Handles results and exceptions the same way as DoBatchReceive, but calls BatchRefundCore
        /// to create return bills.
        /// </summary>
        [WebMethod]
        public BillResultOutput DoBatchRefund(string billnumberids)
        {
            var logger = IocInstance.Resolve<ILogger>();
            try
            {
                var result = BatchRefundCore(billnumberids);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    logger.Error("批量生成调拨退回单失败，billnumberids：" + billnumberids);
                    return BillResultOutput.Failed("批量生成调拨退回单失败，请确认后重试！");
                }
            }
            catch (BillHandleResultException ex)
            {
                logger.Error(billnumberids, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var exceptionId = logger.Error("批量生成调拨退回单失败，billnumberid：" + billnumberids, ex);
                return BillResultOutput.Failed("批量生成调拨退回单失败！" + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty));
            }
        }

        /// <summary>
        /// Follows the same transaction and output-check steps as BatchReceiveCore, but runs
        /// Gp_Allot_BatchRefund.
        /// </summary>
        private BillHandleResult BatchRefundCore(string billnumberids)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateModuleConn_Report(IocInstance.Resolve<IUserIdentifier>().TenantId, ComponentInReport.Storage))
            {
                db.BeginTransaction();
                try
                {
                    string message = string.Empty;
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@strBillNumberIDs", billnumberids);
                    parameters.Add("@intEID", SessionManager.EID);
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    db.Execute("Gp_Allot_BatchRefund", parameters, db.Transaction, null, CommandType.StoredProcedure);

                    int Return = parameters.Get<int>("@intReturn");
                    message = parameters.Get<string>("@strMsg");

                    if (Return != 0 && !string.IsNullOrEmpty(message))
                    {
                        BillHandleResultException.ThrowError(true, message);
                    }

                    db.Commit();
                    return new BillHandleResult()
                    {
                        Type = MsgType.Success,
                        Message = "批量生成调拨退回单成功！"
                    };
                }
                catch (BillHandleResultException ex)
                {
                    db.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw ex;
                }
            }
        }


        /// <summary>
        /// Returns the code of the first check that matches, in order. It gives 1 when billtime is
        /// later than now. It gives 2 or 3 when the current time is earlier than the month
        /// processing date or a set frozen date. It gives 0 otherwise.
        /// </summary>
        [WebMethod]
        public int ValidateBillTime(DateTime billtime)
        {

            if (billtime > DateTime.Now)
            {
                return 1;
            }

            // Convert.ToDateTime throws if MonthProcDate is not a parsable date, and this method
            // has no handler around it.
            if (DateTime.Now < Convert.ToDateTime(StypeMonthProcSetting.MonthProcDate))
            {
                return 2;
            }

            // The frozen-date check is skipped when FrozenDate is null or empty.
            if (!string.IsNullOrEmpty(UserConfigSetting.FrozenDate) && DateTime.Now < Convert.ToDateTime(UserConfigSetting.FrozenDate))
            {
                return 3;
            }

            return 0;
        }

        [WebMethod]
        public bool DoValidateAccount()
        {
            // Passes the system setting straight through to the page.
            return SysDataSetting.IfValidateAccount;
        }

    }
}
