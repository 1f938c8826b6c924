/*
 * Submits one retail prepayment bill for audit. CheckBacthAduit reads the header with
 * CheckBasInfo, runs the employee, department, BID, DealBID and audit-status checks in order, and
 * returns the message of the first one that fails. Once every check passes, Auditing loads the
 * bill through IPreSettlePayBillAppService, maps it to AuditingReasonParams and gets a verdict
 * from AuditingVerify. A successful WaitAudit verdict hands the bill to MakerPass, which runs the
 * maker audit, logs each stage and may auto-pass a draft bill.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using Galbenia.Dependency;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.Arap
{
    /// <summary>
    /// 零售预付款单的审核
    /// </summary>
    [IocServiceNamed("PREPAY_VCHTYPE_AUDIT")]
    public class BasPreSettlePayBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 零售预付款单的审核
        /// </summary>
        /// <param name="BillNumberID">单据编号</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="db">数据库上下文</param>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            var billInfo = CheckBasInfo(BillNumberID, billtype, db);
            var auditResult = new AuditResult();
            var message = "";
            // A null header ends the audit at once with the shared Error text, before any check.
            if (billInfo == null)
            {
                auditResult.Issuccess = false;
                auditResult.Message = Error;
                return auditResult;
            }

            // The checks run in a fixed order and return at the first false. A bad employee, for
            // example, leaves the department, BType and status checks unrun.
            if (!CheckEmployee(billInfo.BillCode, billInfo.EID, db, out message))
            {
                auditResult.Issuccess = false;
                auditResult.Message = message;
                return auditResult;
            }

            if (!CheckDepartment(billInfo.BillCode, billInfo.DID, db, out message))
            {
                auditResult.Issuccess = false;
                auditResult.Message = message;
                return auditResult;
            }

            if (!CheckBType(billInfo.BillCode, billInfo.BID, db, 0, out message))
            {
                auditResult.Issuccess = false;
                auditResult.Message = message;
                return auditResult;
            }

            // The second CheckBType call, with flag 1, checks DealBID. The first call, with flag
            // 0, checked BID.
            if (!CheckBType(billInfo.BillCode, billInfo.DealBID, db, 1, out message))
            {
                auditResult.Issuccess = false;
                auditResult.Message = message;
                return auditResult;
            }

            // IfAudit from the header is checked last, once all referenced records have passed.
            if (!CheckAuditStutas(billInfo.BillCode, billInfo.IfAudit, out message))
            {
                auditResult.Issuccess = false;
                auditResult.Message = message;
                return auditResult;
            }

            //使用返回的信息进行审核
            auditResult = Auditing(billInfo.BillCode, billInfo.BillNumberID, db);

            return auditResult;
        }
        /// <summary>
        /// 零售预付款单的审核
        /// </summary>
        /// <param name="BillCode">单据编码</param>
        /// <param name="billNumberID">单据编号</param>
        /// <param name="db">数据库上下文</param>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            var auditResult = new AuditResult();
            try
            {
                var service = IocInstance.Resolve<IPreSettlePayBillAppService>();
                PreSettlePayBillOutput bill = service.LoadBill(billNumberID);
                if (bill == null)
                {
                    auditResult.Issuccess = false;
                    auditResult.Message = Error;
                    return auditResult;
                }
                // A bill that loads but has BillNumberID 0 or below fails with Error, the same as
                // a null bill.
                if (bill.BillNumberID <= 0)
                {
                    auditResult.Issuccess = false;
                    auditResult.Message = Error;
                    return auditResult;
                }
                //构建审批UI,判断是否需要审核
                var configuration = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<PreSettlePayBillOutput, AuditingReasonParams>();
                    // Registering the detail map lets a detail list that matches
                    // AuditingReasonParams by name be mapped item by item. Both maps are rebuilt
                    // for every call.
                    configExpression.CreateMap<PreSettlePayBillDetailOutput, AuditingReasonDetailsParams>();
                });
                var mapper = configuration.CreateMapper();
                var reason = mapper.Map<AuditingReasonParams>(bill);
                var auditing = AuditingVerify(bill.BillCode, reason, db);
                // MakerPass is reached only when the verdict succeeded and its AuditType equals
                // the WaitAudit member name. The verdict is returned in every case.
                if (auditing.Issuccess && auditing.AuditType == IfAuditStatus.WaitAudit.ToString())
                {
                    MakerPass(billNumberID, bill);
                }

                return auditing;
            }
            catch (Exception e)
            {
                // Any exception from the try block, MakerPass included, becomes a failed result
                // that carries BillCode in its message.
                auditResult.Issuccess = false;
                auditResult.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return auditResult;
            }
        }

        /// <summary>
        /// 制单审核
        /// </summary>
        /// <param name="BillNumberId">单据编号</param>
        /// <param name="input">单据信息</param>
        public void MakerPass(long BillNumberId, PreSettlePayBillOutput input)
        {
            // The maker audit is sent the fixed PREPAY_VCHTYPE type, while each log call uses the
            // bill's own type cast to int.
            var makerAudit = new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = Models.BillType.PREPAY_VCHTYPE,
                Maker = input.Maker
            };

            MakerAuditResult result = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(makerAudit);
            // The Auditing log is written after MakerAudit regardless of its outcome, and it
            // carries input.DealBID.
            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID,
                input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing);
            // Both the Pass log and auto-pass require a successful MakerAudit that reports
            // AuditedPass.
            if (result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Pass);
                // Batch auto-pass applies only to draft bills while the auto-pass limit setting is
                // enabled.
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    var batchPassBillInfo = new BillBatchPassInfoDetail();
                    batchPassBillInfo.BillNumberID = input.BillNumberID;
                    batchPassBillInfo.BillType = input.BillType;
                    batchPassBillInfo.BillCode = input.BillCode;
                    // A throw here comes after the Auditing and Pass logs are written. Via
                    // Auditing, it becomes that method's failure result.
                    batchPassBillInfo.BillDate = Convert.ToDateTime(input.BillDate);
                    batchPassBillInfo.BillTime = input.BillTime;
                    batchPassBillInfo.DealBID = input.DealBID;
                    batchPassBillInfo.BID = input.BID;
                    batchPassBillInfo.DID = input.DID;
                    batchPassBillInfo.EID = input.EID;
                    batchPassBillInfo.NTotalMoney = input.NTotalMoney;
                    var packetMsg = PacketPassBill(batchPassBillInfo);
                    var operResult = BatchPassBill(packetMsg);
                    // Only a WithOk batch-pass result type records the AutoPass log.
                    if (operResult.Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }
}
