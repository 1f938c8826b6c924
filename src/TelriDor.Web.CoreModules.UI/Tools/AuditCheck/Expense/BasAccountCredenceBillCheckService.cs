/*
 * Checks and submits one bill of type ACCOUNT_CREDENCE_VCHTYPE for audit, under the
 * IocServiceNamed key ACCOUNT_CREDENCE_VCHTYPE_AUDIT. CheckBacthAduit reads the basic record with
 * the inherited CheckBasInfo. It then checks employee, department and audit status in that order
 * and stops at the first failure. When all pass, Auditing reloads the full bill, maps it to
 * AuditingReasonParams and runs AuditingVerify. A WaitAudit verdict hands the bill to MakerPass,
 * which attempts the maker audit, writes operation logs and may batch-pass the bill.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill;
using TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.Expense
{
    /// <summary>
    /// 记账凭证单-审核后检查
    /// </summary>
    [IocServiceNamed("ACCOUNT_CREDENCE_VCHTYPE_AUDIT")]
    public class BasAccountCredenceBillCheckService : Tools.AuditCheck.CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            var Model = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult Result = new AuditResult();
            string Message = "";
            // A null basic record returns the inherited Error text before any other check runs.
            if (Model == null)
            {
                Result.Issuccess = false;
                Result.Message = Error;
                return Result;
            }

            if (!CheckEmployee(Model.BillCode, Model.EID, db, out Message))
            {
                Result.Issuccess = false;
                Result.Message = Message;
                return Result;
            }

            if (!CheckDepartment(Model.BillCode, Model.DID, db, out Message))
            {
                Result.Issuccess = false;
                Result.Message = Message;
                return Result;
            }

            // Audit status is checked last, so a bill with several problems reports its employee
            // or department failure first.
            if (!CheckAuditStutas(Model.BillCode, Model.IfAudit, out Message))
            {
                Result.Issuccess = false;
                Result.Message = Message;
                return Result;
            }
            Result = Auditing(Model.BillCode, Model.BillNumberID, db);

            return Result;
        }

        /// <summary>
        /// Works from a fresh LoadBill rather than CheckBasInfo's record, so it does not need that
        /// record's fields. BillCode is only used in the catch message, and db only reaches
        /// AuditingVerify.
        /// </summary>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult Result = new AuditResult();
            try
            {
                AccountCredenceBillOutput BillInfo = IocInstance.Resolve<IAccountCredenceBillAppService>("").LoadBill(billNumberID);
                if (BillInfo == null)
                {
                    Result.Issuccess = false;
                    Result.Message = Error;
                    return Result;
                }
                // A loaded bill whose BillNumberID is zero or negative is treated the same as no
                // bill.
                if (BillInfo.BillNumberID <= 0)
                {
                    Result.Issuccess = false;
                    Result.Message = Error;
                    return Result;
                }
                // A new AutoMapper configuration is built on every call. The detail map lets
                // members of type AccountCredenceBillOutputDetail convert along with the header.
                AuditingReasonParams reason = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<AccountCredenceBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<AccountCredenceBillOutputDetail, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(BillInfo);
                var verify = AuditingVerify(BillInfo.BillCode, reason, db);
                // MakerPass runs only when the check succeeds and AuditType equals "WaitAudit"
                // exactly. MakerPass returns nothing, so the verify result is returned unchanged
                // either way.
                if (verify.Issuccess && verify.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, BillInfo);
                }
                return verify;
            }
            catch (Exception)
            {
                // Any exception in the try block becomes a failure carrying the BillCode argument.
                // This includes one thrown inside MakerPass after verify had already succeeded.
                Result.Issuccess = false;
                Result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return Result;
            }
        }

        /// <summary>
        /// 制单人免审核
        /// </summary>
        public void MakerPass(long BillNumberId, AccountCredenceBillOutput input)
        {
            // The Auditing log entry below is written whatever MakerAudit returns. This bill type
            // logs zero in the DealBID and BID positions.
            MakerAuditResult result = IocInstance.Resolve<IBillAuditingActionManager>("").MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = BillType.ACCOUNT_CREDENCE_VCHTYPE,
                Maker = input.Maker
            });
            //添加日志
            this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            // The AuditedPass log requires a successful MakerAudit whose IfAudit, compared as int,
            // equals AuditedPass. So does the auto-pass branch.
            if (result.IsSuccess() && (int)result.IfAudit == (int)IfAuditStatus.AuditedPass)
            {
                this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);
                //如果开启自动审核，则执行自动审批
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    BillBatchPassInfoDetail packetInfo = new BillBatchPassInfoDetail();
                    packetInfo.BillNumberID = input.BillNumberID;
                    packetInfo.BillType = input.BillType;
                    packetInfo.BillCode = input.BillCode;
                    // Convert.ToDateTime throws if BillDate cannot be converted. Called from
                    // Auditing, that exception ends in its catch.
                    packetInfo.BillDate = Convert.ToDateTime(input.BillDate);
                    packetInfo.BillTime = input.BillTime;
                    packetInfo.DealBID = 0;
                    packetInfo.BID = 0;
                    packetInfo.DID = input.DID;
                    packetInfo.EID = input.EID;
                    packetInfo.NTotalMoney = input.NTotalMoney;
                    var BatchPassResult = BatchPassBill(PacketPassBill(packetInfo), 0);
                    // The AutoPass entry, the only one logged with false as its last argument, is
                    // written only when the batch pass reports MsgType.WithOk.
                    if (BatchPassResult.Result.Type == MsgType.WithOk)
                    {
                        this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }
}
