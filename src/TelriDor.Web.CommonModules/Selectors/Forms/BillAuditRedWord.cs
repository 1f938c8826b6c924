/*
 * Runs the "red-word" reversal of an audited bill, and checks whether a bill is tied to shared
 * fees. RedWord is the web entry point. It hands off to RedWordCore, which first looks for a
 * bill-type-specific service registered in the IoC container. If none is registered, it runs a
 * fixed sequence of checks and stored procedures inside one database transaction, with
 * CheckCredence as one of those checks. Failures come back as BillHandleResult values taken from
 * BillHandleResultException. Only unexpected exceptions reach RedWord's generic catch, which turns
 * them into a failed output carrying the logger's error id.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Text;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using Galbenia;
using System.Linq;
using TelriDor.Web.Logger;
using System.Collections.Generic;
using Galbenia.Dependency;
namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class BillAuditRedWord: ParamsPagerController<BillAuditRedWordPageParam>
    {
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();
        [WebMethod]
        public BillHandleResult IfHasShareFee(long billnumberid, int billtype)
        {
            int result = 2;
            BillDeleteService deleteService = new BillDeleteService();
            if (billtype == 34 || billtype == 16 || billtype == 305 || billtype == 11)//采购入库单，采购订单，零售单，销售单
            {
                var sharedBySource = deleteService.GetSharedBySource(billnumberid, billtype, ref result);
                if (sharedBySource != null)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = billnumberid,
                        ID = result,
                        Message = sharedBySource[0].GetValue<string>("billcode")
                    };
                }
            }
            else if (billtype == 36 || billtype == 158)//费用单/应付增加单
            {
                var sharedByFee = deleteService.GetSharedByFee(billnumberid, billtype, ref result);
                if (sharedByFee != null)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = billnumberid,
                        ID = result,
                        Message = sharedByFee[0].GetValue<string>("billcode")
                    };
                }
            }
            // This is reached for unlisted bill types and when the type-specific lookup found
            // nothing. It tries the fee lookup first, and the source lookup only if the fee lookup
            // returned null. A hit here returns the bill id without a Message.
            if (deleteService.GetSharedByFee(billnumberid, billtype, ref result) != null || deleteService.GetSharedBySource(billnumberid, billtype, ref result) != null)
            {
                return new BillHandleResult()
                {
                    BillNumberid = billnumberid,
                    ID = result
                };
            }
            // No share found: BillNumberid is left at its default and only the code in result is
            // returned.
            return new BillHandleResult() { ID = result };
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.RedWord)]
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            if (redWordParamsInput == null)
            {
                throw new NullReferenceException("redWordParamsInput");
            }

            try
            {
                // A null from RedWordCore is treated as a failure and logged, separately from the
                // exception paths.
                var rs = this.RedWordCore(redWordParamsInput, skipconfirm);
                if (rs != null)
                {
                    return new BillResultOutput(rs);
                }

                this.Logger.Error("单据红冲失败，billcode：" + redWordParamsInput.BillCode);
                return BillResultOutput.Failed("单据红冲失败！");
            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException carries a ready-made result, such as a confirm
                // prompt or a validation error, so it is returned as is rather than as a generic
                // failure.
                this.Logger.Error(redWordParamsInput.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns a string that is appended to the user message as an
                // exception id, but only when it is non-empty.
                var log = this.Logger.Error("单据红冲异常，billcode：" + redWordParamsInput.BillCode, ex);

                return BillResultOutput.Failed("单据红冲失败！" + (!string.IsNullOrEmpty(log) ? "异常ID：" + log : string.Empty));
            }
        }

        /// <summary>
        /// 跟级别的审核
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <returns></returns>
        private BillHandleResult RedWordCore(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm)
        {
            // A service registered under the bill type's string name replaces the whole built-in
            // flow below, including the confirm, invoice, voucher and fee checks. The task's
            // Result is awaited synchronously.
            var iocManager = IocManager.Instance;
            var type = redWordParamsInput.BillType;
            if (iocManager.IsRegistered2<IBillRedWordBaseAppService>(type.ToString()))
            {
                try
                {
                    return iocManager.Resolve<IBillRedWordBaseAppService>(type.ToString()).RedWord(new RedWordPageParams
                    {
                        BillnumberId = redWordParamsInput.BillNumberId,
                        BillType = redWordParamsInput.BillType,
                        EID = redWordParamsInput.EID,
                        RedReason = redWordParamsInput.RedReason
                    }).Result;
                }
                catch (BillHandleResultException ex)
                {
                    return ex.HandleResult;
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Every write below shares this transaction. Any exception rolls it back in the
                // catches at the end, so a failed step leaves none of the earlier procedure
                // effects committed.
                db.BeginTransaction();
                try
                {
                    int resReturn = 0;
                    string resMsg = string.Empty;
                    var parameters = new SqlDbParameters();
                    // Gp_RedWordValidateTip can raise a confirm-type result
                    // (MsgType.WithBillConfirm) when it returns a non-zero code together with a
                    // message. Passing skipconfirm as true bypasses this whole check.
                    if (!skipconfirm)
                    {
                        parameters.Add("@intBlueBillNumberID", redWordParamsInput.BillNumberId);
                        parameters.Add("@intBillType", (int)redWordParamsInput.BillType);
                        parameters.Add("@isAllModify", 0);
                        parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                        parameters.Add("@strMsg", "", DbType.String, ParameterDirection.Output);
                        db.Execute("Gp_RedWordValidateTip", param: parameters, transaction: db.Transaction, commandType: CommandType.StoredProcedure);
                        resReturn = parameters.Get<int>("@intReturn");
                        resMsg = parameters.Get<string>("@strMsg");
                        if (resReturn != 0 && !string.IsNullOrEmpty(resMsg))
                        {
                            BillHandleResultException.ThrowConfirm(true, resMsg, MsgType.WithBillConfirm);
                        }
                    }
                    //校验单据发票已关联，不允许红冲
                    string sourceBillTable = string.Empty;
                    string sourceBillTable2 = string.Empty;
                    var billtype = redWordParamsInput.BillType;
                    // The switch maps each purchase, sale, retail and subcontract bill type to its
                    // index table and its detail table. For example, SALEBACK_VCHTYPE gives
                    // Bill_SALEIndex and Bill_SALEBackBill. Any other type leaves both names
                    // empty, and the invoice check is skipped.
                    switch (billtype)
                    {
                        case (BillType.BUY_VCHTYPE):
                            {
                                sourceBillTable = "Bill_BuyIndex";
                                sourceBillTable2 = "Bill_BuyBill";
                                break;
                            }
                        case (BillType.BUYBACK_VCHTYPE):
                            {
                                sourceBillTable = "Bill_BuyIndex";
                                sourceBillTable2 = "Bill_BuyBackBill";
                                break;
                            }
                        case (BillType.BUYGOODS_EXCHANGE_VCHTYPE):
                            {
                                sourceBillTable = "Bill_BuyIndex";
                                sourceBillTable2 = "Bill_BuyGoodsExchangeBill";
                                break;
                            }
                        case (BillType.SALE_VCHTYPE):
                            {
                                sourceBillTable = "Bill_SALEIndex";
                                sourceBillTable2 = "Bill_SALEBill";
                                break;
                            }
                        case (BillType.SALEBACK_VCHTYPE):
                            {
                                sourceBillTable = "Bill_SALEIndex";
                                sourceBillTable2 = "Bill_SALEBackBill";
                                break;
                            }
                        case (BillType.SALEGOODS_EXCHANGE_VCHTYPE):
                            {
                                sourceBillTable = "Bill_SALEIndex";
                                sourceBillTable2 = "Bill_SALEGoodsExchangeBill";
                                break;
                            }
                        case (BillType.RETAILSALE_VCHTYPE):
                            {
                                sourceBillTable = "Bill_RETAILIndex";
                                sourceBillTable2 = "Bill_RETAILBill";
                                break;
                            }
                        case (BillType.RetailBackBill):
                            {
                                sourceBillTable = "Bill_RETAILIndex";
                                sourceBillTable2 = "Bill_RETAILBackBill";
                                break;
                            }
                        case (BillType.外加工收货单):
                            {
                                sourceBillTable = "Bill_SubcontractIndex";
                                sourceBillTable2 = "Bill_SubcontractRECEIVEBILL_Product";
                                break;
                            }
                        case (BillType.外加工退货单):
                            {
                                sourceBillTable = "Bill_SubcontractIndex";
                                sourceBillTable2 = "Bill_SubcontractBackBill_Product";
                                break;
                            }
                    }
                    // The bill id is kept as a string here and later turned back with int.Parse.
                    // An id above int.MaxValue therefore throws a FormatException or
                    // OverflowException, which rolls back through the generic catch.
                    string secondBillCode = redWordParamsInput.BillNumberId.ToString();
                    var secondBillType = ((int)redWordParamsInput.BillType).ToString();
                    if (!string.IsNullOrEmpty(sourceBillTable))
                    {
                        var parameters1 = new SqlDbParameters();
                        parameters1.Add("@intBillNumberID", redWordParamsInput.BillNumberId);
                        parameters1.Add("@intBillType", (int)redWordParamsInput.BillType);
                        // The query finds an invoice that references this bill in either of two
                        // ways. One is through an invoice bill row linked to the index table by
                        // bill number and type. The other is through an invoice product row linked
                        // to a detail row, which also matches FromBillID to the detail ID. The
                        // UNION merges both id sets, and TOP 1 returns one invoice code. The table
                        // names are concatenated in, but only from the switch literals above.
                        var sb = new StringBuilder();
                        sb.Append("       SELECT TOP 1 a.BillCode ");
                        sb.AppendLine("       FROM Bill_InvoiceIndex a ");
                        sb.AppendLine("       INNER  JOIN ");
                        sb.AppendLine("       (");
                        sb.AppendLine("           SELECT a.BillNumberID");
                        sb.AppendLine("           FROM Bill_InvoiceBill a ");
                        sb.AppendLine("           INNER JOIN " + sourceBillTable + "  b  ");
                        sb.AppendLine("           ON a.FromBillNumberID = b.BillNumberId AND a.FromBillType = b.BillType ");
                        sb.AppendLine("           WHERE b.BillNumberId  = @intBillNumberID AND b.BillType =  @intBillType");
                        sb.AppendLine("           UNION ");
                        sb.AppendLine("           SELECT a.BillNumberID ");
                        sb.AppendLine("           FROM Bill_Invoice_PType a ");
                        sb.AppendLine("           INNER JOIN " + sourceBillTable2 + " b ");
                        sb.AppendLine("           ON a.FromBillNumberID = b.BillNumberId AND a.FromBillType = b.BillType AND a.FromBillID = b.ID ");
                        sb.AppendLine("           WHERE b.BillNumberId  = @intBillNumberID AND b.BillType =  @intBillType");
                        sb.AppendLine("       ) b");
                        sb.AppendLine("       ON a.BillNumberID = b.BillNumberID ");
                        try
                        {
                            // This lookup opens its own context and does not pass db.Transaction,
                            // so it runs outside the red-word transaction.
                            using (IDbContext mydb = IocInstance.Resolve<IDbContextFactory>().Create())
                            {
                                IHashObject cach = mydb.SelectFirstRow(sb.ToString(), parameters1);
                                if (cach != null)
                                    resMsg = "该单据关联了发票" + cach.GetValue("billcode", "") + "，请先删除发票后再红冲！";
                                else
                                    resMsg = string.Empty;
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }

                        if (!string.IsNullOrEmpty(resMsg))
                        {
                            BillHandleResultException.ThrowError(true, resMsg);
                        }
                    }

                    // CheckCredence runs before any red-word writes, so a bill that already has a
                    // voucher stops the process early.
                    CheckCredence(db, redWordParamsInput.BillNumberId, (int)redWordParamsInput.BillType, redWordParamsInput.BillCode);

                    var deleteService = new BillDeleteService();

                    #region 校验，由费用产生的单据不允许直接红冲；由销售费用产生的
                    //费用单
                    if (redWordParamsInput.BillType == BillType.EXPENSE_VCHTYPE || redWordParamsInput.BillType == BillType.ACCOUNT_CREDENCE_VCHTYPE)
                    {
                        //由事前费用产生的费用单及费用业务凭证无法直接红冲
                        if (deleteService.CheckIfFromFeeBefore(redWordParamsInput.BillNumberId, (int) redWordParamsInput.BillType))
                        {
                            resMsg = "由事前费用生成的费用单或业务凭证无法被直接红冲，如果有需要请红冲原单【" +
                                     deleteService.GetFeeSourceBillCode(redWordParamsInput.BillNumberId, (int) redWordParamsInput.BillType) + "】。";
                            BillHandleResultException.ThrowError(true, resMsg);
                        }
                    }
                    //应付增加
                    if (redWordParamsInput.BillType == BillType.PUTMONEY_ADD_VCHTYPE || redWordParamsInput.BillType == BillType.GETMONEY_ADD_VCHTYPE ||
                        redWordParamsInput.BillType == BillType.PUTMONEY_ADD_VCHTYPE)
                    {
                        //由销售费用产生的应付增加，应收增加，付款单不能单独红冲
                        if (deleteService.CheckIfFromSaleFee(redWordParamsInput.BillNumberId, (int) redWordParamsInput.BillType))
                        {
                            resMsg = "由销售出库单代客垫付生成的应付增加/应收增加/付款单无法被直接红冲。如果有需要请红冲【" +
                                     deleteService.GetFeeSourceBillCode(redWordParamsInput.BillNumberId, (int) redWordParamsInput.BillType) + "】。";
                            BillHandleResultException.ThrowError(true, resMsg);
                        }
                    }
                    #endregion
                    // CheckFee receives the shared db and may update resMsg and resReturn by ref.
                    // The later Gp_RedWord call overwrites both values before they are tested.
                    deleteService.CheckFee((int)redWordParamsInput.BillType, int.Parse(secondBillCode), redWordParamsInput.BillCode,
                        SessionManager.EID, db, redWordParamsInput.RedReason, ref resMsg, ref resReturn);

                    //采购入库单,采购退货单,采购以货换货单的红冲需要特殊处理
                    if (redWordParamsInput.BillType == BillType.BUY_VCHTYPE || redWordParamsInput.BillType == BillType.BUYBACK_VCHTYPE ||
                        redWordParamsInput.BillType == BillType.BUYGOODS_EXCHANGE_VCHTYPE || redWordParamsInput.BillType == BillType.SALE_VCHTYPE ||
                        redWordParamsInput.BillType == BillType.SALEBACK_VCHTYPE || redWordParamsInput.BillType == BillType.SALEGOODS_EXCHANGE_VCHTYPE)
                    {
                        // Despite the preceding comment, this branch covers the three purchase
                        // types and the three sale types.
                        deleteService.RequestAndPriceHandle(redWordParamsInput.BillType, int.Parse(secondBillCode), redWordParamsInput.BillCode, db, ref resMsg, ref resReturn);
                    }
                    //返写单据关联关系明细
                    BtypeRecordAppService btypeRecordAppService = new BtypeRecordAppService();
                    // The relation detail records are deducted inside the same transaction, so a
                    // later failure undoes this too.
                    btypeRecordAppService.BtypeRecordByPidDeduction(redWordParamsInput.BillNumberId, redWordParamsInput.BillType, "", null, false, db);

                    parameters = new SqlDbParameters();
                    parameters.Add("@intBlueBillNumberID", redWordParamsInput.BillNumberId);
                    parameters.Add("@intEID", SessionManager.EID);
                    parameters.Add("@strRedReason", redWordParamsInput.RedReason);
                    parameters.Add("@intBillType", (int)redWordParamsInput.BillType);
                    parameters.Add("@isAllModify", 0);
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", "", DbType.String, ParameterDirection.Output);
                    // Gp_RedWord performs the actual reversal, with a command timeout of 3600
                    // seconds. As with the validation step, it counts as a failure only when the
                    // return code is non-zero and the message is non-empty.
                    db.Execute("Gp_RedWord", param: parameters, transaction: db.Transaction, commandTimeout: 3600, commandType: CommandType.StoredProcedure);
                    resReturn = parameters.Get<int>("@intReturn");
                    resMsg = parameters.Get<string>("@strMsg");
                    if (resReturn != 0 && !string.IsNullOrEmpty(resMsg))
                    {
                        BillHandleResultException.ThrowError(true, resMsg);
                    }
                    
                    //调拨单红冲处理串号进价
                    if(redWordParamsInput.BillType == BillType.BUYSHAREFEEBILL_VCHTYPE)
                    {
                        // The serial-number price adjustments run only for the two share-fee bill
                        // types, after Gp_RedWord has succeeded.
                        deleteService.RedSerialLastBuyPrice(redWordParamsInput.BillNumberId, (int)redWordParamsInput.BillType, db);
                    }

                    if (redWordParamsInput.BillType == BillType.SALESHAREFEEBILL_VCHTYPE)
                    {
                        deleteService.RedSerialSaleFeePrice(redWordParamsInput.BillNumberId, (int)redWordParamsInput.BillType, db);
                    }

                    db.Commit();
                    // HandleCommitAfter runs only after the commit succeeds. It receives a map
                    // from bill type to the list of bill ids, here holding the single reversed
                    // bill.
                    deleteService.HandleCommitAfter(new Dictionary<BillType, List<long>>() { { redWordParamsInput.BillType, new List<long>() { redWordParamsInput.BillNumberId } } });
                    return new BillHandleResult() { BillNumberid = redWordParamsInput.BillNumberId, Type = MsgType.WithOk, Message = "单据红冲成功！" };
                }
                catch (BillHandleResultException ex)
                {
                    // Validation stops and errors raised as results are rolled back and then
                    // returned to RedWord as ordinary results.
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
        /// Blocks the red-word when a voucher linked to the bill exists with BillState 3. The check
        /// runs only when UserConfigSetting.Finance is on. The query uses the caller's transaction.
        /// </summary>
        public void CheckCredence(IDbContext db, long billnumberid, int billtype, string billcode)
        {
            if (!UserConfigSetting.Finance)
            {
                return;
            }
            var sqlparm = new SqlDbParameters();
            sqlparm.Add("@billtype", billtype);
            sqlparm.Add("@billnumberid", billnumberid);
            // The query returns either the voucher code or an empty string, so there is always one
            // billcode column to read. The code is a one-character prefix chosen by voucher Type
            // (1, 2, 3, or a fourth for any other value), then "_", then VoucherNo. For example,
            // Type 2 with VoucherNo 15 gives 收_15.
            var sql = @"if exists(select * from Ac_Bill_Voucher_Index bv inner join Ac_Bill_Voucher_Relation vr on vr.VoucherId=bv.id  
	where  bv.BillState=3 and vr.billnumberid=@billnumberid and vr.billtype=@billtype)
	 select case bv.Type when 1 then '记' when 2 then '收' when 3 then '付' else '转' end+'_'+cast(bv.VoucherNo  as nvarchar) as billcode from Ac_Bill_Voucher_Index bv inner join Ac_Bill_Voucher_Relation vr on vr.VoucherId=bv.id  
	where  bv.BillState=3 and vr.billnumberid=@billnumberid and vr.billtype=@billtype
else
	begin
        select '' as billcode
	end";
            var billcodestr = db.SelectFirstRow(sql, sqlparm, db.Transaction).GetValue<string>("billcode", "");
            if (!string.IsNullOrEmpty(billcodestr))
            {
           
                // The error names both the bill being reversed and the blocking voucher code.
                BillHandleResultException.ThrowError(true, $"【{billcode}】已经有记账凭证【{billcodestr}】，无法红冲！");
            }
        }
     }

}
