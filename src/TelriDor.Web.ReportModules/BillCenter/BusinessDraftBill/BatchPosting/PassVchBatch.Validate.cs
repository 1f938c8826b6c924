/*
 * Checks drafts before posting, and red-words bills in bulk. ValidateBill loads the index rows for
 * the whole batch first, then runs a chain of checks on each draft. A draft that fails one check
 * is counted in errorCount, its id and reason are kept in errorBillNumberID and errorMsg, and its
 * BillNumberID is set to -1 so posting passes over it. BatchRedWord uses the same three error
 * fields and reports the success count as the batch size minus errorCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    /// <summary>
    /// 过账前的验证与批量红冲
    /// </summary>
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, ITransientDependency
    {
        /// <summary>
        /// 验证排好序的草稿：不通过的单据计入错误数，记下其ID和原因，并把它的 BillNumberID 置为 -1，过账时跳过
        /// </summary>
        private void ValidateBill(IDbContext dbContext)
        {
            // The index rows for all bills are queried in one step before the loop; the per-bill
            // check looks each bill up by type and number in billQueryData.
            QueryBillIndex(dbContext, billInfoDto.BillInfos);
            foreach (var bill in billInfoDto.BillInfos)
            {
                string msg = string.Empty;
                // Bills already marked -1 are skipped, so a bill rejected earlier is not counted a
                // second time. Note that the inner ValidateBill returns true on failure.
                if (bill != null && bill.BillNumberID != -1 && ValidateBill(dbContext, bill, ref msg))
                {
                    errorCount++;
                    errorBillNumberID.Add(bill.BillNumberID);
                    errorMsg.Add(msg);
                    bill.BillNumberID = -1;
                }
            }
        }

        /// <summary>
        /// 一张草稿的过账检查，依次执行，第一项不通过即停：true 不通过，原因在 msg
        /// </summary>
        private bool ValidateBill(IDbContext dbContext, BillBatchPassInfoDetail info, ref string msg)
        {
            IHashObject indexRow;
            // With no index row for the type and number, the bill is reported as missing or
            // possibly deleted.
            if (!billQueryData.TryGetValue(new BillIndexID((int)info.BillType, info.BillNumberID), out indexRow))
            {
                msg = string.Format("单据【{0}】不存在，可能已被删除，请确认后重试！", info.BillCode);
                return true;
            }
            // A draft value of 0 means the bill is already posted, so a repeated post is refused.
            // The message prefers the stored billcode over the one sent by the client.
            if (indexRow.GetValue<int>("draft", 0) == 0)
            {
                msg = string.Format("单据【{0}】已经过账，不能重复过账！", indexRow.GetValue<string>("billcode", info.BillCode));
                return true;
            }
            SqlDbParameters pars = new SqlDbParameters();
            pars.Add("@billnumberid", info.BillNumberID);
            pars.Add("@billtype", (int)info.BillType);
            // Reads the full index row from the table that BillIndexHelper gives for the bill
            // type, inside the context's current transaction, matching both number and type.
            IHashObject bill = dbContext.SelectFirstRow(string.Format("SELECT TOP 1 * FROM {0} WHERE BillNumberID=@billnumberid AND BillType=@billtype", BillIndexHelper.GetIndexTableName(info.BillType)), pars, dbContext.Transaction);

            BillType billtype = info.BillType;
            int type = (int)billtype;
            long billnumberid = info.BillNumberID;
            string billcode = bill.GetValue<string>("billcode", info.BillCode);
            // the bills that take their rows from orders: sale (11, 12, 402) and buy (34, 144, 400)
            bool orderBill = new[] { 11, 12, 402, 34, 144, 400 }.Contains(type);
            // Self-made task bills call CheckSelfMadeBillIsStop with true, and subcontract task
            // bills call it with false.
            int[] selfMadeTaskBills = { 703, 704, 705 };
            int[] subcontractTaskBills = { 802, 803, 804, 805 };

            // The || chain stops at the first check that returns true, and that check has already
            // written msg, so only one reason is kept per bill. General checks run for every bill.
            // Each grouped test runs only when its type guard holds. For example, a type 11 bill
            // also runs the client total check if IfClientBill holds, plus the order-customer
            // total, both order checks and CheckBusinessMan. CheckSerial runs only when the type
            // has a serial detail table.
            return CheckBillLimit(billtype, billcode, ref msg)
                || CheckBillCode(info, ref msg)
                || CheckBillDate(dbContext, bill, ref msg)
                || CheckSType(dbContext, bill, ref msg)
                || CheckDType(dbContext, bill, ref msg)
                || CheckEType(dbContext, bill, ref msg)
                || CheckBType(dbContext, bill, ref msg)
                || CheckBTypeAll(dbContext, bill, ref msg)
                || CheckCid(dbContext, bill, ref msg)
                || CheckStock(dbContext, bill, ref msg)
                || CheckAType(dbContext, bill, ref msg)
                || CheckFee(dbContext, bill, ref msg)
                || CheckPreferenceMoney(dbContext, bill, ref msg)
                || CheckRetailBill(bill, ref msg)
                || CheckOutOfPayMoney(bill, ref msg)
                || CheckBasisQty(dbContext, bill, ref msg)
                || CheckDetail(dbContext, billtype, billnumberid, billcode, ref msg)
                || (!string.IsNullOrEmpty(billtype.GetSerialDetailTable()) && CheckSerial(dbContext, billtype, billnumberid, billcode, ref msg))
                || ValidCustomRequired(dbContext, billtype, billnumberid, billcode, ref msg)
                || CheckInvalidGoodsNumber(dbContext, billtype, billnumberid, billcode, ref msg)
                || CheckBackBillRedWord(dbContext, billtype, billnumberid, billcode, ref msg)
                || CheckSaleBackRelateSaleAndRetail(dbContext, billtype, billnumberid, billcode, ref msg)
                || ((BillTypesHelper.IfClientBill(billtype) || type == 405) && ValidArapTotal(dbContext, bill, ref msg))
                || ((billtype == BillType.SALE_VCHTYPE || billtype == BillType.RETAILSALE_VCHTYPE) && ValidLowerCostPrice(dbContext, billtype, billnumberid, billcode, ref msg))
                || (new[] { 11, 34, 189, 190 }.Contains(type) && ValidOrderCustomerTotal(dbContext, billtype, billnumberid, billcode, ref msg))
                || (orderBill && CheckOrderToBill(dbContext, billnumberid, type, billcode, GetDetailTableName(dbContext, billtype), info.BillTime, ref msg))
                || (orderBill && CheckOrderBillIsStop(dbContext, billnumberid, type, billcode, GetDetailTableName(dbContext, billtype), ref msg))
                || (selfMadeTaskBills.Contains(type) && CheckSelfMadeBillIsStop(dbContext, billnumberid, type, billcode, billtype.GetDetailTable(), true, ref msg))
                || (subcontractTaskBills.Contains(type) && CheckSelfMadeBillIsStop(dbContext, billnumberid, type, billcode, billtype.GetDetailTable(), false, ref msg))
                || (billtype == BillType.SELFMADE_RECEIVEBILL_VCHTYPE && CheckSelfMadeDispatchIsStop(dbContext, billnumberid, billtype, billcode, ref msg))
                || (billtype == BillType.SELFMADE_RECEIVEBILL_VCHTYPE && CheckReceiveProcessBillPass(dbContext, billnumberid, billtype, billcode, ref msg))
                || ((billtype == BillType.ALLOT_VCHTYPE || billtype == BillType.PRICE_ALLOT_VCHTYPE) && UserConfigSetting.PricebillOnlyReferAllotbillCanSave && CheckIsUseAllotApplyBillPass(dbContext, billnumberid, billtype, billcode, ref msg))
                || (new[] { 11, 45, 305, 215 }.Contains(type) && CheckBusinessMan(dbContext, bill, ref msg))
                || ((billtype == BillType.OTHERINBILLL_VCHTYPE || billtype == BillType.OTHEROUTBILL_VCHTYPE) && CheckOtherType(dbContext, bill, ref msg))
                || (billtype == BillType.ACCOUNT_CREDENCE_VCHTYPE && (CheckInnerReceivablesCid(dbContext, bill, ref msg) || CheckInnerStype(dbContext, bill, ref msg)))
                || ((billtype == BillType.QP_VIP_CZMONEY_VCHTYPE || billtype == BillType.QP_VIP_PLADDMONEY_VCHTYPE) && ExistsExpVipCard(dbContext, billnumberid, billcode, bill.GetValue<string>("billdate", string.Empty), ref msg))
                || (billtype.GetBillModule() == (int)BillModuleType.BM_ARAP && GetBillCompleteTotal(dbContext, billnumberid, billcode, info.BillTime, billtype, bill.GetValue<int>("dealbid", 0), ref msg));
        }

        /// <summary>
        /// 批量红冲：逐张按单据红冲（BillAuditRedWord.RedWord），红冲前的确认不跳过；红冲不成的单据计入错误数，带回其原因
        /// </summary>
        public BillResultOutput BatchRedWord(BillBatchPassInfoDto bills, int errorcount = 0)
        {
            // An empty or missing selection fails at once with no red-word attempted.
            if (bills == null || bills.BillInfos == null || bills.BillInfos.Count == 0)
            {
                return ThrowBillResultOutput(MsgType.Fail, "请选择需要红冲的单据！", 0);
            }
            // errorCount starts from the count passed in, so earlier failures carry over into the
            // totals. For example, 5 bills with errorcount 1 and one red-word failure report 3
            // succeeded and 2 not.
            this.errorCount = errorcount;
            var redWord = new BillAuditRedWord();
            foreach (var bill in bills.BillInfos)
            {
                // Each bill is red-worded on its own; a failure is recorded and the loop goes on
                // to the next bill. BillDate is sent as yyyy-MM-dd and a null EID becomes 0.
                var output = redWord.RedWord(new BillAuditRedWordPageParam
                {
                    BillNumberId = bill.BillNumberID,
                    BillType = bill.BillType,
                    BillCode = bill.BillCode,
                    BillDate = bill.BillDate.ToString("yyyy-MM-dd"),
                    EID = bill.EID ?? 0
                });
                // Only a result of type WithOk counts as success. The reason is the result message
                // if there is one, otherwise the first error message.
                if (output.Result == null || output.Result.Type != MsgType.WithOk)
                {
                    errorCount++;
                    errorBillNumberID.Add(bill.BillNumberID);
                    string reason = output.Result != null ? output.Result.Message : output.Errors?.FirstOrDefault()?.ErrorMessage;
                    errorMsg.Add(string.Format("单据【{0}】，{1}", bill.BillCode, reason));
                }
            }
            // With no errors, an empty error list is returned. Otherwise errorMsg is returned,
            // still with MsgType.Success.
            if (errorCount == 0)
            {
                return ThrowBillResultOutput(MsgType.Success, string.Format("已有{0}张单据红冲成功！", bills.BillInfos.Count), 0);
            }
            return ThrowBillResultOutput(MsgType.Success, string.Format("已有{0}张单据红冲成功，{1}张单据未红冲成功，请确认后重试！", (bills.BillInfos.Count - errorCount).ToString(), errorCount.ToString()), this.errorMsg);
        }
    }
}
