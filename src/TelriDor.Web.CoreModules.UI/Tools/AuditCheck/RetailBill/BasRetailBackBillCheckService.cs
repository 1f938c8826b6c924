/*
 * Runs pre-audit checks on a retail back bill and, if every check passes, submits the bill for
 * maker audit. CheckBacthAduit gets the bill header from CheckBasInfo. It then checks the
 * employee, department, both business units, the inbound stock and the audit status, in that
 * order, and stops at the first failure with that check's message. Auditing loads the full bill
 * through the back bill application service, maps it to AuditingReasonParams and asks
 * AuditingVerify for a verdict. Only a "WaitAudit" verdict reaches MakerPass, which audits the
 * bill, logs each step and may auto-post a draft bill.
 */
using System;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Application.Sale.RetailBackBill;
using TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain;
using TelriDor.Web.CoreModules.Application.Sale.RetailBackBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.SaleModules;
using AutoMapper;
using TelriDor.Web.CoreModules.Application.Sale.RetailBill;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain;
using TelriDor.Web.CoreModules.Application.Sale.RetailBill.Dtos;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.RetailBill
{
    /// <summary>
    /// The class is registered with the container under this key and declares no fields, so each
    /// call works only from its arguments and the services it resolves.
    /// </summary>
    [IocServiceNamed("RetailBackBill_AUDIT")]
    public class BasRetailBackBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Returns either a failed AuditResult carrying the message of the first failing check, or
        /// the result of Auditing when all checks pass. A null header returns the shared Error
        /// text. str is reused as the out message of every check, so the message returned always
        /// belongs to the check that failed. Example: if the employee passes but the department
        /// fails, CheckDepartment's message is returned, and the business unit, stock and status
        /// checks never run.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            var dto = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult auditResult = new AuditResult();
            string str = "";


            if (dto == null)
            {
                auditResult.Issuccess = false;
                auditResult.Message = Error;
                return auditResult;
            }
            if (!CheckEmployee(dto.BillCode, dto.EID, db, out str))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }
            if (!CheckDepartment(dto.BillCode, dto.DID, db, out str))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }
            if (!CheckBType(dto.BillCode, dto.BID, db, 0, out str, false))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }
            if (!CheckBType(dto.BillCode, dto.DealBID, db, 1, out str, false))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }
            // The back bill checks its inbound stock KInID with flag 0, while the retail sale
            // checker checks KOutID with flag 1.
            if (!CheckStock(dto.BillCode, dto.KInID, db, 0, out str))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }

            // Here the audit status is checked last, after every entity check; the buy order
            // checker checks it before them.
            if (!CheckAuditStutas(dto.BillCode, dto.IfAudit, out str))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }

            // Auditing loads the bill again by id and uses BillCode only to build its failure
            // message.
            auditResult = Auditing(dto.BillCode, dto.BillNumberID, db);
            return auditResult;
        }
        /// <summary>
        /// Loads the full back bill, verifies it and, on a "WaitAudit" verdict, hands it to
        /// MakerPass. A null bill, or a BillNumberID of zero or less, returns Error without
        /// verification. Any exception in the try block becomes a failed result whose message
        /// contains BillCode. This includes an exception thrown from MakerPass after MakerAudit has
        /// already run.
        /// </summary>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult result = new AuditResult();
            try
            {



                // The application service is resolved with an empty name on every call.
                var _RetailBackBillAppSer = IocInstance.Resolve<IRetailBackBillAppService>("");
                RetailBackBill_LoadBillDto retailBackBillDto = _RetailBackBillAppSer.LoadBill(billNumberID);

                if (retailBackBillDto == null)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                if (retailBackBillDto.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }

                // The mapping configuration is built fresh on each call. The detail map is
                // registered so AutoMapper can also map members of the detail type found on the
                // loaded bill.
                var mapper = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<RetailBackBill_LoadBillDto, AuditingReasonParams>();
                    configExpression.CreateMap<RetailBackBill_LoadBillDto_Detail, AuditingReasonDetailsParams>();
                }).CreateMapper();
                //审核预处理
                var auditingParam = mapper.Map<RetailBackBill_LoadBillDto, AuditingReasonParams>(retailBackBillDto);
                //根据单据状态处理消息
                var auditResult = AuditingVerify(retailBackBillDto.BillCode, auditingParam, db);
                //修改单据
                if (auditResult.Issuccess && auditResult.AuditType == "WaitAudit")
                {
                    // MakerPass runs only when verification succeeds and AuditType is exactly
                    // "WaitAudit", compared as a case-sensitive string. Any other verdict is
                    // returned unchanged, without touching the bill.
                    MakerPass(billNumberID, retailBackBillDto);
                }
                return auditResult;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }
        }
        /// <summary>
        /// Submits the bill to maker audit with BillType.RetailBackBill and the bill's maker, then
        /// writes an Auditing log whatever MakerAudit returned. An AuditedPass log is added only
        /// when the call succeeds and leaves the bill AuditedPass. Only after that, for a draft
        /// bill with LIMIT_AUDIT_BILL_AUTO_PASS set, is the bill batch-posted. Example: a passed
        /// non-draft bill gets two logs, Auditing and AuditedPass. A draft bill with auto-pass on
        /// and a WithOk posting gets three.
        /// </summary>
        public void MakerPass(long BillNumberId, RetailBackBill_LoadBillDto input)
        {
            var auditor = IocInstance.Resolve<IBillAuditingActionManager>("");
            var result = auditor.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = BillType.RetailBackBill,
                Maker = input.Maker
            });
            //记录日志
            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            if (result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
            {

                RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);
                if (input.Draft)
                {
                    //检测是否满足批量过账条件
                    if (LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        // The batch detail copies the logged header fields and adds BillTime. Any
                        // exception from Convert.ToDateTime on BillDate propagates, and when
                        // called from Auditing it becomes the generic failure result.
                        var PassDetail = new BillBatchPassInfoDetail()
                        {
                            BillNumberID = input.BillNumberID,
                            BillType = input.BillType,
                            BillCode = input.BillCode,
                            BillDate = Convert.ToDateTime(input.BillDate),
                            BillTime = input.BillTime,
                            DealBID = input.DealBID,
                            BID = input.BID,
                            DID = input.DID,
                            EID = input.EID,
                            NTotalMoney = input.NTotalMoney,
                        };
                        // The single detail goes through PacketPassBill before BatchPassBill. A
                        // result type other than WithOk writes no AutoPass log, and because
                        // MakerPass returns void, the caller is not told.
                        var rs = BatchPassBill(PacketPassBill(PassDetail), 0);
                        if (rs.Result.Type == MsgType.WithOk)
                        {
                            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, false);
                        }
                    }
                }
            }

        }
    }
}
