/*
 * Posts a batch of draft bills one at a time for the batch-posting feature, recording each failure
 * and moving on to the next bill. BatchAuditingBill drives the flow. For each bill it runs an
 * approval pre-check on a second database context, opens a transaction on the posting context,
 * then fetches costs, posts, and runs the post-pass handlers. It commits only when every step
 * succeeds, then refreshes caches, sends a channel message and writes the operation log. Every
 * failure path adds to the shared errorCount, errorMsg and (mostly) errorBillNumberID fields and
 * rolls back that bill's work. Credentials for successfully committed bills are updated together
 * after the loop.
 */
#region using

using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors.Service;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Query;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config.BaseInfoCache.Ptype;
using TelriDor.PushMessageSDK;

#endregion

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    /// <summary>
    /// 集中过账
    /// </summary>
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, Galbenia.Dependency.ITransientDependency
    {
        #region 私有方法

        #region private方法



        /// <summary>
        /// 根据供应链ID,获取字典信息
        /// </summary>
        /// <param name="dbContext">数据库</param>
        /// <param name="kid">KID</param>
        /// <param name="cargoid">供应链ID</param>
        /// <returns></returns>
        private IHashObject getCargoID(IDbContext dbContext, int kid, int cargoid)
        {
            // Reads at most one Bas_CargoType row for the given KID and cargo id, returning a
            // constant 1 column plus the deleted flag and full name. Callers can use it both as an
            // existence test and to read the row's state.
            var rows = dbContext.SelectFirstRow(@"SELECT top 1 1,deleted,fullname FROM dbo.Bas_CargoType WHERE KID=@kid and cargoid=@cargoid"
                                 , new SqlDbParameters { { "@KID", kid }, { "@cargoid", cargoid } });
            return rows;
        }
        /// <summary>
        /// 检查库存商品是否有成本价
        /// </summary>
        /// <param name="dbContext">dbContext</param>
        /// <param name="billtype"></param>
        /// <param name="tablename"></param>
        /// <param name="billNumberID"></param>
        /// <param name="billcode"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckGoodsCostPrice(IDbContext dbContext, BillType billtype, string tablename, long billNumberID,string billcode, ref string msg)
        {
            msg = string.Empty;
            // The default query lists the non-service goods on the bill's detail table with their
            // costing method and chosen cost price. The table name and id are written straight
            // into the SQL text, so tablename must be one of the bill detail tables.
            var sql = $@"SELECT a.pid,p.FullName,a.GoodsNumber,p.CostingMethod,a.GoodsCostPrice  FROM {tablename} a  INNER JOIN Bas_ptype p ON a.pid=p.pid AND P.IsService=0 WHERE BillNumberId={billNumberID}";
            // Exchange bills need the InOrOut column as well, because only the incoming side is
            // checked below.
            if (billtype == BillType.BUYGOODS_EXCHANGE_VCHTYPE)
                sql = $@"SELECT a.pid,p.FullName,a.GoodsNumber,p.CostingMethod,a.GoodsCostPrice,a.InOrOut  FROM {tablename} a  INNER JOIN Bas_ptype p ON a.pid=p.pid AND P.IsService=0 WHERE BillNumberId={billNumberID}";
            var ptypes = dbContext.Select(sql);
            if (ptypes != null && ptypes.Count > 0)
            {
                foreach (var p in ptypes)
                {
                    // For the listed bill types, a line needs a specified batch when the
                    // account-wide costing is Specified, or when costing is per-product and this
                    // product's own method is Specified. Example: a SALE_VCHTYPE bill under
                    // PTypeCost with a product whose costingmethod equals Specified must carry a
                    // cost price.
                    if ((billtype == BillType.BusinessBuyPacket || billtype == BillType.PACKET_VCHTYPE || billtype == BillType.PRICE_ALLOT_VCHTYPE || billtype == BillType.StockCheck_VCHTYPE || billtype == BillType.OTHERINBILLL_VCHTYPE || billtype == BillType.OTHEROUTBILL_VCHTYPE || billtype == BillType.ALLOT_VCHTYPE || billtype == BillType.SALE_VCHTYPE || billtype == BillType.SELFMADE_MATERIALBILL_VCHTYPE || billtype == BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE) &&
                        (UserConfigSetting.Costing == (int)CostType.Specified || (UserConfigSetting.Costing == (int)CostType.PTypeCost && p.GetValue<int>("costingmethod", 0) == (int)CostType.Specified)))
                    {
                        // A goodscostprice of -1 (also the fallback passed to GetValue) means no
                        // batch was picked. The first such line stops the scan and returns true
                        // with a message asking the user to post the bill manually.
                        if (p.GetValue<int>("goodscostprice", -1) == -1)
                        {
                            msg = $@"单据【{billcode}】中商品【{p.GetValue<string>("fullname",string.Empty).ToString()}】没有指定批次，不支持批量过账，请打开这张单，点【审核过账】进行过账！";
                            return true;
                        }
                    }

                    // BUYGOODS_EXCHANGE_VCHTYPE is not in the list above, so exchange bills are
                    // checked only here. Only rows with inorout equal to 1 are examined, under the
                    // same costing rule.
                    if (billtype == BillType.BUYGOODS_EXCHANGE_VCHTYPE && p.GetValue<int>("inorout", 0) == 1)
                    {
                        if (UserConfigSetting.Costing == (int)CostType.Specified || (UserConfigSetting.Costing == (int)CostType.PTypeCost && p.GetValue<int>("costingmethod", 0) == (int)CostType.Specified))
                        {
                            if (p.GetValue<int>("goodscostprice", -1) == -1)
                            {
                                msg = $@"单据【{billcode}】中商品【{p.GetValue<string>("fullname",string.Empty).ToString()}】没有指定批次，不支持批量过账，请打开这张单，点【审核过账】进行过账！";
                                return true;
                            }
                        }
                    }
                }
            }
            // Returns false when no line lacks a batch, including when the query returns no rows.
            // True always means msg holds the reason.
            return false;
        }
        /// <summary>
        /// 检查是否允许只可引用调拨申请单过账
        /// </summary>
        /// <param name="dbContext">dbContext</param>
        /// <param name="billID"></param>
        /// <param name="billtype"></param>
        /// <param name="billcode"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckIsUseAllotApplyBillPass(IDbContext dbContext, long billID, BillType billtype, string billcode, ref string msg)
        {
            string sql = "";
            // Only ALLOT_VCHTYPE reads Bill_MoveBill. Every other bill type passed in is looked up
            // in Bill_MoveBJBill.
            if (billtype == BillType.ALLOT_VCHTYPE) // 调拨单
            {
                sql = $@" SELECT  count(*) FROM Bill_MoveBill WHERE BillNumberId={billID} AND AllotBillID=0";
            }
            else
            {
                sql = $@" SELECT  count(*) FROM Bill_MoveBJBill WHERE BillNumberId={billID} AND AllotBillID=0";
            }

            // Any detail row with AllotBillID 0 was not created from an allot request. One such
            // row is enough to block the bill, so the method returns true with a message.
            if (dbContext.ExecuteScalar<int>(sql) > 0)
            {
                msg = $@"单据【{billcode}】：系统控制只有通过引用调拨申请单的同价、变价调拨单才允许过账，请确认后重试！";
                return true;
            }

            return false;
        }
        /// <summary>
        /// Turns a pass-manager response into a success flag. logMsg is written only on failure,
        /// and only when there is a response to read it from.
        /// </summary>
        private bool isPassOk(BillResultOutput response, BillBatchPassInfoDetail billinfo, ref string logMsg)
        {
            // A null response counts as failure but leaves logMsg unchanged.
            if (response == null)
                return false;

            // Success needs both an OK message type and a Success handle state. For example,
            // WithOk with any other state still fails.
            if (response.Result != null && response.Result.Type == MsgType.WithOk && response.Result.State == BillHandleState.Success)
            {
                return true;
            }

            // When a Result is present, its Message is used. Otherwise the first entry in Errors
            // is used, and later errors are ignored.
            if (response.Result != null)
            {
                logMsg = response.Result.Message;
            }
            else if (response.Errors != null && response.Errors.Count > 0)
            {
                logMsg = response.Errors[0].ErrorMessage;
            }

            // The bill code is prefixed even when neither source supplied text, giving a message
            // with an empty reason.
            logMsg = $@"编号：【{billinfo.BillCode}】,{logMsg}";

            return false;
        }
        /// <summary>
        /// 批量过账单据
        /// </summary>
        /// <param name="dbContext">数据库</param>
        private void BatchAuditingBill(IDbContext dbContext)
        {
            // Approval look-ups run on this separate context so they stay outside the posting
            // transaction opened on dbContext. It is disposed only after the loop ends.
            var newDbContext = IocInstance.Resolve<IDbContextFactory>().Create(); //审核过账需要重新打开一个事务执行
            var bills = new List<BillBatchPassInfoDetail>();
            // Each bill gets its own commit or rollback on dbContext. A failure skips to the next
            // bill instead of aborting the batch.
            foreach (var bill in billInfoDto.BillInfos)
            {
                // Entries with BillNumberID -1 are skipped with no error recorded.
                if (bill.BillNumberID == -1)
                    continue;
                string logMsg = string.Empty;
                //众包红包审核
                if (bill.ImportType == null || bill.ImportType != (int)ImportTypeEnum.CrowdTradeReceiptSendUrl)
                {
                    var passAudit = IocInstance.Resolve<IBillAuditingProvider>();

                    var reasonParams = new AuditingReasonParams();
                    //获取主信息
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@intBillNumberID", bill.BillNumberID);
                    parameters.Add("@intBillType", bill.BillType);
                    // GP_QueryToCheckIfAudit returns the bill header totals that feed the approval
                    // rule check, plus the bill's IfAudit state.
                    DataRow row = newDbContext.ExecuteFirstRowSQL("GP_QueryToCheckIfAudit", parameters, null, null, CommandType.StoredProcedure);
                    // If the procedure returns no row, ifAudit stays "0". The bill then goes
                    // through verification with default header values.
                    var ifAudit = "0";
                    if (row != null)
                    {
                        reasonParams.BillNumberId = (long)row["BillNumberID"];
                        reasonParams.BillType = (BillType)row["BillType"];
                        reasonParams.SID = (int)row["SID"];
                        reasonParams.BID = (int)row["BID"];
                        reasonParams.DealBID = (int)row["DealBID"];
                        reasonParams.DID = (int)row["DID"];
                        reasonParams.TotalQty = (decimal)row["TotalQty"];
                        reasonParams.DiscountMoney = (decimal)row["DiscountMoney"];
                        reasonParams.TotalInMoney = (decimal)row["TotalInMoney"];
                        reasonParams.TotalMoney = (decimal)row["TotalMoney"];
                        reasonParams.PreferenceMoney = (decimal)row["PreferenceMoney"];
                        ifAudit = row["IfAudit"].ToString();
                    }
                    // States "2", "3" and "6" reject the bill outright. States "0" and "4" are
                    // verified against the approval rules. Any other value skips verification and
                    // goes straight to posting.
                    switch (ifAudit)
                    {
                        // Each rejection counts an error and rolls back any transaction still open
                        // on dbContext. These rejections do not add the bill to errorBillNumberID.
                        case "2":
                            {
                                errorCount++;
                                errorMsg.Add($"单据{bill.BillCode}在审核中，不能直接过账!");
                                if (dbContext.HasBeginTransaction())
                                {
                                    dbContext.Rollback();
                                }
                                continue;
                            }
                        case "3":
                            {
                                errorCount++;
                                errorMsg.Add($"单据{bill.BillCode}审核不通过，不能直接过账!");
                                if (dbContext.HasBeginTransaction())
                                {
                                    dbContext.Rollback();
                                }
                                continue;
                            }
                        case "6":
                            {
                                errorCount++;
                                errorMsg.Add($"单据{bill.BillCode}待审核，不能直接过账!");
                                if (dbContext.HasBeginTransaction())
                                {
                                    dbContext.Rollback();
                                }
                                continue;
                            }
                        // Only in these states can the bill still be posted without approval,
                        // provided the rule check below does not demand it.
                        case "0":
                        case "4":
                            {
                                //获取明细
                                parameters = new SqlDbParameters();
                                parameters.Add("@intBillNumberID", bill.BillNumberID);
                                parameters.Add("@intBillType", bill.BillType);
                                // Detail lines are loaded from the audit context, while the
                                // verifier receives the posting context through
                                // reasonParams.dbContext.
                                reasonParams.Details = newDbContext.Query<AuditingReasonDetailsParams>("GP_QueryDetailToCheckIfAudit", parameters, null, true, null, CommandType.StoredProcedure).ToList();
                                if (reasonParams != null)
                                {
                                    reasonParams.dbContext = dbContext;
                                    reasonParams.UserDefineIndex = GetUserDefineBillIndex(reasonParams.BillNumberId, (int)reasonParams.BillType, newDbContext);
                                    reasonParams.UserDefineDetail = GetUserDefineDetails(reasonParams.BillNumberId, (int)reasonParams.BillType, newDbContext);
                                    // The verifier decides whether the bill's totals, details and
                                    // user-defined fields trigger an approval flow.
                                    AuditingVerifyResult verifyResult = passAudit.Verify(reasonParams);
                                    // Both a required approval and a verifier error block posting.
                                    // Any other code lets the bill continue.
                                    if (verifyResult.Code == "WithAuditConfirm" || verifyResult.Code == "Error")
                                    {
                                        errorCount++;
                                        errorMsg.Add($"单据{bill.BillCode}需要提交审核，不能直接过账!");
                                        if (dbContext.HasBeginTransaction())
                                        {
                                            dbContext.Rollback();
                                        }
                                        continue;
                                    }
                                }
                            }
                            break;
                    }
                }
                // The transaction is started only after the approval check, so cost fetching,
                // posting and the after-pass handlers all share it. DealCostPrice returns true on
                // failure and fills logMsg.
                if (!dbContext.HasBeginTransaction())
                {
                    dbContext.BeginTransaction();
                }
                //取成本
                if (DealCostPrice(dbContext, bill, ref logMsg))
                {
                    // The bill id is recorded so callers can tell which bills failed, alongside
                    // the message.
                    errorCount++;
                    errorBillNumberID.Add(bill.BillNumberID);
                    errorMsg.Add(logMsg);
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Rollback();
                    }
                    continue;
                }

                // Bills in the tip-bill module are posted through IPassVchManager, except
                // BusinessCustomerDepositChange. All others go through the GP_BatchPost procedure
                // in AuditingBill.
                int moduleType = BillTypeOfTable.GetBillModule(bill.BillType);
                bool isTipPass = moduleType.Equals((int)BillModuleType.TipBill);
                bool passResult = false;
                if (isTipPass && (int)bill.BillType != (int)BillType.BusinessCustomerDepositChange)
                {
                    //TIP提示单据过账
                    ApiPassBillInput apiPassBillInput = new ApiPassBillInput();
                    apiPassBillInput.BillNumberID = bill.BillNumberID;
                    apiPassBillInput.BillType = bill.BillType;
                    apiPassBillInput.Poster = SessionManager.EID;
                    apiPassBillInput.PostTime = DateTime.Now;
                    // The poster is the current session user, and the post time is the server's
                    // local clock.
                    var response = IocInstance.Resolve<IPassVchManager>().Pass(dbContext, apiPassBillInput);
                    passResult = isPassOk(response, bill, ref logMsg);
                }
                else
                {
                    // AuditingBill returns true on success. This is the reverse of the check
                    // helpers, which return true on failure.
                    passResult = AuditingBill(dbContext, bill, ref logMsg);
                }
                // A failed pass is counted and rolled back, and the bill is skipped before any
                // post-pass handler runs.
                if (!passResult)
                {
                    errorCount++;
                    errorBillNumberID.Add(bill.BillNumberID);
                    errorMsg.Add(logMsg);
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Rollback();
                    }
                    continue;
                }

                //过账后处理数据
                if (BatchPassAfterDataHandle(dbContext, bill, ref logMsg))
                {
                    // BatchPassAfterDataHandle has already counted the error and rolled back, so
                    // the bill is only skipped here.
                    continue;
                }

                //事务提交
                if (dbContext.HasBeginTransaction())
                {
                    // The commit happens only after posting and all five handlers succeed. That
                    // makes the bill's pass and its side data atomic.
                    dbContext.Commit();
                }
                // Only committed bills are collected, so the credential update after the loop
                // never sees a failed bill.
                bills.Add(bill);
                //过账后刷新处理数据
                BatchPassCommitAfterDataHandle(bill);

                // The steps from here on run after the commit, so they can no longer undo the
                // posting.
                if (UserConfigSetting.isallchannel)
                {
                    // Only these four sale and retail types send a channel message.
                    List<int> 销售单 = new List<int>() { (int)BillType.RETAILSALE_VCHTYPE, (int)BillType.SALE_VCHTYPE, (int)BillType.SALEBACK_VCHTYPE, (int)BillType.RetailBackBill };

                    int type = (int)bill.BillType;

                    int billadmin = 0;

                    // Return types are flagged with billadmin 1. Example: a SALEBACK_VCHTYPE bill
                    // sends billadmin 1, while a SALE_VCHTYPE bill sends 0.
                    if (type == (int)BillType.SALEBACK_VCHTYPE || type == (int)BillType.RetailBackBill)
                    {
                        billadmin = 1;
                    }

                    // draft is 0 only for crowd-trade receipt imports. A null ImportType compares
                    // unequal and gives 1.
                    int draft = bill.ImportType != (int)ImportTypeEnum.CrowdTradeReceiptSendUrl ? 1 : 0;

                    SendPostMessage sendPostMessage = new SendPostMessage();
                    // The id is narrowed with Convert.ToInt32, which throws if it exceeds the int
                    // range.
                    if (bill.BillNumberID > 0 && 销售单.Contains(type))
                    {
                        sendPostMessage.QQDSendMessage(Convert.ToInt32(bill.BillNumberID), "draft", "post", type, billadmin, draft);
                    }
                }
                //记录操作日志
                RecordBillOperationLog(bill);
            }
            // Credentials are updated once for all committed bills, through dbContext and outside
            // the per-bill transactions.
            if (UserConfigSetting.Finance)
            {
                CredenceService credenceService = new CredenceService();
                credenceService.BatchUpdateCredence(bills, dbContext);
            }
            // Any failure on a bill is recorded in the shared fields and the loop continues, so
            // the batch runs to this point unless an exception escapes.
            newDbContext.Dispose();
        }
        /// <summary>
        /// 批量过账单据过账后数据处理
        /// </summary>
        /// <param name="dbContext">数据库</param>
        /// <param name="bill">已过账单</param>
        /// <param name="logMsg">异常消息</param>
        /// <returns></returns>
        private bool BatchPassAfterDataHandle(IDbContext dbContext, BillBatchPassInfoDetail bill, ref string logMsg)
        {
            // The five steps run in order and stop at the first failure, which rolls back and
            // records the error once for the bill.
            bool exception = false;
            //处理事前费用数据
            if (BatchAutoFeeDate(dbContext, bill, ref logMsg))
            {
                // Each failing step records the error, rolls back the whole bill including its
                // pass, and sets the flag that skips the remaining steps.
                errorCount++;
                errorBillNumberID.Add(bill.BillNumberID);
                errorMsg.Add(logMsg);
                if (dbContext.HasBeginTransaction())
                {
                    dbContext.Rollback();
                }
                exception = true;
            }
            //处理请购单数据
            if (!exception && BatchAutoDate(dbContext, bill, ref logMsg))
            {
                errorCount++;
                errorBillNumberID.Add(bill.BillNumberID);
                errorMsg.Add(logMsg);
                if (dbContext.HasBeginTransaction())
                {
                    dbContext.Rollback();
                }
                exception = true;
            }
            //处理买卖调价追踪
            if (!exception && BatchPassPriceTrack(dbContext, bill, ref logMsg))
            {
                errorCount++;
                errorBillNumberID.Add(bill.BillNumberID);
                errorMsg.Add(logMsg);
                if (dbContext.HasBeginTransaction())
                {
                    dbContext.Rollback();
                }
                exception = true;
            }
            //处理商品记录问题 
            if (!exception && BatchAutoPTypeRemeber(dbContext, bill, ref logMsg))
            {
                errorCount++;
                errorBillNumberID.Add(bill.BillNumberID);
                errorMsg.Add(logMsg);
                if (dbContext.HasBeginTransaction())
                {
                    dbContext.Rollback();
                }
                exception = true;
            }
            //更新商品表预销售价问题
            if (!exception && BatchAutoUpdatePtypePreSalePrice(dbContext, bill, ref logMsg))
            {
                errorCount++;
                errorBillNumberID.Add(bill.BillNumberID);
                errorMsg.Add(logMsg);
                if (dbContext.HasBeginTransaction())
                {
                    dbContext.Rollback();
                }
                exception = true;
            }
            // True means the bill is already rolled back and reported, and the caller must not
            // commit.
            return exception;
        }
        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool AuditingBill(IDbContext dbContext, BillBatchPassInfoDetail bill, ref string msg)
        {
            // msg is reset on entry and holds text after both success and failure, since the
            // procedure's message is read either way.
            msg = string.Empty;
            try
            {
                SqlDbParameters parameter = new SqlDbParameters();
                parameter.Add("@Poster", SessionManager.EID);
                parameter.Add("@intBillNumberID", bill.BillNumberID);
                parameter.Add("@intBillType", (int)bill.BillType);
                // The procedure reports its outcome through these two output parameters instead of
                // throwing.
                parameter.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameter.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // The call runs inside dbContext's current transaction, so a later rollback undoes
                // the pass.
                dbContext.Execute("GP_BatchPost", parameter, dbContext.Transaction, null, CommandType.StoredProcedure);
                int result = parameter.Get<int>("@intReturn");
                msg = parameter.Get<string>("@strMsg");
                // Any return code other than BillPassResult.Success is a failure, and the bill
                // code is prefixed to the procedure's message.
                if (result != (int)BillPassResult.Success)
                {
                    msg = string.Format("单据【{0}】，", bill.BillCode) + msg;
                    // The first Replace swaps the literal backslash-n pairs in the returned text
                    // for one real newline. The second removes newline and carriage-return pairs.
                    msg = msg.Replace("\\n\\n", "\n").Replace("\n\r", "");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                // Exceptions from the call become a false result with the bill code and exception
                // text, so the batch carries on.
                msg = string.Format("单据【{0}】过账失败！错误：{1}", bill.BillCode, e.Message);
                return false;
            }
        }
        /// <summary>
        /// 批量过账单据过账后刷新缓存
        /// </summary>
        /// <param name="bill"></param>
        private void BatchPassCommitAfterDataHandle(BillBatchPassInfoDetail bill)
        {
            //重刷商品缓存
            if ((bill.BillType == BillType.BUY_VCHTYPE || bill.BillType == BillType.BUYGOODS_EXCHANGE_VCHTYPE) && UserConfigSetting.buybillpassautoupdatesaleprice == "1"
                    || (bill.BillType == BillType.PACKET_VCHTYPE || bill.BillType == BillType.SELFMADE_RECEIVEBILL_VCHTYPE || bill.BillType == BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE) && UserConfigSetting.PacketAndReceiveBillPassAutoUpdateSalePrice)
            {
                // The condition has two groups joined by OR. Buy and buy-exchange bills need the
                // buy-bill sale-price setting set to "1". Packet, self-made receive and
                // subcontract receive bills need the packet and receive setting to be true. The
                // part of the base-info cache is refreshed only after commit, so it reads the
                // committed prices.
                PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
            }
        }
        /// <summary>
        /// 批量过账单据-买卖调价追踪
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool BatchPassPriceTrack(IDbContext dbContext, BillBatchPassInfoDetail bill, ref string msg)
        {
            msg = string.Empty;
            // Only these types get price tracking. Any other type returns false without touching
            // the database.
            if (new List<int>() { (int)BillType.BUYBACK_VCHTYPE ////采购退货单
                        ,(int)BillType.SALE_VCHTYPE ////销售
                        ,(int)BillType.BUY_VCHTYPE ////采购
                        ,(int)BillType.SALEBACK_VCHTYPE ////销售退货单
                        ,(int)BillType.BusinessRetailPeservation
                        ,(int)BillType.BusinessSalePeservation
                        ,(int)BillType.BusinessRetailBack
                        ,(int)BillType.BusinessRetailExchange
                        ,(int)BillType.COMMISSION_SALE_SEND_VCHTYPE
                        ,(int)BillType.COMMISSION_SALE_BACK_VCHTYPE
                        ,(int)BillType.SALEGOODS_EXCHANGE_VCHTYPE ////销售换货单
                        ,(int)BillType.BUYGOODS_EXCHANGE_VCHTYPE////采购换货单
                        ,(int)BillType.WX_REPLACE_VCHTYPE
                        ,(int)BillType.WX_GOTO_VCHTYPE
                        ,(int)BillType.WX_SENDBACK_VCHTYPE
                        ,(int)BillType.WX_GETBACK_VCHTYPE
                        ,(int)BillType.StayWellBill
                        ,(int)BillType.RETAILSALE_VCHTYPE
                        ,(int)BillType.BusinessPacketBack
                        ,(int)BillType.BusinessBuyPacket
                        ,(int)BillType.TransferGoodsAccount
                        ,(int)BillType.TransferGoodsOrderAccount
            }.Contains((int)bill.BillType))
            {
                try
                {
                    SqlDbParameters parameter = new SqlDbParameters();
                    parameter.Add("@billnumberid", bill.BillNumberID);
                    parameter.Add("@billtype", (int)bill.BillType);
                    // GP_BatchPassPT runs in the bill's transaction, so its changes are rolled
                    // back with the bill if a later step fails.
                    dbContext.Execute("GP_BatchPassPT", parameter, dbContext.Transaction, null, CommandType.StoredProcedure);
                }
                catch (Exception e)
                {
                    msg = string.Format("单据【{0}】价格跟踪处理失败！错误：{1}", bill.BillCode, e.Message);
                    // True means failure here. A successful call falls through to the final return
                    // false.
                    return true;
                }
            }
            else
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// 过账成功自动生成事前手续费数据
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool BatchAutoFeeDate(IDbContext dbContext, BillBatchPassInfoDetail bill, ref string msg)
        {
            msg = string.Empty;
            // Only packet, buy and sale bills produce up-front fee data. Other types are a no-op
            // success.
            if (new List<BillType>() { //采购入库单
                BillType.PACKET_VCHTYPE
                //采购单
                ,BillType.BUY_VCHTYPE
                //销售单
                ,BillType.SALE_VCHTYPE
            }.Contains(bill.BillType))
            {
                try
                {
                    // Each type calls its own domain service on the shared context, so the
                    // generated data joins the bill's transaction.
                    switch (bill.BillType) // 生成事前费用数据
                    {
                        case BillType.PACKET_VCHTYPE:
                            {
                                IocInstance.Resolve<IPacketBillDomainService>().BatchAutoGenerateFee(bill.BillNumberID, dbContext);
                                break;
                            }

                        case BillType.BUY_VCHTYPE:
                            {
                                IocInstance.Resolve<IBuyBillDomainService>().BatchAutoGenerateData(bill.BillNumberID, dbContext);
                                break;
                            }
                        case BillType.SALE_VCHTYPE:
                            {
                                IocInstance.Resolve<ISaleBillDomainService>().BatchAutoGenerateData(bill.BillNumberID, dbContext);
                                break;
                            }
                    }
                }
                catch (BillHandleResultException eb)
                {
                    // Domain failures carry their text in HandleResult.Message. Any other
                    // exception uses its own message.
                    msg = string.Format("单据【{0}】生成事前费用数据处理失败！错误：{1}", bill.BillCode, eb.HandleResult.Message);
                    return true;
                }
                catch (Exception e)
                {
                    msg = string.Format("单据【{0}】生成事前费用数据处理失败！错误：{1}", bill.BillCode, e.Message);
                    return true;
                }
            }
            else
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// 过账成功自动回写请购单
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool BatchAutoDate(IDbContext dbContext, BillBatchPassInfoDetail bill, ref string msg)
        {
            msg = string.Empty;
            // Only buy-return, buy-exchange, sale-return and sale-exchange bills write back to
            // requisitions.
            if (new List<BillType>() { ////采购退货单
                        BillType.BUYBACK_VCHTYPE
                   ,BillType.BUYGOODS_EXCHANGE_VCHTYPE ////采购换货单
                         ,BillType.SALEBACK_VCHTYPE ///销售退货单
                        ,BillType.SALEGOODS_EXCHANGE_VCHTYPE ////销售换货单
                }.Contains(bill.BillType))
            {
                try
                {
                    switch (bill.BillType) // 回写请购数据
                    {
                        case BillType.BUYBACK_VCHTYPE:
                            {
                                IocInstance.Resolve<IBuyBackBillDomainService>().BatchAutoGenerateData(bill.BillNumberID, dbContext);
                                break;
                            }
                        case BillType.BUYGOODS_EXCHANGE_VCHTYPE:
                            {
                                IocInstance.Resolve<IBuyGoodsExchangeBillDomainService>().BatchAutoGenerateData(bill.BillNumberID, dbContext);
                                break;
                            }
                        case BillType.SALEBACK_VCHTYPE:
                            {
                                IocInstance.Resolve<ISaleBackBillDomainService>().BatchAutoGenerateData(bill.BillNumberID, dbContext);
                                break;
                            }
                        case BillType.SALEGOODS_EXCHANGE_VCHTYPE:
                            {
                                IocInstance.Resolve<ISaleGoodsExchangeBillDomainService>().BatchAutoGenerateData(bill.BillNumberID, dbContext);
                                break;
                            }
                    }
                }
                catch (BillHandleResultException eb)
                {
                    // Both exception kinds turn into a true result with a message, which tells the
                    // caller to roll back the bill.
                    msg = string.Format("单据【{0}】回写请购单失败！错误：{1}", bill.BillCode, eb.HandleResult.Message);
                    return true;
                }
                catch (Exception e)
                {
                    msg = string.Format("单据【{0}】回写请购单失败！错误：{1}", bill.BillCode, e.Message);
                    return true;
                }
            }
            else
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// 批量过账单据--商品记录
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool BatchAutoPTypeRemeber(IDbContext dbContext, BillBatchPassInfoDetail bill, ref string msg)
        {
            msg = string.Empty;
            // Goods records are written only for these five types, through BtypeRecordAppService
            // on the bill's context.
            if (new List<BillType>() {
                        BillType.BUY_VCHTYPE //采购单
                   ,BillType.BUYGOODS_EXCHANGE_VCHTYPE ///采购换货单
                         ,BillType.BusinessBuyPacket
                        ,BillType.SALE_VCHTYPE ////销售单
                        ,BillType.SALEGOODS_EXCHANGE_VCHTYPE ///销售换货单
                }.Contains(bill.BillType))
            {
                try
                {
                    BtypeRecordAppService app = new BtypeRecordAppService();
                    // Exceptions from the record service are caught below and reported as a
                    // failure for this bill only.
                    app.BtypeRecordByPid(bill.BillNumberID, bill.BillType, "", null, false, dbContext);
                }
                catch (BillHandleResultException eb)
                {
                    msg = string.Format("单据【{0}】商品记录失败！错误：{1}", bill.BillCode, eb.HandleResult.Message);
                    return true;
                }
                catch (Exception e)
                {
                    msg = string.Format("单据【{0}】商品记录失败！错误：{1}", bill.BillCode, e.Message);
                    return true;
                }
            }
            else
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// 批量过账单据--更新商品表预销售价
        /// </summary>
        /// <returns></returns>
        private bool BatchAutoUpdatePtypePreSalePrice(IDbContext dbContext, BillBatchPassInfoDetail bill, ref string msg)
        {
            // This step has no bill-type filter here. Every bill that reaches it calls the
            // pre-sale-price update, which returns false on success and true with a message on any
            // exception.
            msg = string.Empty;
            {
                try
                {
                    BaseDomainService app = new BaseDomainService(dbContext);
                    app.BuyBillUpdatePtypePreSalePrice(bill.BillNumberID, bill.BillType);
                    return false;
                }
                catch (BillHandleResultException eb)
                {
                    msg = string.Format("单据【{0}】商品记录失败！错误：{1}", bill.BillCode, eb.HandleResult.Message);
                    return true;
                }

                catch (Exception e)
                {
                    msg = string.Format("单据【{0}】商品记录失败！错误：{1}", bill.BillCode, e.Message);
                    return true;
                }
            }
        }
        #endregion

        #endregion
    }
}
