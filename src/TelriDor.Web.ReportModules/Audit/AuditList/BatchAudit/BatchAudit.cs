/*
 * Serves web methods that audit or reverse-audit a list of bills one at a time and then report how
 * many succeeded. BatchAuditingBill hands each bill to AuditBill. AuditBill runs the resolved
 * audit manager, then any after-audit handler for that bill type, and for purchase orders calls
 * BuyOrSaleCreateOrder to generate a payment or prepayment bill through a stored procedure.
 * BatchReverseAuditingBill hands each bill to ReverseAuditingBill, which runs
 * Gp_BillReverseAuditing in its own transaction and then sends a message and writes an operation
 * log. Per-bill failure reasons collect in the instance list errorMsg, and generated-bill text
 * collects in Message and GenneicBillCode; the batch methods fold all of these into one summary
 * result.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BasicConfigModules.Application;
using TelriDor.Web.BillPublicService.DealMessage;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.ReportModules.Audit.AuditList.BatchAudit
{
    /// <summary>
    /// 单据-批量审核/反审核
    /// </summary>
    public class BatchAudit : ParamsPagerController<BillBatchAuditInfoDto>
    {
        /// <summary>
        /// 初始化方法,进行初始化工作
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }


        /// <summary>
        /// 批量审核，依赖于正常单据的审核功能,先处理
        /// </summary>
        /// <param name="BillBatchAuditInfoDto"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput BatchAuditingBill(BillBatchAuditInfoDto BillBatchAuditInfoDto, int errorCount = 0)
        {
            // Details are processed in list order. A BillHandleResultException or any other
            // exception on one bill ends the whole call at once, so bills before it stay audited
            // and the rest are never attempted. errorCount starts from the caller's value, 0 by
            // default, and rises only when AuditBill returns an Error result.
            string strErrorInfo = string.Empty;
            // Message serves as an accumulator for after-audit handler text, so it is cleared
            // before the loop and whatever AuditBill appends is read back after it.
            Message = string.Empty;
            for (int i = 0; i < BillBatchAuditInfoDto.BillBatchAuditInfos.Count; i++)
            {
                try
                {
                    if (AuditBill(BillBatchAuditInfoDto.BillBatchAuditInfos[i]).Type == MsgType.Error)
                    {
                        errorCount++;
                        Logger.Error("单据批量审核失败，billcode：" + BillBatchAuditInfoDto.BillBatchAuditInfos[i].BillCode);
    }
}
                catch (BillHandleResultException e)
                {
                    Logger.Error(BillBatchAuditInfoDto.BillBatchAuditInfos[i].BillCode, e);
                    // The exception's own handle result goes back to the caller as the response,
                    // in place of the batch summary.
                    return new BillResultOutput(e.HandleResult);
                }
                catch (System.Exception ex)
                {
                    // Logger.Error returns a string that is shown to the user as the log ID, so
                    // the matching log entry can be found.
                    string error = Logger.Error("单据批量审核异常，billcode：" + BillBatchAuditInfoDto.BillBatchAuditInfos[i].BillCode, ex);//记录日志
                    return ThrowBillResultOutput(MsgType.Error, string.Format("批量审核失败，请确认后重试！日志ID为{0}", error));
                }

            }

            strErrorInfo = Message;
            // Messages from automatic order bill creation, gathered by AuditBill in
            // GenneicBillCode, are appended through GenneicMessage. Its {0} receives the whole
            // comma-and-newline-joined list.
            if (GenneicBillCode != "")
            {
                strErrorInfo += "\n" + string.Format(GenneicMessage, GenneicBillCode);
            }

            // Both branches return Info. The counts come from the list size minus errorCount: for
            // example, 5 bills with 2 Error results read as 3 succeeded and 2 not. Only the
            // failing branch attaches errorMsg as MetaData, so per-bill reasons reach the client
            // only when something failed.
            if (errorCount == 0)
            {
                return ThrowBillResultOutput(MsgType.Info, string.Format("已有{0}张单据审核成功，{1}张单据未审核成功！" + strErrorInfo, (BillBatchAuditInfoDto.BillBatchAuditInfos.Count - errorCount).ToString(), errorCount.ToString()));
            }
            return ThrowBillResultOutput(MsgType.Info, string.Format("已有{0}张单据审核成功，{1}张单据未审核成功，请确认后重试！" + strErrorInfo, (BillBatchAuditInfoDto.BillBatchAuditInfos.Count - errorCount).ToString(), errorCount.ToString()), this.errorMsg);
        }
        /// <summary>
        /// 审核单据，业务实现
        /// </summary>
        /// <param name="BillBatchAuditInfos"></param>
        /// <returns></returns>
        private BillHandleResult AuditBill(BillBatchAuditInfoDetail BillBatchAuditInfos)
        {
            // Returns Error only when the audit manager's result code is not "SUCCESS". The
            // outcomes of later steps, the after-audit handler and order bill creation, go only
            // into the shared Message and GenneicBillCode text, and the returned Type stays Info.
            // The audit manager is resolved from IocInstance on every call.
            BillHandleResult handleResult = new BillHandleResult();
            string returnData = string.Empty;
            BillAuditService billaudit = new BillAuditService();
            AuditingWayResultData awrd = new AuditingWayResultData();
            IBillAuditingActionManager auditManager = IocInstance.Resolve<IBillAuditingActionManager>();

            // The request carries the session operator EID and the bill's ID, its type (cast from
            // the int in the detail), the requested status and the explanation. HandleType 2 is
            // the same value the reverse path passes to its stored procedure.
            AuditingWayParams para = new AuditingWayParams();
            para.OperatorID = SessionManager.EID;
            para.BillNumberID = BillBatchAuditInfos.BillNumberId;
            para.BillType = (BillType)BillBatchAuditInfos.BillType;
            para.AuditStatus = BillBatchAuditInfos.AuditStatus;
            para.AuditExplain = BillBatchAuditInfos.AuditExplain;
            para.HandleType = 2;

            awrd = auditManager.Execute(para);

            if (awrd.Code != "SUCCESS")
            {
                // awrd.Msg is used as a format string whose {0} receives the bill code, so the
                // stored reason names the failing bill.
                errorMsg.Add(string.Format(awrd.Msg, BillBatchAuditInfos.BillCode));
                return new BillHandleResult
                {
                    BillNumberid = BillBatchAuditInfos.BillNumberId,
                    Type = MsgType.Error
                };
            }

            // After-audit processing runs only when the audit ended as AuditedPass or TurnDown;
            // any other outcome skips it and clears Message.
            if (awrd.IfAudit == IfAuditStatus.AuditedPass || awrd.IfAudit == IfAuditStatus.TurnDown)
            {
                #region 审核后处理
                IBillAuditDataHandler auditDataHandler = null;

                try
                {
                    // Handlers are looked up by the BillType enum name. Any resolution failure is
                    // swallowed, so a bill type without a registered handler simply skips this
                    // step.
                    auditDataHandler = IocInstance.Resolve<IBillAuditDataHandler>(((BillType)BillBatchAuditInfos.BillType).ToString());
                }
                catch { }
                if (auditDataHandler != null)
                {
                    // The handler gets a context created and disposed around this one call, and
                    // the Message of its result is appended to the shared Message.
                    using (var dbContextTemp = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        Message += (auditDataHandler.ExecuteAuditDataHandle(BillBatchAuditInfos.BillNumberId, (BillType)BillBatchAuditInfos.BillType, dbContextTemp)).Message;
                    }
                }
                #endregion
            }
            else
            {
                Message = "";
            }
            // Only purchase orders trigger automatic bill creation here; for other types
            // handleResult stays the newly constructed object.
            if (BillBatchAuditInfos.BillType == Convert.ToInt32(BillType.BUYORDER_VCHTYPE))
            {
                handleResult = BuyOrSaleCreateOrder(BillBatchAuditInfos.BillNumberId, BillBatchAuditInfos.BillType);
            }
            // Info and Error outcomes that carry a message are treated the same way: the text is
            // appended to GenneicBillCode, joined with a comma and newline. For example, "A"
            // followed by "B" gives "A,\nB". An Error with an empty message, as when the order has
            // no qualifying deposit row, adds nothing.
            if (handleResult.Type == MsgType.Info && !string.IsNullOrEmpty(handleResult.Message))
            {
                if (GenneicBillCode == "")
                {
                    GenneicBillCode = handleResult.Message;
                }
                else
                {
                    GenneicBillCode = GenneicBillCode + ",\n" + handleResult.Message;
                }
            }
            if (handleResult.Type == MsgType.Error && !string.IsNullOrEmpty(handleResult.Message))
            {
                if (GenneicBillCode == "")
                {
                    GenneicBillCode = handleResult.Message;
                }
                else
                {
                    GenneicBillCode = GenneicBillCode + ",\n" + handleResult.Message;
                }
            }
            // This point is reached whenever the audit itself succeeded, so the batch never counts
            // a failed automatic bill creation as a failed audit.
            return new BillHandleResult
            {
                BillNumberid = BillBatchAuditInfos.BillNumberId,
                Type = MsgType.Info,
                Message = "单据批量审核完成！"
            };
        }

        /// <summary>
        /// 批量反审核
        /// </summary>
        /// <param name="BillBatchAuditInfoDto"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput BatchReverseAuditingBill(BillBatchAuditInfoDto BillBatchAuditInfoDto, int errorCount = 0)
        {
            // Uses the same loop and the same stop-on-exception rule as BatchAuditingBill. Only
            // the Type of each ReverseAuditingBill result and its errorMsg entries feed the
            // summary; no Message or GenneicBillCode text is appended.
            for (int i = 0; i < BillBatchAuditInfoDto.BillBatchAuditInfos.Count; i++)
            {
                try
                {
                    if (ReverseAuditingBill(BillBatchAuditInfoDto.BillBatchAuditInfos[i]).Type == MsgType.Error)
                    {
                        errorCount++;
                        Logger.Error("单据批量反审核失败，billcode：" + BillBatchAuditInfoDto.BillBatchAuditInfos[i].BillCode);
}
                }
                catch (BillHandleResultException e)
                {
                    Logger.Error(BillBatchAuditInfoDto.BillBatchAuditInfos[i].BillCode, e);
                    return new BillResultOutput(e.HandleResult);
                }
                catch (System.Exception ex)
                {
                    string error = Logger.Error("单据批量反审核异常，billcode：" + BillBatchAuditInfoDto.BillBatchAuditInfos[i].BillCode, ex);//记录日志
                    return ThrowBillResultOutput(MsgType.Error, string.Format("批量反审核失败，请确认后重试！日志ID为{0}", error));
                }
            }
            // As in the audit path, both outcomes are Info, and errorMsg is attached only when at
            // least one bill failed. For example, 3 bills with 1 failure report 2 succeeded and 1
            // not.
            if (errorCount == 0)
            {
                return ThrowBillResultOutput(MsgType.Info, string.Format("已有{0}张单据反审核成功，{1}张单据未反审核成功！", (BillBatchAuditInfoDto.BillBatchAuditInfos.Count - errorCount).ToString(), errorCount.ToString()));
            }
            return ThrowBillResultOutput(MsgType.Info, string.Format("已有{0}张单据反审核成功，{1}张单据未反审核成功，请确认后重试！", (BillBatchAuditInfoDto.BillBatchAuditInfos.Count - errorCount).ToString(), errorCount.ToString()), this.errorMsg);
        }

        /// <summary>
        /// 批量反审核单据业务实现
        /// </summary>
        /// <param name="BillBatchAuditInfos"></param>
        /// <returns></returns>
        private BillHandleResult ReverseAuditingBill(BillBatchAuditInfoDetail BillBatchAuditInfos)
        {
            // Runs the reverse-audit stored procedure inside a transaction, on a context created
            // for this bill, and maps its return value to a result. Each known negative code adds
            // a reason naming the bill to errorMsg and returns Error; these returns happen before
            // Commit. Any other return value, including -6 or a positive one, is taken as success.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    int i = 0;
                    // The parameters mirror the audit request: operator from the session, bill ID,
                    // bill type, explanation and handle type 2. AuditStatus is not sent.
                    var param = new SqlDbParameters();
                    param.Add("@OperatorID", SessionManager.EID);
                    param.Add("@BillNumberId", BillBatchAuditInfos.BillNumberId);
                    param.Add("@BillType", BillBatchAuditInfos.BillType);
                    param.Add("@AuditExplain", BillBatchAuditInfos.AuditExplain);
                    param.Add("@HandleType", 2);
                    var trans = dbContext.BeginTransaction();
                    i = dbContext.ExecuteReturnValueProcedure("Gp_BillReverseAuditing", param, trans);
                    if (i == -1)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：审核不通过的草稿无需反审核！", BillBatchAuditInfos.BillCode));
                        return new BillHandleResult
                        {
                            BillNumberid = BillBatchAuditInfos.BillNumberId,
                            Type = MsgType.Error
                        };
                    }
                    if (i == -2)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：您不是审核人，不能进行反审核！", BillBatchAuditInfos.BillCode));
                        return new BillHandleResult
                        {
                            BillNumberid = BillBatchAuditInfos.BillNumberId,
                            Type = MsgType.Error
                        };
                    }
                    if (i == -3)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：该单据已经过账，不能进行反审核！", BillBatchAuditInfos.BillCode));
                        return new BillHandleResult
                        {
                            BillNumberid = BillBatchAuditInfos.BillNumberId,
                            Type = MsgType.Error
                        };
                    }
                    if (i == -4)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：单据已经被调用过，不能进行反审核！", BillBatchAuditInfos.BillCode));
                        return new BillHandleResult
                        {
                            BillNumberid = BillBatchAuditInfos.BillNumberId,
                            Type = MsgType.Error
                        };
                    }
                    if (i == -5)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：该单据没有提交审核，没有审核记录，无需进行反审核！", BillBatchAuditInfos.BillCode));
                        return new BillHandleResult
                        {
                            BillNumberid = BillBatchAuditInfos.BillNumberId,
                            Type = MsgType.Error
                        };
                    }
                    if (i == -7)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：请购单已经被调用过，不能进行反审核！", BillBatchAuditInfos.BillCode));
                        return new BillHandleResult
                        {
                            BillNumberid = BillBatchAuditInfos.BillNumberId,
                            Type = MsgType.Error
                        };
                    }
                    // The reverse-audit message is sent on the same context only after the commit.
                    // The operation log is then written by RecordBillOperationLog on a context of
                    // its own.
                    dbContext.Commit();
                    //消息
                    var data = new AuditingMessageParams
                    {
                        BillNumberID = BillBatchAuditInfos.BillNumberId,
                        BillType = BillBatchAuditInfos.BillType,
                    };
                    auditintMessage.ReverseAuditingSendMessage(dbContext, data);
                    RecordBillOperationLog(BillBatchAuditInfos, BillOperationType.ReverseAudit);
                    return new BillHandleResult
                    {
                        BillNumberid = BillBatchAuditInfos.BillNumberId,
                        Type = MsgType.Info,
                        Message = "单据反审核完成！"
                    };
                }
                catch (BillHandleResultException e)
                {
                    // Both catch blocks roll back. A BillHandleResultException becomes this bill's
                    // result, so the caller sees its Type. Any other exception is rethrown to
                    // BatchReverseAuditingBill, which then ends the batch.
                    dbContext.Rollback();
                    return e.HandleResult;
                }
                catch (System.Exception e)
                {
                    dbContext.Rollback();
                    throw e;
                }
            }
        }
        /// <summary>
        /// Shared accumulator for after-audit handler text. BatchAuditingBill clears it before use,
        /// so this initial format-string value never reaches the summary.
        /// </summary>
        private string Message = "\n系统自动生成下列编号的采购订单：\n{0}";
        /// <summary>
        /// Applied once per batch; {0} receives every generated-bill message gathered in
        /// GenneicBillCode.
        /// </summary>
        private string GenneicMessage = "\n订金生成关联单据:{0}";
        private string strBillCode = string.Empty;
        /// <summary>
        /// Collects BuyOrSaleCreateOrder messages across every bill audited on this instance; an
        /// empty string means none were produced.
        /// </summary>
        private string GenneicBillCode = string.Empty;
        /// <summary>
        /// Used by ReverseAuditingBill to send the reverse-audit message after the commit.
        /// </summary>
        private AuditingMessage auditintMessage = new AuditingMessage();
        #region 基础方法

        /// <summary>
        /// Resolved from IocInstance when the instance is constructed. The batch methods show its
        /// Error return value to users as a log ID.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();
        /// <summary>
        /// Per-bill failure reasons, added by AuditBill and ReverseAuditingBill and returned as
        /// MetaData when the batch has failures.
        /// </summary>
        private List<string> errorMsg { get; set; } = new List<string>();

        /// <summary>
        /// Builds and returns a result that wraps the given type and message; nothing is thrown.
        /// </summary>
        private BillResultOutput ThrowBillResultOutput(MsgType type, string msg)
        {
            return new BillResultOutput
                (
                   new BillHandleResult
                   {
                       Type = type,
                       Message = msg
                   }
                );
        }

        /// <summary>
        /// Same as the two-argument overload, but also carries msgs as the result's MetaData.
        /// </summary>
        private BillResultOutput ThrowBillResultOutput(MsgType type, string msg, List<string> msgs)
        {
            return new BillResultOutput
                (
                   new BillHandleResult
                   {
                       Type = type,
                       Message = msg,
                       MetaData = msgs
                   }
                );
        }
        #endregion


        /// <summary>
        /// Generates a receipt, payment or prepayment bill from an audited order through
        /// GP_OrderBill_CreateBill, and for sale and purchase orders may also auto-post it. The
        /// result starts as Error with no message, so every early return reports Error, and only
        /// the permission checks set a message. In this file it is called only for purchase orders,
        /// but sale and combination orders are handled too.
        /// </summary>
        public BillHandleResult BuyOrSaleCreateOrder(long billnumberid, int billtype)
        {
            BillHandleResult handleResult = new BillHandleResult();
            handleResult.Type = MsgType.Error;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // A transaction is opened only if the new context has none. Every Commit and
                    // Rollback below is likewise guarded by HasBeginTransaction.
                    if (!dbContext.HasBeginTransaction()) dbContext.BeginTransaction();//开启事务

                    string strBillName = "";
                    int returnID = 0;
                    string strReturnBillCode = "";
                    // The order must exist in Bill_OrderIndex with a nonzero Deposit and an
                    // ifaudit of 1 or 4; otherwise nothing is generated.
                    var sql = "SELECT BillNumberID,ifaudit FROM dbo.Bill_OrderIndex WHERE BillNumberID=@billnumberid And Deposit<>0 And ifaudit in (1,4)";
                    var headParam = new SqlDbParameters();
                    headParam.Add("@billnumberid", billnumberid);
                    var headrow = dbContext.SelectFirstRow(sql, headParam);
                    if (headrow == null) return handleResult;
                    // Purchase orders also need AllowAutoCreatBuy; no such switch is checked for
                    // sale or combination orders.
                    if (billtype == Convert.ToInt32(BillType.BUYORDER_VCHTYPE) && (!UserConfigSetting.AllowAutoCreatBuy)) return handleResult;
                    if (billtype == Convert.ToInt32(BillType.BUYORDER_VCHTYPE))
                    {
                        // The item setting picks the bill kind: 0 means a payment bill and any
                        // other value a prepayment bill, and the matching entry permission must be
                        // granted. For example, AllowAutoCreatBuyItem 1 with LIMIT_PREPAY_BILL
                        // false returns Error with the prepayment-permission message.
                        strBillName = UserConfigSetting.AllowAutoCreatBuyItem == 0 ? "付款单" : "预付款单";
                        if (UserConfigSetting.AllowAutoCreatBuyItem == 0 && !LimitSetting.LIMIT_PAY_BILL)
                        {
                            handleResult.Message = "\n因没有付款单录入权限，无法自动生单";
                            return handleResult;
                        }
                        if (UserConfigSetting.AllowAutoCreatBuyItem != 0 && !LimitSetting.LIMIT_PREPAY_BILL)
                        {
                            handleResult.Message = "\n因没有预付款单录入权限，无法自动生单！";
                            return handleResult;
                        }
                    }
                    else if (billtype == Convert.ToInt32(BillType.SALEORDER_VCHTYPE))
                    {
                        // Sale orders follow the same rule: item 0 gives a receipt bill and any
                        // other value an advance-receipt bill, each checked against its gathering
                        // entry permission.
                        strBillName = UserConfigSetting.AllowAutoCreatSaleItem == 0 ? "收款单" : "预收款单";
                        if (UserConfigSetting.AllowAutoCreatSaleItem == 0 && !LimitSetting.LIMIT_GATHERING_BILL)
                        {
                            handleResult.Message = "\n因没有收款单录入权限，无法自动生单！";
                            return handleResult;
                        }
                        if (UserConfigSetting.AllowAutoCreatSaleItem != 0 && !LimitSetting.LIMIT_PREGATHER_BILL)
                        {
                            handleResult.Message = "\n因没有预收款单录入权限，无法自动生单！";
                            return handleResult;
                        }
                    }
                    else if (billtype == Convert.ToInt32(BillType.COMBINATION_ORDERBILL_VCHTYPE))
                    {
                        // Combination orders use their own item setting but the same receipt and
                        // advance-receipt permissions as sale orders.
                        strBillName = UserConfigSetting.AllowAutoCreatCombinItem == 0 ? "收款单" : "预收款单";
                        if (UserConfigSetting.AllowAutoCreatCombinItem == 0 && !LimitSetting.LIMIT_GATHERING_BILL)
                        {
                            handleResult.Message = "\n因没有收款单录入权限，无法自动生单！";
                            return handleResult;
                        }
                        if (UserConfigSetting.AllowAutoCreatCombinItem != 0 && !LimitSetting.LIMIT_PREGATHER_BILL)
                        {
                            handleResult.Message = "\n因没有预收款单录入权限，无法自动生单！";
                            return handleResult;
                        }
                    }

                    // Any other bill type passes no switch or permission check and leaves
                    // strBillName empty.
                    SqlDbParameters param = new SqlDbParameters();

                    param.Add("@nBillID", billnumberid);
                    param.Add("@nBillType", billtype);
                    // intReturnID and strReturnBillCode are output parameters read back after the
                    // call; the initial 0 in returnID only fills the input slot.
                    param.Add("@intReturnID", returnID, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                    param.Add("@strReturnBillCode", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                    param.Add("@OperatorID", SessionManager.EID);

                    int result = dbContext.Execute("GP_OrderBill_CreateBill", param, dbContext.Transaction,
                      null, System.Data.CommandType.StoredProcedure);

                    strReturnBillCode = param.Get<string>("strReturnBillCode");
                    returnID = param.Get<int>("intReturnID");
                    // A positive result counts as success: the message becomes the bill name
                    // followed by the returned code. The transaction is committed before any
                    // auto-posting, and posting failures only add text to the message while
                    // leaving Type as Info.
                    if (result > 0)
                    {
                        handleResult.Type = MsgType.Info;
                        handleResult.Message = strBillName+ strReturnBillCode;

                        if (dbContext.HasBeginTransaction()) dbContext.Commit();

                        //回写和自动过账部分
                        ICoreBillApiManager apim = null;
                        try
                        {
                            // A failure to resolve ICoreBillApiManager is swallowed, and
                            // auto-posting is then simply skipped.
                            apim = IocInstance.Resolve<ICoreBillApiManager>();
                        }
                        catch { }

                        if (apim != null)
                        {
                            // Combination orders have no auto-post branch; only sale and purchase
                            // orders are posted.
                            if (billtype == Convert.ToInt32(BillType.SALEORDER_VCHTYPE))
                            {
                                try
                                {
                                    //订单销售生单后自动过账
                                    if (UserConfigSetting.AllowAutoPostSale)
                                    {
                                        // Sale orders are posted only when AllowAutoPostSale is
                                        // on. A receipt bill (item 0) with the gathering-post
                                        // permission goes to AutoPostGatherBill; otherwise the
                                        // advance-receipt post permission routes to
                                        // AutoPostPreBill.
                                        if (UserConfigSetting.AllowAutoCreatSaleItem == 0 && LimitSetting.LIMIT_GATHERING_PASS)
                                        {
                                            var arRes = apim.AutoPostGatherBill(returnID);
                                            if (arRes.Type == MsgType.Error)
                                            {
                                                handleResult.Message += string.Format("\n订单生单自动过账失败：{0}", arRes.Message);
                                            }
                                        }
                                        else if (LimitSetting.LIMIT_PREGATHER_PASS)
                                        {
                                            var arRes = apim.AutoPostPreBill(returnID);
                                            if (arRes.Result.Type == MsgType.Error)
                                            {
                                                handleResult.Message += string.Format("\n订单生单自动过账失败：{0}", arRes.Result.Message);
                                            }
                                        }

                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    // An exception during posting is logged, and its log ID is
                                    // appended to the message instead of failing the generated
                                    // bill.
                                    string s=this.Logger.Error(ex);
                                    handleResult.Message += string.Format("\n订单生单自动过账失败,异常ID:{0}",s);
                                }

                            }
                            else if (billtype == Convert.ToInt32(BillType.BUYORDER_VCHTYPE))
                            {
                                try
                                {
                                    //订单采购生单后自动过账
                                    if (UserConfigSetting.AllowAutoPostBuy)
                                    {
                                        // Purchase orders mirror the sale logic: under
                                        // AllowAutoPostBuy, a payment bill (item 0) with the
                                        // pay-post permission goes to AutoPostPaymentBill, and
                                        // otherwise the prepay-post permission routes to
                                        // AutoPostPrePayBill.
                                        if (UserConfigSetting.AllowAutoCreatBuyItem == 0 && LimitSetting.LIMIT_PAY_PASS)
                                        {
                                            var arRes = apim.AutoPostPaymentBill(returnID);
                                            if (arRes.Type == MsgType.Error)
                                            {
                                                handleResult.Message += string.Format("\n订单生单自动过账失败：{0}", arRes.Message);
                                            }
                                        }
                                        else if (LimitSetting.LIMIT_PREPAY_PASS)
                                        {
                                            var arRes = apim.AutoPostPrePayBill(returnID);
                                            if (arRes.Result.Type == MsgType.Error)
                                            {
                                                handleResult.Message += string.Format("\n订单生单自动过账失败：{0}", arRes.Result.Message);
                                            }
                                        }

                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    string s=this.Logger.Error(ex);
                                    handleResult.Message += string.Format("\n订单生单自动过账失败,异常ID:{0}",s);
                                }
                            }
                        }
                    }
                    else
                    {
                        // On a result that is not positive, the bill is reported as Error and
                        // rolled back. returnID 1 prefixes the returned text with a failure label;
                        // any other returnID reports the bill name plus the returned text.
                        handleResult.Type = MsgType.Error;
                        if (returnID == 1)
                        {
                            handleResult.Message = "生成单据失败:" + strReturnBillCode;
                        }
                        else
                        {
                            handleResult.Message = strBillName + strReturnBillCode;
                        }
                        if (dbContext.HasBeginTransaction()) dbContext.Rollback();
                    }
                  
                    // returnID -999 overrides what came before with Info and an empty message, so
                    // AuditBill adds nothing to GenneicBillCode, and it commits if a transaction
                    // is still open.
                    if (returnID == -999)
                    {
                        handleResult.Type = MsgType.Info;
                        handleResult.Message = "";
                        if (dbContext.HasBeginTransaction()) dbContext.Commit();
                    }
                    handleResult.BillNumberid = billnumberid;
                }
                catch (System.Exception tx)
                {
                    // Any exception in this block is logged through Log and rolled back. The
                    // result is returned as built so far rather than rethrown, so the caller never
                    // sees the exception.
                    Log.Log(TelriDor.LogLevel.Error, "生单错误", tx);
                    if (dbContext.HasBeginTransaction() ) dbContext.Rollback();
                }

                return handleResult;
            }
        }

        /// <summary>
        /// Writes an operation log entry of the given type for one bill. It looks up the bill's
        /// index table name in Sys_BillName, reads the first header row of that table for the bill,
        /// and passes selected header fields to LogWrite.BillOperation. Nothing is logged when the
        /// header row is missing or when the BillOperationLogExecute logger is absent or not
        /// enabled.
        /// </summary>
        private void RecordBillOperationLog(BillBatchAuditInfoDetail bill, BillOperationType type)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //bill module
                var sql = "SELECT IndexTable FROM dbo.Sys_BillName WHERE BillType=@billtype";
                var billNameParam = new SqlDbParameters();
                billNameParam.Add("@billtype", bill.BillType);
                // The IndexTable value is placed into the SQL text by string.Format, while the
                // bill ID and type are passed as parameters.
                var format = dbContext.SelectFirstRow(sql, billNameParam);
                //bill
                sql = string.Format("SELECT  TOP 1 * FROM {0} WHERE BillnumberID=@billnumberid AND BillType=@billtype",
                    format.GetValue("indextable", string.Empty));
                var param = new SqlDbParameters();
                param.Add("@billnumberid", bill.BillNumberId);
                param.Add("@billtype", bill.BillType);
                var head = dbContext.SelectFirstRow(sql, param);
                if (head != null)
                {
                    var logger = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                    if (logger != null && logger.IsWrite("BillOperationLogExecute"))
                    {
                        // Each header value is read with an explicit default: empty for billdate,
                        // 0 for the IDs and 0M for ntotalmoney. draft is always true, and the
                        // operator is the session EID.
                        var data = new HashObject();
                        data.Add("billnumberid", bill.BillNumberId);
                        data.Add("billtype", bill.BillType);
                        data.Add("billcode", bill.BillCode);
                        data.Add("billdate", head.GetValue("billdate", ""));
                        data.Add("dealbid", head.GetValue("dealbid", 0));
                        data.Add("bid", head.GetValue("bid", 0));
                        data.Add("eid", head.GetValue("eid", 0));
                        data.Add("did", head.GetValue("did", 0));
                        data.Add("ntotalmoney", head.GetValue("ntotalmoney", 0M));
                        data.Add("operationtype", type);
                        data.Add("operateeid", SessionManager.EID);
                        data.Add("draft", true);
                        data.Add("ip", BillOperationLogHandler.GetIP());

                        LogWrite.BillOperation(data);
                    }
                }
            }
        }
    }
}
