/*
 * Runs the pre-submission checks and first audit step for a points-exchange bill, which is
 * registered under the name in its IocServiceNamed attribute. CheckBacthAduit validates the
 * indexed bill's employee, department, both counterparties, stock and audit status, then calls
 * Auditing. Auditing reloads the bill, maps it into an audit reason with AutoMapper and submits it
 * through AuditingVerify. If the bill is left waiting for audit, MakerPass attempts the maker's
 * automatic approval, logs each stage and batch-passes approved drafts when auto-pass is enabled.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill.Dtos;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.VipBill
{
    /// <summary>
    /// 积分兑换审核类
    /// </summary>
    [IocServiceNamed("QP_CENTCHANGE_VCHTYPE_AUDIT")]
    public class BasVipCreditsExchangeBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Checks stop at the first failure, so only one problem is reported; the order is
        /// employee, department, counterparty, deal counterparty, stock, then audit status.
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
            // BID has no guard for zero here, so whether a bill without a counterparty passes
            // depends entirely on CheckBType.
            if (!CheckBType(o.BillCode, o.BID, db, 0, out message, false))//检查往来单位是否有效
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            if (!CheckBType(o.BillCode, o.DealBID, db, 1, out message, false))//检查交易往来单位是否有效
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            // Only KID is validated; the transfer-in and transfer-out stores on the index row are
            // not consulted for this bill type.
            if (!CheckStock(o.BillCode, o.KID, db, 1, out message))//检查当前仓库是否有效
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
                // return the shared Error text.
                var bill = IocInstance.Resolve<IVipCreditsExchangeBillAppService>().LoadBill(billNumberID);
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
                // A new mapper configuration is built on each call and copies same-named
                // properties from the bill output into AuditingReasonParams. The second map lets
                // the bill's detail lines fill the reason's details where member names line up.
                // Reason members with no same-named source keep their defaults.
                var reason = new MapperConfiguration((IMapperConfigurationExpression configExpression) =>
                {
                    configExpression.CreateMap<VipCreditsExchangeBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<VipCreditsExchangeBillOutputDetail, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(bill);

                var result1 = AuditingVerify(bill.BillCode, reason, db);
                // Maker approval runs only when verification succeeds and leaves the bill in the
                // WaitAudit state; the verification result is returned as is.
                if (result1.Issuccess && result1.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, bill);
                }
                return result1;
            }
            catch (Exception e)
            {
                // An exception from loading, mapping, verifying or maker approval ends here and
                // becomes a generic error prefixed with the bracketed bill code.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：" + "单据信息存在错误，无法提交审核！";
            }

            return result;
        }


        public void MakerPass(long BillNumberId, VipCreditsExchangeBillOutput input)
        {
            //执行制单自动通过账号审核
            MakerAuditResult makerAuditResult = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(
                new AuditingWayOfMakerParams
                {
                    BillNumberID = BillNumberId,
                    BillType = BillType.QP_CENTCHANGE_VCHTYPE,
                    Maker = input.Maker
                });
            // BillType is cast to int and the logged money is Total. The entry is written before
            // the maker result is checked, so it appears even when the maker audit fails.
            base.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.Total, BillOperationType.Auditing, true);
            if (makerAuditResult.IsSuccess())
            {
                //审批完成时
                if (makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
                {
                    base.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.Total, BillOperationType.AuditedPass, true);
                    //草稿，并且审批完成时
                    if (input.Draft == true && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        BillBatchPassInfoDetail detail = new BillBatchPassInfoDetail();
                        detail.BillNumberID = input.BillNumberID;
                        detail.BillType = input.BillType;
                        detail.BillCode = input.BillCode;
                        // If BillDate holds text, Convert.ToDateTime parses it, and a value it
                        // cannot parse throws; that exception reaches Auditing's catch and becomes
                        // its generic error.
                        detail.BillDate = Convert.ToDateTime(input.BillDate);
                        detail.BillTime = input.BillTime;
                        detail.DealBID = input.DealBID;
                        detail.BID = input.BID;
                        detail.DID = input.DID;
                        detail.EID = input.EID;
                        detail.NTotalMoney = input.Total;
                        var packetReturn = base.PacketPassBill(detail);
                        // PacketPassBill packages the detail for BatchPassBill; only a WithOk
                        // result type records the AutoPass entry.
                        var batchPassReturn = base.BatchPassBill(packetReturn);
                        if (batchPassReturn.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)//成功
                        {
                            base.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.Total, BillOperationType.AutoPass, false);
                        }

                    }
                }
            }
        }
    }
}
