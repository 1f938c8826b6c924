/*
 * Deletes a bill inside a transaction the caller has already opened, and rolls that transaction
 * back on any failure. When the bill has not been reversed yet (RedWord 0), it first runs guard
 * checks and reverses it, either through a service registered for the bill type or through the
 * Gp_RedWordValidateTip and Gp_RedWord stored procedures. It then finds the red/blue pairs in
 * Main_RedWordBill and deletes each side with Web_DelBillAll. When no pairs exist, it deletes
 * every index row that shares the bill's code. CheckCredence is a separate guard that blocks
 * deletion when a posted voucher references the bill, but only when the finance setting is on.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using Galbenia.Web.Script;
using Galbenia.Dependency;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// 删除单据
    /// </summary>
    public partial class BillDeleteService : WebService
    {
        /// <summary>
        /// Returns a success BillHandleResult, the result of a registered reversal service, or null
        /// when no transaction is open. Errors leave as BillHandleResultException after the
        /// transaction is rolled back.
        /// </summary>
        public BillHandleResult DeleteWithTran(BillAuditDeletePageParam redWordParamsInput, int EID, IDbContext dbContext, bool skipconfirm)
        {
            // Every statement below passes dbContext.Transaction, and the catch blocks call
            // Rollback, so without an open transaction the method does nothing and returns null.
            if (!dbContext.HasBeginTransaction())
                return null;

            //执行删除所需要数据
            int intReturn = 0;
            // msg and intReturn are shared scratch values that each check below overwrites,
            // including through the ref arguments of CheckFee and RequestAndPriceHandle.
            string msg = string.Empty;
            var parms = new SqlDbParameters();

            try
            {
                // A missing bill fails before any write, so nothing needs to be undone at this
                // point.
                if (!IfBillExist(redWordParamsInput.BillNumberId, (int)redWordParamsInput.BillType))
                {
                    msg = "该单据不存在或已被删除，请确认后重试！";
                    // The error travels as a BillHandleResultException, which the outer catch
                    // turns into a rollback followed by a rethrow.
                    BillHandleResultException.ThrowError(true, msg);
                }

                // The generated-bill guards below run for every FromType except 1.
                if (redWordParamsInput.FromType != 1)//来自源头单据
                {
                    // Expense bills and accounting credence bills that were produced from a prior
                    // fee cannot be deleted directly. The message names the source bill code that
                    // has to be reversed instead.
                    if (redWordParamsInput.BillType == BillType.EXPENSE_VCHTYPE || (int)redWordParamsInput.BillType == (int)BillType.ACCOUNT_CREDENCE_VCHTYPE)
                    {
                        if (CheckIfFromFeeBefore(redWordParamsInput.BillNumberId, (int)redWordParamsInput.BillType))
                        {
                            msg = $"由事前费用生成的费用单或业务凭证无法被直接删除，如果有需要请红冲原单【{GetFeeSourceBillCode(redWordParamsInput.BillNumberId, (int)redWordParamsInput.BillType)}】。";
                            BillHandleResultException.ThrowError(true, msg);
                        }
                    }
                    else if (redWordParamsInput.BillType == BillType.PUTMONEY_ADD_VCHTYPE
                        || redWordParamsInput.BillType == BillType.GETMONEY_ADD_VCHTYPE || (int)redWordParamsInput.BillType == (int)BillType.PAYMENT_VCHTYPE)
                    {
                        // Payable-increase, receivable-increase and payment bills produced by a
                        // sale's advance payment are blocked in the same way, and the message
                        // names their source bill.
                        if (CheckIfFromSaleFee(redWordParamsInput.BillNumberId, (int)redWordParamsInput.BillType))
                        {
                            msg = $"由销售出库单代客垫付生成的应付增加/应收增加/付款单无法被直接删除。如果有需要请红冲【{GetFeeSourceBillCode(redWordParamsInput.BillNumberId, (int)redWordParamsInput.BillType)}】。";
                            BillHandleResultException.ThrowError(true, msg);
                        }
                    }
                }

                // RedWord 0 means the bill still has to be reversed before its rows can be
                // deleted. Any other value skips straight to the pair lookup.
                if (redWordParamsInput.RedWord == 0)
                {
                    #region 判断是否在新架构中进行红冲操作

                    // The registration key is the enum name of the bill type. When a service is
                    // registered for it, that service does the reversal and the method returns its
                    // result, so none of the deletion steps below run.
                    if (IocManager.Instance.IsRegistered2<IBillRedWordBaseAppService>(redWordParamsInput.BillType.ToString()))
                    {
                        try
                        {
                            // Result blocks until the reversal task finishes, and the service
                            // works on the same dbContext and transaction.
                            var redWordResult = IocManager.Instance.Resolve<IBillRedWordBaseAppService>(redWordParamsInput.BillType.ToString()).RedWord(new RedWordPageParams
                            {
                                BillnumberId = redWordParamsInput.BillNumberId,
                                BillType = redWordParamsInput.BillType,
                                EID = redWordParamsInput.EID,
                                RedReason = redWordParamsInput.RedReason
                            }, dbContext).Result;
                            return redWordResult;

                        }
                        catch (BillHandleResultException ex)
                        {
                            // This return comes from the inner handler, so the outer catch does
                            // not run and no rollback happens here; the caller gets the carried
                            // result.
                            return ex.HandleResult;

                        }
                        catch (Exception ex)
                        {
                            // Any other exception reaches the outer catch, which rolls back before
                            // rethrowing.
                            throw ex;
                        }
                    }

                    #endregion
                    // The validation pass runs only when the caller has not already confirmed. A
                    // call with skipconfirm true skips the prompt entirely.
                    if (!skipconfirm)
                    {

                        parms.Add("@intBlueBillNumberID", redWordParamsInput.BillNumberId);
                        parms.Add("@intBillType", (int)redWordParamsInput.BillType);
                        // Output parameter filled by the procedure. A nonzero value together with
                        // a message means the user must confirm before going on.
                        parms.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                        parms.Add("@isAllModify", 0);
                        parms.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                        dbContext.Execute("Gp_RedWordValidateTip", parms, dbContext.Transaction, commandType: CommandType.StoredProcedure);

                        intReturn = parms.Get<int>("@intReturn");
                        msg = parms.Get<string>("@strMsg");
                        if (intReturn != 0 && !string.IsNullOrEmpty(msg))
                        {
                            // Raised as a confirmation (MsgType.WithBillConfirm) rather than an
                            // error. It still passes through the outer catch, so the transaction
                            // is rolled back.
                            BillHandleResultException.ThrowConfirm(true, msg, MsgType.WithBillConfirm);
                        }
                    }
                  

                    string indexName = string.Empty;
                    string billName = string.Empty;

                    // Maps purchase, sale, retail and subcontract bill types to their index table
                    // and detail table. For example, SALEBACK_VCHTYPE gives Bill_SALEIndex and
                    // Bill_SALEBackBill. Every other type leaves both names empty, which skips the
                    // invoice check.
                    switch (redWordParamsInput.BillType)
                    {
                        case BillType.BUY_VCHTYPE:
                            indexName = "Bill_BuyIndex";
                            billName = "Bill_BuyBill";
                            break;
                        case BillType.BUYBACK_VCHTYPE:
                            indexName = "Bill_BuyIndex";
                            billName = "Bill_BuyBackBill";
                            break;
                        case BillType.BUYGOODS_EXCHANGE_VCHTYPE:
                            indexName = "Bill_BuyIndex";
                            billName = "Bill_BuyGoodsExchangeBill";
                            break;
                        case BillType.SALE_VCHTYPE:
                            indexName = "Bill_SALEIndex";
                            billName = "Bill_SALEBill";
                            break;
                        case BillType.SALEBACK_VCHTYPE:
                            indexName = "Bill_SALEIndex";
                            billName = "Bill_SALEBackBill";
                            break;
                        case BillType.SALEGOODS_EXCHANGE_VCHTYPE:
                            indexName = "Bill_SALEIndex";
                            billName = "Bill_SALEGoodsExchangeBill";
                            break;
                        case BillType.RETAILSALE_VCHTYPE:
                            indexName = "Bill_RETAILIndex";
                            billName = "Bill_RETAILBill";
                            break;
                        case BillType.RetailBackBill:
                            indexName = "Bill_RETAILIndex";
                            billName = "Bill_RETAILBackBill";
                            break;
                        case BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE:
                            indexName = "Bill_SubcontractIndex";
                            billName = "Bill_SubcontractRECEIVEBILL_Product";
                            break;
                        case BillType.SUBCONTRACT_BACKBILL_VCHTYPE:
                            indexName = "Bill_SubcontractIndex";
                            billName = "Bill_SubcontractBackBill_Product";
                            break;
                    }

                    // The id is kept as text here and parsed back to int for CheckFee,
                    // RequestAndPriceHandle and the record deduction.
                    string billNumberid = redWordParamsInput.BillNumberId.ToString();

                    if (!string.IsNullOrEmpty(indexName))
                    {
                        var invoiceParms = new SqlDbParameters();
                        invoiceParms.Add("@intBillNumberID", redWordParamsInput.BillNumberId);
                        invoiceParms.Add("@intBillType", (int)redWordParamsInput.BillType);
                        // Finds the first invoice linked to this bill, whether through its header
                        // (the invoice bill rows joined to the index table) or through a detail
                        // line (invoice product rows joined to the detail table, which also match
                        // FromBillID to the line ID). UNION merges the two sets of invoice ids
                        // before the join to Bill_InvoiceIndex.
                        var monitorBillForInvoiceSqlBuilder = new System.Text.StringBuilder();
                        monitorBillForInvoiceSqlBuilder.Append("       SELECT TOP 1 a.BillCode ");
                        monitorBillForInvoiceSqlBuilder.AppendLine("       FROM Bill_InvoiceIndex a ");
                        monitorBillForInvoiceSqlBuilder.AppendLine("       INNER  JOIN ");
                        monitorBillForInvoiceSqlBuilder.AppendLine("       (");
                        monitorBillForInvoiceSqlBuilder.AppendLine("           SELECT a.BillNumberID");
                        monitorBillForInvoiceSqlBuilder.AppendLine("           FROM Bill_InvoiceBill a ");
                        monitorBillForInvoiceSqlBuilder.AppendLine("           INNER JOIN " + indexName + "  b  ");
                        monitorBillForInvoiceSqlBuilder.AppendLine("           ON a.FromBillNumberID = b.BillNumberId AND a.FromBillType = b.BillType ");
                        monitorBillForInvoiceSqlBuilder.AppendLine($"           WHERE b.BillNumberId  = @intBillNumberID AND b.BillType =  @intBillType");
                        monitorBillForInvoiceSqlBuilder.AppendLine("           UNION ");
                        monitorBillForInvoiceSqlBuilder.AppendLine("           SELECT a.BillNumberID ");
                        monitorBillForInvoiceSqlBuilder.AppendLine("           FROM Bill_Invoice_PType a ");
                        monitorBillForInvoiceSqlBuilder.AppendLine("           INNER JOIN " + billName + " b ");
                        monitorBillForInvoiceSqlBuilder.AppendLine("           ON a.FromBillNumberID = b.BillNumberId AND a.FromBillType = b.BillType AND a.FromBillID = b.ID ");
                        monitorBillForInvoiceSqlBuilder.AppendLine($"           WHERE b.BillNumberId  = @intBillNumberID AND b.BillType =  @intBillType");
                        monitorBillForInvoiceSqlBuilder.AppendLine("       ) b");
                        monitorBillForInvoiceSqlBuilder.AppendLine("       ON a.BillNumberID = b.BillNumberID ");
                        try
                        {
                            // The query runs on a newly created context with a null transaction,
                            // separate from dbContext, and that context is disposed right after
                            // the lookup.
                            using (var ddbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                            {
                                var monitorResult = ddbContext.SelectFirstRow(monitorBillForInvoiceSqlBuilder.ToString(), invoiceParms, null, commandType: CommandType.Text);
                                if (monitorResult != null)
                                {
                                    // One linked invoice is enough to refuse the deletion, and its
                                    // code goes into the message.
                                    msg = "单据【" + redWordParamsInput.BillCode + "】关联了发票" + monitorResult.GetValue("billcode", "") + "，请先删除发票后再删除单据！";
                                }
                                else
                                {
                                    msg = string.Empty;
                                }
                            }

                        }
                        catch
                        {
                            // Rethrows the failure unchanged so that the outer catch rolls back.
                            throw;
                        }

                        // msg was reset to empty when no invoice matched, so only a real link
                        // reaches the error.
                        if (!string.IsNullOrEmpty(msg))
                        {
                            BillHandleResultException.ThrowError(true, msg);
                        }
                    }

                    //记录被操作单据的历史表
                    InsertHistoryBill(redWordParamsInput.BillNumberId, (int)redWordParamsInput.BillType, redWordParamsInput.BillCode, 0, redWordParamsInput.RedWord, EID, dbContext);

                    // CheckFee and RequestAndPriceHandle get msg and intReturn by reference and
                    // may overwrite them. Both values are reassigned from the Gp_RedWord outputs
                    // afterwards.
                    CheckFee((int)redWordParamsInput.BillType, int.Parse(billNumberid), redWordParamsInput.BillCode, EID, dbContext, redWordParamsInput.RedReason, ref msg, ref intReturn);


                    //新增校验校验需求订单是否存在锁的记录呀
                    RequestAndPriceHandle(redWordParamsInput.BillType, int.Parse(billNumberid), redWordParamsInput.BillCode, dbContext, ref msg, ref intReturn);

                    /*删除base.BTypeRecord*/

                    new BtypeRecordAppService().BtypeRecordByPidDeduction(Convert.ToInt64(billNumberid), redWordParamsInput.BillType, "", null, db: dbContext);

                    // A fresh parameter set is needed here; reusing the validation one would carry
                    // its parameters into the reversal call. The reversal itself may run for up to
                    // 3600 seconds.
                    parms = new SqlDbParameters();
                    parms.Add("@intBlueBillNumberID", redWordParamsInput.BillNumberId);
                    parms.Add("@intEID", EID);
                    parms.Add("@strRedReason", redWordParamsInput.RedReason);
                    parms.Add("@intBillType", (int)redWordParamsInput.BillType);
                    parms.Add("@isAllModify", 0);
                    parms.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parms.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    dbContext.Execute("Gp_RedWord", parms, dbContext.Transaction, commandTimeout: 3600, commandType: CommandType.StoredProcedure);

                    intReturn = parms.Get<int>("@intReturn");
                    msg = parms.Get<string>("@strMsg");
                    // Failure requires both a nonzero return code and a non-empty message, and the
                    // message is prefixed with the bill code.
                    if (intReturn != 0 && !string.IsNullOrEmpty(msg))
                    {
                        BillHandleResultException.ThrowError(true, $"单据【{redWordParamsInput.BillCode}】{msg}");
                    }
                    // Only the purchase share-fee bill type and the sale share-fee bill type get
                    // these extra follow-up steps after the reversal. Both run in the same
                    // transaction.
                    if ((int)redWordParamsInput.BillType == (int)BillType.BUYSHAREFEEBILL_VCHTYPE)
                    {
                        RedSerialLastBuyPrice(redWordParamsInput.BillNumberId, (int)redWordParamsInput.BillType, dbContext);
                    }
                    if ((int)redWordParamsInput.BillType == (int)BillType.SALESHAREFEEBILL_VCHTYPE)
                    {
                        RedSerialSaleFeePrice(redWordParamsInput.BillNumberId, (int)redWordParamsInput.BillType, dbContext);
                    }


                }

                // Matches rows where this bill is on either the red side or the blue side, so
                // deleting either half of a pair removes both halves.
                string selectBillNumberbIds = @"Select RedBillNumberID,BlueBillNumberID From Main_RedWordBill 
                                         where (RedBillNumberId = @intBillNumberID OR BlueBillNumberId = @intBillNumberId) 
                                         and BillType = @intBillType ";
                var parms2 = new SqlDbParameters();
                parms2.Add("@intBillNumberID", redWordParamsInput.BillNumberId);
                parms2.Add("@intBillType", (int)redWordParamsInput.BillType);

                // A null result skips all deletion and still falls through to the success message.
                // An empty result takes the code-based branch below.
                var result = dbContext.Select(selectBillNumberbIds.ToString(), parms2, dbContext.Transaction, timeout: 3600, commandType: CommandType.Text);

                if (result != null)
                {
                    if (result.Count > 0)
                    {
                        foreach (var item in result)
                        {

                            // A column value of 0 or below means that side of the pair is absent
                            // and is skipped.
                            int redbillNumberid = item.GetValue<int>("redbillnumberid");
                            //如果此时删除的单据为蓝字，需要先删除红字

                            var parmsBillDel = new SqlDbParameters();
                            if (redbillNumberid > 0)
                            {
                                // The history row is written before the delete, with 2 marking the
                                // red side. The recorded code is the input bill's code, not a code
                                // read for the red bill.
                                InsertHistoryBill(redbillNumberid, (int)redWordParamsInput.BillType, redWordParamsInput.BillCode, redWordParamsInput.Draft, 2, EID, dbContext);
                                parmsBillDel.Add("@BillNumberId", redbillNumberid);
                                parmsBillDel.Add("@BillType", (int)redWordParamsInput.BillType);
                                parmsBillDel.Add("@IsIni", redWordParamsInput.IsIni);
                                parmsBillDel.Add("@OperatoreId", EID);
                                parmsBillDel.Add("@Ip", Core.BusinessLog.BillOperationLogHandler.GetIP());
                                parmsBillDel.Add("@Poster", redWordParamsInput.Poster);
                                parmsBillDel.Add("@PostTime", ModifyPostTime(redWordParamsInput.PostTime));
                                parmsBillDel.Add("@intReturn", -1, DbType.Int32, ParameterDirection.Output);
                                parmsBillDel.Add("@Draft", redWordParamsInput.Draft);
                                // Web_DelBillAll reports success by leaving @intReturn at its
                                // initial value of -1.
                                dbContext.Execute("Web_DelBillAll", parmsBillDel, dbContext.Transaction, commandTimeout: 3600, commandType: CommandType.StoredProcedure);

                                intReturn = parmsBillDel.Get<int>("@intReturn");

                                // Any value other than -1 is turned into text by GetDelErrorMsg
                                // and aborts with a rollback.
                                if (intReturn != -1)
                                {
                                    msg = "单据【" + redWordParamsInput.BillCode + "】" + GetDelErrorMsg(intReturn);
                                    BillHandleResultException.ThrowError(true, msg);
                                }

                            }
                            // The variable is reused for the blue id. The blue side is always
                            // processed after the red side of the same row and is marked with 1 in
                            // the history.
                            parmsBillDel = new SqlDbParameters();
                            redbillNumberid = item.GetValue<int>("bluebillnumberid");

                            if (redbillNumberid > 0)
                            {
                                InsertHistoryBill(redbillNumberid, (int)redWordParamsInput.BillType, redWordParamsInput.BillCode, redWordParamsInput.Draft, 1, EID, dbContext);
                                parmsBillDel.Add("@BillNumberId", redbillNumberid);
                                parmsBillDel.Add("@BillType", (int)redWordParamsInput.BillType);
                                parmsBillDel.Add("@IsIni", redWordParamsInput.IsIni);
                                parmsBillDel.Add("@OperatoreId", EID);
                                parmsBillDel.Add("@Ip", Core.BusinessLog.BillOperationLogHandler.GetIP());
                                parmsBillDel.Add("@Poster", redWordParamsInput.Poster);
                                parmsBillDel.Add("@PostTime", ModifyPostTime(redWordParamsInput.PostTime));
                                parmsBillDel.Add("@intReturn", -1, DbType.Int32, ParameterDirection.Output);
                                parmsBillDel.Add("@Draft", redWordParamsInput.Draft);
                                dbContext.Execute("Web_DelBillAll", parmsBillDel, dbContext.Transaction, commandTimeout: 3600, commandType: CommandType.StoredProcedure);

                                intReturn = parmsBillDel.Get<int>("@intReturn");

                                if (intReturn != -1)
                                {
                                    msg = "单据【" + redWordParamsInput.BillCode + "】" + GetDelErrorMsg(intReturn);
                                    BillHandleResultException.ThrowError(true, msg);
                                }

                            }


                        }


                    }
                    else
                    {
                        // With no pairing rows, the bill type's index table name is read from
                        // Sys_billname. Every bill in that table that shares this bill's code is
                        // then deleted, including this bill.
                        string selectSysBillView = "select IndexTable from Sys_billname where billtype = @BillType";
                        var parmsBill = new SqlDbParameters();
                        parmsBill.Add("@BillType", (int)redWordParamsInput.BillType);
                        var formBill = dbContext.SelectFirstRow(selectSysBillView.ToString(), parmsBill, dbContext.Transaction, timeout: 3600, commandType: CommandType.Text);
                        if (formBill != null)
                        {
                            // If the bill type has no Sys_billname row, nothing is deleted and the
                            // method still reports success.
                            if (formBill.Count > 0)
                            {
                                parmsBill = new SqlDbParameters();
                                parmsBill.Add("@BillNumberId", redWordParamsInput.BillNumberId);
                                string indexTable = formBill.GetValue<string>("indextable");
                                // The table name comes from Sys_billname and is built into the SQL
                                // text, while the id stays a parameter. For example, if bills 100
                                // and 101 both carry code X, deleting 100 also deletes 101.
                                string selectBillIndexIds = "select billnumberid from " + indexTable + @" where billcode in (select billcode 
                                from " + indexTable + " where billnumberid=@BillNumberId) ";

                                var childBills = dbContext.Select(selectBillIndexIds, parmsBill, dbContext.Transaction, timeout: 3600, commandType: CommandType.Text);

                                if (childBills != null)
                                {
                                    foreach (var item in childBills)
                                    {
                                        var parmsBillDel = new SqlDbParameters();

                                        // No history row is written on this path, unlike the
                                        // paired path above.
                                        int redbillNumberid = item.GetValue<int>("billnumberid");

                                        parmsBillDel.Add("@BillNumberId", redbillNumberid);
                                        parmsBillDel.Add("@BillType", (int)redWordParamsInput.BillType);
                                        parmsBillDel.Add("@IsIni", redWordParamsInput.IsIni);
                                        parmsBillDel.Add("@OperatoreId", EID);
                                        parmsBillDel.Add("@Ip", Core.BusinessLog.BillOperationLogHandler.GetIP());
                                        parmsBillDel.Add("@Poster", redWordParamsInput.Poster);
                                        parmsBillDel.Add("@PostTime", ModifyPostTime(redWordParamsInput.PostTime));
                                        parmsBillDel.Add("@intReturn", -1, DbType.Int32, ParameterDirection.Output);
                                        parmsBillDel.Add("@Draft", redWordParamsInput.Draft);
                                        dbContext.Execute("Web_DelBillAll", parmsBillDel, dbContext.Transaction, commandTimeout: 3600, commandType: CommandType.StoredProcedure);

                                        intReturn = parmsBillDel.Get<int>("@intReturn");

                                        if (intReturn != -1)
                                        {
                                            msg = "单据【" + redWordParamsInput.BillCode + "】" + GetDelErrorMsg(intReturn);
                                            BillHandleResultException.ThrowError(true, msg);
                                        }

                                    }
                                }
                            }
                        }
                    }

                }

                // Reached only after every delete has returned -1. Committing stays with the
                // caller, since this method never commits.
                var returnMsg = new BillHandleResult
                {
                    BillNumberid = redWordParamsInput.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = $"编号为：{redWordParamsInput.BillCode}的单据删除成功！"
                };

                return returnMsg;
            }
            catch (BillHandleResultException)
            {
                // A BillHandleResultException is rethrown with its original stack after the
                // rollback, so the caller still receives the carried result.
                dbContext.Rollback();
                throw;
            }
            catch (Exception ex)
            {
                // Every other failure is also rolled back before it propagates.
                dbContext.Rollback();
                throw ex;
            }
        }




        /// <summary>
        /// Refuses deletion when a voucher in state 3 is linked to the bill through the voucher
        /// relation table. It reads db.Transaction, so it sees rows written earlier in the same
        /// transaction.
        /// </summary>
        public void CheckCredence(IDbContext db, long billnumberid, int billtype,string billcode)
        {
            // With the finance setting off there is nothing to check, and the method returns
            // without querying.
            if (!UserConfigSetting.Finance)
            {
                return;
            }
            var parms = new SqlDbParameters();
            parms.Add("@billtype", (int)billtype);
            parms.Add("@billnumberid", (long)billnumberid);
            // The IF/ELSE shape always yields a row: a voucher code when a match exists, otherwise
            // one empty billcode. The code is a one-character prefix for Type 1, 2 or 3 (another
            // for any other type), then '_' and the voucher number, for example type 2 with number
            // 15 gives the second prefix followed by _15.
            string sql = $@"if exists(select * from Ac_Bill_Voucher_Index bv inner join Ac_Bill_Voucher_Relation vr on vr.VoucherId=bv.id  
	where  bv.BillState=3 and vr.billnumberid=@billnumberid and vr.billtype=@billtype)
	 select case bv.Type when 1 then '记' when 2 then '收' when 3 then '付' else '转' end+'_'+cast(bv.VoucherNo  as nvarchar) as billcode from Ac_Bill_Voucher_Index bv inner join Ac_Bill_Voucher_Relation vr on vr.VoucherId=bv.id  
	where  bv.BillState=3 and vr.billnumberid=@billnumberid and vr.billtype=@billtype
else
	begin
        select '' as billcode
	end";
            // Only the first matching voucher is reported, and an empty value means no posted
            // voucher blocks the deletion.
            string msg = db.SelectFirstRow(sql, parms, db.Transaction).GetValue<string>("billcode", "");
            if (!string.IsNullOrEmpty(msg))
                BillHandleResultException.ThrowError(true, "【" + billcode + "】已经有记账凭证【" + msg + "】，无法删除！");
        }
    }

}
