/*
 * Submits a supplier return bill for audit. CheckBacthAduit loads the bill header through the
 * inherited CheckBasInfo and runs a fixed chain of inherited validations, stopping at the first
 * one that fails. When all pass, Auditing reloads the full bill through IBuyBackBillAppService,
 * maps it to AuditingReasonParams and asks the inherited AuditingVerify for a verdict. Only a
 * successful verdict of type "WaitAudit" leads to MakerPass, which runs the maker audit through
 * IBillAuditingActionManager, writes operation logs and, for drafts with auto-pass enabled,
 * batch-passes the bill at once. Every outcome reaches the caller as an AuditResult rather than as
 * an exception.
 */
using System;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    ///供应商退货单-审核
    /// </summary>
    [IocServiceNamed("BUYBACK_VCHTYPE_AUDIT")]//新增时所传的VchType在具体业务中要传具体的。
    public class BasBuyBackBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Entry point for one bill. billtype is used only by CheckBasInfo, while MakerPass later
        /// uses the fixed BillType.BUYBACK_VCHTYPE.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            var model = CheckBasInfo(BillNumberID, billtype, db);
            var result = new AuditResult();
            string err = "";
            // A null header means the bill could not be loaded, so the inherited Error text is
            // returned and no check runs.
            if (model == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;

            }
            // Checks run in a fixed order, and the first one that returns false supplies the
            // message through err. For example, if the employee check passes but the department
            // check fails, the result carries the department error and the BType, stock and
            // audit-status checks are never reached.
            if (!CheckEmployee(model.BillCode, model.EID, db, out err))
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            if (!CheckDepartment(model.BillCode, model.DID, db, out err))
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            // CheckBType runs twice with different flags: BID with 0, then DealBID with 1.
            if (!CheckBType(model.BillCode, model.BID, db, 0, out err))//接收商
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            if (!CheckBType(model.BillCode, model.DealBID, db, 1, out err))//供应商
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            if (!CheckStock(model.BillCode, model.KOutID, db, 1, out err))//发货仓库
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            // The audit-status check runs only after every referenced record has been validated.
            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out err))
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            //提交审核
            result = this.Auditing(model.BillCode, model.BillNumberID, db);

            return result;
        }

        /// <summary>
        /// 提交审核
        /// </summary>
        /// <returns></returns>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            var result = new AuditResult();
            try
            {
                // The bill service is resolved by an empty name on each call rather than injected.
                IBuyBackBillAppService billapp = IocInstance.Resolve<IBuyBackBillAppService>("");
                var model = billapp.LoadBill(billNumberID);

                if (model == null)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }

                // A loaded bill whose BillNumberID is zero or negative is rejected the same way as
                // a missing one.
                if (model.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }

                // A new AutoMapper configuration is built on every call and maps the header and
                // detail rows onto the audit parameter types by matching member names.
                AuditingReasonParams inputParams = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<BuyBackBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<BuyBackBillDetailOutput, AuditingReasonDetailsParams>();

                }).CreateMapper().Map<AuditingReasonParams>(model);

                AuditResult auditResult = this.AuditingVerify(model.BillCode, inputParams, db);

                // MakerPass runs only for a successful verdict whose AuditType is exactly
                // "WaitAudit". The value returned is always the verification result, never the
                // maker-audit outcome.
                if (auditResult.Issuccess && auditResult.AuditType == "WaitAudit")
                {
                    this.MakerPass(billNumberID, model);
                }
                return auditResult;
            }
            catch (Exception)
            {
                // Any exception lands here, including one thrown inside MakerPass after logs were
                // already written. It is reported with the bill code and not rethrown.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }

        }

        /// <summary>
        /// 执行制单审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public void MakerPass(long BillNumberId, BuyBackBillOutput input)
        {
            // The Auditing log entry is written right after MakerAudit whatever its result. The
            // AuditedPass entry is written only when MakerAudit succeeded with AuditedPass.
            // Because the method returns nothing, its caller cannot tell which case happened.
            IBillAuditingActionManager enginee = IocInstance.Resolve<IBillAuditingActionManager>("");
            //执行制单审批
            MakerAuditResult result = enginee.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = BillType.BUYBACK_VCHTYPE,
                Maker = input.Maker
            });
            //记录操作日志-提交审核
            this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            //校验制单审核结果
            if (result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
            {
                //记录审核日志
                this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);
                //记录单据信息：当单据为草稿且设置为制单审核后自动审核时，执行审核操作
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // This block is reached only when the maker audit passed, the bill is a draft
                    // and the auto-pass setting is on. Header fields are copied into a packet that
                    // PacketPassBill turns into input for BatchPassBill.
                    var packetPass = new BillBatchPassInfoDetail();
                    packetPass.BillNumberID = input.BillNumberID;
                    packetPass.BillType = input.BillType;
                    packetPass.BillCode = input.BillCode;
                    packetPass.BillDate = Convert.ToDateTime(input.BillDate);
                    packetPass.BillTime = input.BillTime;
                    packetPass.DealBID = input.DealBID;
                    packetPass.BID = input.BID;
                    packetPass.DID = input.DID;
                    packetPass.EID = input.EID;
                    packetPass.NTotalMoney = input.NTotalMoney;
                    var canPassBill = this.PacketPassBill(packetPass);//将原数据封装成用来审核的数据
                    var passResult = this.BatchPassBill(canPassBill, 0);//自动审核
                    // The AutoPass entry is logged only when the batch pass reports WithOk. Any
                    // other outcome is dropped silently.
                    if (passResult.Result.Type == MsgType.WithOk)
                    {
                        this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, false);//自动审核时，记录批量审核操作日志
                    }
                }
            }
        }
    }
}
