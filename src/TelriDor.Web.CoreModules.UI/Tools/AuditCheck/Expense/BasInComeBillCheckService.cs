/*
 * Checks and submits one bill of type OTHER_INCOME_VCHTYPE for audit, under the IocServiceNamed
 * key OTHER_INCOME_VCHTYPE_AUDIT. CheckBacthAduit reads the basic record with CheckBasInfo and
 * checks employee, department, BID, DealBID and audit status in that order. The first failure ends
 * the call with its message. Auditing reloads the full bill, maps it to AuditingReasonParams and
 * runs AuditingVerify. A WaitAudit verdict hands it to MakerPass, which carries the bill's own
 * DealBID and BID into every log entry and any batch pass.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.Expense
{
    /// <summary>
    /// 其他收入单-审核后检查
    /// </summary>
    [IocServiceNamed("OTHER_INCOME_VCHTYPE_AUDIT")]
    public class BasInComeBillCheckService : Tools.AuditCheck.CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            var Model = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult Result = new AuditResult();
            // Message is overwritten by each check's out parameter, so a failure reports only the
            // failing check's text.
            string Message = "";
            // A null basic record returns the inherited Error text, since the later checks read
            // its fields.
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
            // CheckBType runs twice, on BID with 0 and on DealBID with 1, both with false as the
            // last argument. BID is checked first, so its failure masks any DealBID problem.
            if (!CheckBType(Model.BillCode, Model.BID, db, 0, out Message, false))
            {
                Result.Issuccess = false;
                Result.Message = Message;
                return Result;
            }
            if (!CheckBType(Model.BillCode, Model.DealBID, db, 1, out Message, false))
            {
                Result.Issuccess = false;
                Result.Message = Message;
                return Result;
            }

            // Audit status is checked only after the two CheckBType calls pass.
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
                // The bill is loaded afresh through IInComeBillAppService. A null result, or a
                // BillNumberID of zero or below, returns Error.
                InComeBillOutput BillInfo = IocInstance.Resolve<IInComeBillAppService>("").LoadBill(billNumberID);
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
                // One configuration is built per call. The InComeBillOutputDetail map lets detail
                // members convert along with the header.
                AuditingReasonParams reason = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<InComeBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<InComeBillOutputDetail, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(BillInfo);
                var verify = AuditingVerify(BillInfo.BillCode, reason, db);
                // MakerPass runs only on a successful verify whose AuditType is exactly
                // "WaitAudit". The verify object is returned unchanged either way.
                if (verify.Issuccess && verify.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, BillInfo);
                }
                return verify;
            }
            catch (Exception)
            {
                // Any exception thrown in the try block, even from MakerPass after a successful
                // verify, comes back as a failure naming the BillCode argument.
                Result.Issuccess = false;
                Result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return Result;
            }
        }

        /// <summary>
        /// 制单人免审核
        /// </summary>
        public void MakerPass(long BillNumberId, InComeBillOutput input)
        {
            // MakerAudit is requested for the bill's Maker. Unlike the other expense bills, the
            // logs here pass input.DealBID and input.BID rather than zeros.
            MakerAuditResult result = IocInstance.Resolve<IBillAuditingActionManager>("").MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = BillType.OTHER_INCOME_VCHTYPE,
                Maker = input.Maker
            });
            //添加日志
            this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            // Both the AuditedPass log and auto-pass need IsSuccess and an IfAudit equal to
            // AuditedPass, compared as int.
            if (result.IsSuccess() && (int)result.IfAudit == (int)IfAuditStatus.AuditedPass)
            {
                this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);
                //如果开启自动审核，则执行自动审批
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Auto-pass runs only when the bill is Draft and LIMIT_AUDIT_BILL_AUTO_PASS is
                    // set. The packet copies the bill's header fields, including its DealBID and
                    // BID.
                    BillBatchPassInfoDetail packetInfo = new BillBatchPassInfoDetail();
                    packetInfo.BillNumberID = input.BillNumberID;
                    packetInfo.BillType = input.BillType;
                    packetInfo.BillCode = input.BillCode;
                    // Convert.ToDateTime throws if BillDate cannot be converted, and under
                    // Auditing that exception becomes its failure result.
                    packetInfo.BillDate = Convert.ToDateTime(input.BillDate);
                    packetInfo.BillTime = input.BillTime;
                    packetInfo.DealBID = input.DealBID;
                    packetInfo.BID = input.BID;
                    packetInfo.DID = input.DID;
                    packetInfo.EID = input.EID;
                    packetInfo.NTotalMoney = input.NTotalMoney;
                    var BatchPassResult = BatchPassBill(PacketPassBill(packetInfo), 0);
                    if (BatchPassResult.Result.Type == MsgType.WithOk)
                    {
                        // The AutoPass entry, with false as its last argument, is written only
                        // when BatchPassBill returns MsgType.WithOk.
                        this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }
}
