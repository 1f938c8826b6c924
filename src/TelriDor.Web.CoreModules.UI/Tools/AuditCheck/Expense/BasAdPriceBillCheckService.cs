/*
 * Checks and submits one bill of type CHANGE_PRICE_VCHTYPE for audit, under the IocServiceNamed
 * key CHANGE_PRICE_VCHTYPE_AUDIT. CheckBacthAduit reads the basic record, then checks employee,
 * department, stock and audit status in that order. Each failure returns that check's message at
 * once. Auditing then reloads the full bill, maps it into AuditingReasonParams and calls
 * AuditingVerify. Only a successful WaitAudit verdict leads into MakerPass, which runs the maker
 * audit, logs each stage and, for draft bills with auto-pass enabled, batch-passes the bill.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.AdPriceBill;
using TelriDor.Web.CoreModules.Application.Expense.AdPriceBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.Expense
{
    /// <summary>
    /// 跌价调整单-审核后检查
    /// </summary>
    [IocServiceNamed("CHANGE_PRICE_VCHTYPE_AUDIT")]
    public class BasAdPriceBillCheckService : Tools.AuditCheck.CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            var Model = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult Result = new AuditResult();
            // Each check's out parameter overwrites Message, so a failure reports only the text of
            // the check that failed.
            string Message = "";
            // A null basic record means none of the later checks can read its fields, so the
            // inherited Error text is returned.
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

            // This bill type adds a stock check on the record's KID, passing 0 as the fourth
            // argument, before the audit status check.
            if (!CheckStock(Model.BillCode, Model.KID, db, 0, out Message))
            {
                Result.Issuccess = false;
                Result.Message = Message;
                return Result;
            }

            if (!CheckAuditStutas(Model.BillCode, Model.IfAudit, out Message))
            {
                Result.Issuccess = false;
                Result.Message = Message;
                return Result;
            }
            // Auditing is reached only after all four checks pass.
            Result = Auditing(Model.BillCode, Model.BillNumberID, db);

            return Result;
        }

        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult Result = new AuditResult();
            try
            {
                // The bill is loaded again through IAdPriceBillAppService rather than reusing the
                // CheckBasInfo record. Null and non-positive BillNumberID both return the
                // inherited Error.
                AdPriceBillOutput BillInfo = IocInstance.Resolve<IAdPriceBillAppService>("").LoadBill(billNumberID);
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
                // Both maps go into one throwaway configuration so that AdPriceBillDetailOutput
                // members can be converted during the header map.
                AuditingReasonParams reason = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<AdPriceBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<AdPriceBillDetailOutput, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(BillInfo);
                var verify = AuditingVerify(BillInfo.BillCode, reason, db);
                // MakerPass runs only for Issuccess with AuditType exactly "WaitAudit". Its
                // effects do not alter the verify object returned to the caller.
                if (verify.Issuccess && verify.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, BillInfo);
                }
                return verify;
            }
            catch (Exception)
            {
                // Exceptions from LoadBill, mapping, AuditingVerify or MakerPass all end here as a
                // failure naming the BillCode argument.
                Result.Issuccess = false;
                Result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return Result;
            }
        }

        /// <summary>
        /// 制单人免审核
        /// </summary>
        public void MakerPass(long BillNumberId, AdPriceBillOutput input)
        {
            // MakerAudit is asked to pass the bill for its Maker. The Auditing log entry that
            // follows is recorded even if this call fails.
            MakerAuditResult result = IocInstance.Resolve<IBillAuditingActionManager>("").MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = BillType.CHANGE_PRICE_VCHTYPE,
                Maker = input.Maker
            });
            //添加日志
            this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            // The AuditedPass entry and any auto-pass require IsSuccess and an IfAudit equal to
            // AuditedPass, compared as int.
            if (result.IsSuccess() && (int)result.IfAudit == (int)IfAuditStatus.AuditedPass)
            {
                this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);
                //如果开启自动审核，则执行自动审批
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // This branch runs only for a Draft bill when LIMIT_AUDIT_BILL_AUTO_PASS is
                    // set. DealBID and BID are zero here, as in the log calls.
                    BillBatchPassInfoDetail packetInfo = new BillBatchPassInfoDetail();
                    packetInfo.BillNumberID = input.BillNumberID;
                    packetInfo.BillType = input.BillType;
                    packetInfo.BillCode = input.BillCode;
                    packetInfo.BillDate = Convert.ToDateTime(input.BillDate);
                    packetInfo.BillTime = input.BillTime;
                    packetInfo.DealBID = 0;
                    packetInfo.BID = 0;
                    packetInfo.DID = input.DID;
                    packetInfo.EID = input.EID;
                    packetInfo.NTotalMoney = input.NTotalMoney;
                    var BatchPassResult = BatchPassBill(PacketPassBill(packetInfo), 0);
                    // The AutoPass log entry is written only when BatchPassBill returns
                    // MsgType.WithOk. Any other result leaves no entry.
                    if (BatchPassResult.Result.Type == MsgType.WithOk)
                    {
                        this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }
}
