/*
 * Runs the pre-submission checks and first audit step for a top-up bill, which is registered under
 * the name in its IocServiceNamed attribute. CheckBacthAduit reads the bill's index row and
 * validates employee, department, counterparty (only when one is set) and audit status. It then
 * hands off to Auditing, which reloads the full bill, builds an audit reason and submits it
 * through AuditingVerify. When verification leaves the bill waiting, MakerPass tries the maker's
 * automatic approval, writes operation log entries and batch-passes approved drafts when auto-pass
 * is enabled.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill.Dtos;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.VipBill
{
    /// <summary>
    /// 单次充值审核类
    /// </summary>
    [IocServiceNamed("QP_VIP_CZMONEY_VCHTYPE_AUDIT")]
    public class BasVipAddMoneyCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Checks run in a fixed order and return on the first failure, so the message describes
        /// one problem only; Auditing is reached only after every check passes.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            BillIndexDto o = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string message = "";
            #region 基本检查
            if (o == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }
            if (!CheckEmployee(o.BillCode, o.EID, db, out message))//检查业务员是否有效
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            if (!CheckDepartment(o.BillCode, o.DID, db, out message))//检查部门是否有效
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            // A BID of zero or less means no counterparty is attached, so the check is skipped;
            // for example, BID 0 goes straight to the audit status check.
            if (o.BID > 0 && !CheckBType(o.BillCode, o.BID, db, 0, out message, false))//检查往来单位是否有效
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            if (!CheckAuditStutas(o.BillCode, o.IfAudit, out message))//检查是否已经完成审核
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            #endregion
            result = Auditing(o.BillCode, o.BillNumberID, db);
            return result;
        }
        /// <summary>
        /// 审核第一步
        /// </summary>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult result = new AuditResult();
            
            try
            {
                // A null bill and a bill with a non-positive ID are both treated as missing and
                // return the shared Error text before any auditing call.
                var bill = IocInstance.Resolve<IVipAddMoneyBillAppService>().LoadBill(billNumberID);
                if (bill == null)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                if (bill.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                // The reason is filled by hand: DealBID and DiscountMoney are fixed at zero and
                // Details is empty, so only identity, counterparty and department reach
                // AuditingVerify.
                var reason = new AuditingReasonParams();
                reason.BID = bill.BID;
                reason.BillNumberId = bill.BillNumberID;
                reason.BillType = BillType.QP_VIP_CZMONEY_VCHTYPE;
                reason.DealBID = 0;
                reason.Details = new List<AuditingReasonDetailsParams>();
                reason.DID = bill.DID;
                reason.DiscountMoney = 0;

                var result1 = AuditingVerify(bill.BillCode, reason, db);
                // Only a successful verification that leaves the bill in the WaitAudit state moves
                // on to maker approval; the verification result is returned unchanged either way.
                if (result1.Issuccess && result1.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, bill);
                }
                return result1;
            }
            catch (Exception e)
            {
                // An exception from loading, verifying or maker approval lands here and is
                // reported as a generic error prefixed with the bracketed bill code.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：" + "单据信息存在错误，无法提交审核！";
            }

            return result;
        }


        public void MakerPass(long BillNumberId, VipAddMoneyBillOutput input)
        {
            //执行制单自动通过账号审核
            MakerAuditResult makerAuditResult = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(
                new AuditingWayOfMakerParams
                {
                    BillNumberID = BillNumberId,
                    BillType = BillType.QP_VIP_CZMONEY_VCHTYPE,
                    Maker = input.Maker
                });
            // This entry is written before the maker result is inspected, so it appears even when
            // the maker audit fails; the deal counterparty is logged as 0.
            base.RecordBillOperationLog(BillNumberId, input.BillType, input.BillCode, input.BillDate.ToString(), 0, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            if (makerAuditResult.IsSuccess())
            {
                //审批完成时
                if (makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
                {
                    base.RecordBillOperationLog(BillNumberId, input.BillType, input.BillCode, input.BillDate.ToString(), 0, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);
                    //草稿，并且审批完成时
                    if (input.Draft == true && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        BillBatchPassInfoDetail detail = new BillBatchPassInfoDetail();
                        detail.BillNumberID = input.BillNumberID;
                        detail.BillType = BillType.QP_VIP_CZMONEY_VCHTYPE;
                        detail.BillCode = input.BillCode;
                        detail.BillDate = Convert.ToDateTime(input.BillDate);
                        detail.DealBID = 0;
                        detail.BID = input.BID;
                        detail.DID = input.DID;
                        detail.EID = input.EID;
                        detail.NTotalMoney = input.NTotalMoney;
                        var packetReturn = base.PacketPassBill(detail);
                        // PacketPassBill packages the detail for BatchPassBill; only a WithOk
                        // result leads to the AutoPass log entry.
                        var batchPassReturn = base.BatchPassBill(packetReturn);
                        if (batchPassReturn.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                        {
                            base.RecordBillOperationLog(BillNumberId, input.BillType, input.BillCode, input.BillDate.ToString(), 0, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, false);
                        }
                    }
                }
            }
        }
    }
}
