/*
 * Checks and submits one bill of type EXPENSE_CASH_VCHTYPE for audit, under the IocServiceNamed
 * key EXPENSE_CASH_VCHTYPE_AUDIT. CheckBacthAduit reads the basic record and checks employee,
 * department and audit status, returning the first failure's message. Auditing loads the full
 * bill, converts it to AuditingReasonParams and verifies it. MakerPass follows only a successful
 * WaitAudit result. It calls MakerAudit, logs Auditing, then AuditedPass on a pass, and AutoPass
 * after an automatic batch pass of a draft bill.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.Expense
{
    /// <summary>
    /// 现金支出单-审核后检查
    /// </summary>
    [IocServiceNamed("EXPENSE_CASH_VCHTYPE_AUDIT")]
    public class BasCashExpenseBillCheckService : Tools.AuditCheck.CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            var Model = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult Result = new AuditResult();
            // Every check writes Message through its out parameter. On a failure, the value
            // returned is that check's own text.
            string Message = "";
            // A missing basic record returns the inherited Error text before any check touches the
            // record.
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

            // The audit status check runs after employee and department, so those earlier failures
            // take precedence in the message.
            if (!CheckAuditStutas(Model.BillCode, Model.IfAudit, out Message))
            {
                Result.Issuccess = false;
                Result.Message = Message;
                return Result;
            }
            Result = Auditing(Model.BillCode, Model.BillNumberID, db);

            return Result;
        }

        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult Result = new AuditResult();
            try
            {
                // LoadBill reloads the bill in full. A null result, or one whose BillNumberID is
                // not above zero, returns Error.
                CashExpenseBillOutput BillInfo = IocInstance.Resolve<ICashExpenseBillAppService>("").LoadBill(billNumberID);
                if (BillInfo == null)
                {
                    Result.Issuccess = false;
                    Result.Message = Error;
                    return Result;
                }
                if (BillInfo.BillNumberID <= 0)
                {
                    Result.Issuccess = false;
                    Result.Message = Error;
                    return Result;
                }
                // A new configuration is built per call. Without the CashExpenseBillDetailOutput
                // map, detail members of that type would not convert to
                // AuditingReasonDetailsParams.
                AuditingReasonParams reason = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<CashExpenseBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<CashExpenseBillDetailOutput, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(BillInfo);
                var verify = AuditingVerify(BillInfo.BillCode, reason, db);
                // Only a successful verify with AuditType "WaitAudit" triggers MakerPass. The
                // verify object is returned as it came back in every case.
                if (verify.Issuccess && verify.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, BillInfo);
                }
                return verify;
            }
            catch (Exception)
            {
                // Any exception in the try block, including one from MakerPass, turns into a
                // failure whose message is built from the BillCode argument.
                Result.Issuccess = false;
                Result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return Result;
            }
        }

        /// <summary>
        /// 制单人免审核
        /// </summary>
        public void MakerPass(long BillNumberId, CashExpenseBillOutput input)
        {
            // The maker audit is requested for the bill's Maker. The Auditing log entry below is
            // written regardless of its outcome, with zeros for DealBID and BID.
            MakerAuditResult result = IocInstance.Resolve<IBillAuditingActionManager>("").MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = BillType.EXPENSE_CASH_VCHTYPE,
                Maker = input.Maker
            });
            //添加日志
            this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            // The pass log and auto-pass both depend on IsSuccess and an IfAudit equal to
            // AuditedPass.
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
                    // Convert.ToDateTime throws on a BillDate it cannot convert. Reached from
                    // Auditing, that exception becomes its failure message.
                    packetInfo.BillDate = Convert.ToDateTime(input.BillDate);
                    packetInfo.BillTime = input.BillTime;
                    packetInfo.DealBID = 0;
                    packetInfo.BID = 0;
                    packetInfo.DID = input.DID;
                    packetInfo.EID = input.EID;
                    packetInfo.NTotalMoney = input.NTotalMoney;
                    var BatchPassResult = BatchPassBill(PacketPassBill(packetInfo), 0);
                    // The AutoPass entry is logged, with false as its last argument, only when the
                    // batch pass reports MsgType.WithOk.
                    if (BatchPassResult.Result.Type == MsgType.WithOk)
                    {
                        this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }
}
