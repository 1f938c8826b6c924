/*
 * Validates a batch top-up bill and submits it for approval. CheckBacthAduit runs the basic checks
 * on the bill's index row, then calls Auditing. Auditing reloads the full bill, maps it into an
 * approval reason and passes it to AuditingVerify. When that result is "WaitAudit", MakerPass
 * applies the maker's own approval, writes operation logs and can post the bill. Validation,
 * logging and posting use helpers inherited from CommonCheckAudit. The class is registered in the
 * container under the QP_VIP_PLADDMONEY_VCHTYPE_AUDIT name.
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
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.VipBill
{
    /// <summary>
    /// 充积分审核类
    /// </summary>
    [IocServiceNamed("QP_VIP_PLADDMONEY_VCHTYPE_AUDIT")]
    public class BasVipAddMoneyBatchBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {

        /// <summary>
        /// Validates a batch top-up bill, then submits it for approval. No warehouse or trading
        /// partner check runs for this bill type.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // The index row is enough for the basic checks. The full bill is only loaded later, in
            // Auditing.
            BillIndexDto o = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string message = "";
            #region 基本检查
            // A null row returns the base class's Error text instead of a message from a specific
            // check.
            if (o == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }
            // The checks run in a fixed order: employee, department, partner, then approval
            // status. The first failure returns its own message, so later checks never run on a
            // rejected bill.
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
            // A zero or negative BID means the bill has no partner, and the partner check is
            // skipped.
            if (o.BID > 0 && !CheckBType(o.BillCode, o.BID, db, 0, out message, false))//检查往来单位是否有效
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            // The approval status is checked last. A bill that has already finished approval
            // therefore reports an invalid employee or department first.
            if (!CheckAuditStutas(o.BillCode, o.IfAudit, out message))//检查是否已经完成审核
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            #endregion
            // This runs only after every basic check has passed.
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
                // The bill is loaded again because the approval reason is mapped from the full
                // output, including its detail lines.
                var bill = IocInstance.Resolve<IVipAddMoneyBatchBillAppService>().LoadBill(billNumberID);
                if (bill == null)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                // A loaded bill with a BillNumberID of zero or less is treated the same as a
                // missing bill.
                if (bill.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                //审核
                var reason = new MapperConfiguration((IMapperConfigurationExpression configExpression) =>
                {
                    configExpression.CreateMap<VipAddMoneyBatchBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<VipAddMoneyBatchBillOutputDetail, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(bill);

                // AuditingVerify decides which approval path applies. Only the "WaitAudit" type
                // triggers MakerPass.
                var result1 = AuditingVerify(bill.BillCode, reason, db);
                // A failed verification, or any other AuditType, is returned to the caller without
                // further action. Nothing that happens in MakerPass changes the result1 that is
                // returned.
                if (result1.Issuccess && result1.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, bill);
                }
                return result1;
            }
            catch (Exception e)
            {
                // Any exception, including one thrown inside MakerPass, is discarded. The caller
                // gets a generic message prefixed with the bill code, for example "【P001】："
                // followed by the fixed text.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：" + "单据信息存在错误，无法提交审核！";
            }

            // This line is reached only after the catch block.
            return result;
        }


        /// <summary>
        /// Same sequence as the other bill types, but the logs use input.BillNumberID rather than
        /// the BillNumberId argument.
        /// </summary>
        public void MakerPass(long BillNumberId, VipAddMoneyBatchBillOutput input)
        {
            //执行制单自动通过账号审核
            MakerAuditResult makerAuditResult = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(
                new AuditingWayOfMakerParams
                {
                    BillNumberID = BillNumberId,
                    BillType = BillType.QP_VIP_PLADDMONEY_VCHTYPE,
                    Maker = input.Maker
                });
            // The Auditing log is written before the result is checked, so it appears even when
            // the maker approval fails.
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            if (makerAuditResult.IsSuccess())
            {
                //审批完成时
                if (makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
                {
                    // The AuditedPass log needs the maker approval to succeed and to leave the
                    // bill fully approved. A partial approval stops here.
                    base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);
                    //草稿，并且审批完成时
                    if (input.Draft == true && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        BillBatchPassInfoDetail detail = new BillBatchPassInfoDetail();
                        detail.BillNumberID = input.BillNumberID;
                        detail.BillType = input.BillType;
                        detail.BillCode = input.BillCode;
                        // If BillDate cannot be converted, the exception reaches the catch in
                        // Auditing. The bill stays approved, but the caller still gets the generic
                        // error.
                        detail.BillDate = Convert.ToDateTime(input.BillDate);
                        detail.BillTime = input.BillTime;
                        detail.DealBID = input.DealBID;
                        detail.BID = input.BID;
                        detail.DID = input.DID;
                        detail.EID = input.EID;
                        detail.NTotalMoney = input.NTotalMoney;
                        // PacketPassBill packages the single detail, and BatchPassBill posts that
                        // package.
                        var packetReturn = base.PacketPassBill(detail);
                        var batchPassReturn = base.BatchPassBill(packetReturn);
                        // For any type other than WithOk, the bill stays approved but unposted,
                        // and no AutoPass log is written.
                        if (batchPassReturn.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                        {
                            // Unlike the other two bill types, the auto-posted log here passes
                            // true as the last flag.
                            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, true);

                        }
                    }
                }
            }
        }
    }
}
