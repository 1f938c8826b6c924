/*
 * Runs the batch audit check for one self-made loss bill and, when it passes and the bill is
 * waiting for audit, carries out the maker's audit step. CheckBacthAduit reads the bill header
 * through the inherited CheckBasInfo, then checks audit status, employee, department and workshop
 * in that order, stopping at the first failure. Auditing reloads the full bill with its details,
 * maps it into audit-reason parameters and calls the inherited AuditingVerify. MakerPass writes
 * operation logs around the maker audit and, for draft bills with auto-pass enabled, batch-passes
 * the bill.
 */
using System;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.LoadBill;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    /// <summary>
    /// Registered under this name, so a lookup by the loss bill's audit key resolves to this check.
    /// </summary>
    [IocServiceNamed("SELFMADE_LOSS_VCHTYPE_AUDIT")]
    public class BasSelfMadeLossBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// The first failing check decides the message; Auditing runs only when all four pass, and
        /// its result is returned unchanged.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            var bill = CheckBasInfo(BillNumberID, billtype, db);
            var auditresult = new AuditResult();
            string message = "";

            // A null header ends the check at once with the generic bill-error message.
            if (bill == null)
            {
                auditresult.Issuccess = false;
                auditresult.Message = "单据信息存在错误，无法提交审核！";
                return auditresult;
            }

            // 是否已审核
            if (!CheckAuditStutas(bill.BillCode, bill.IfAudit, out message))
            {
                auditresult.Issuccess = false;
                auditresult.Message = message;
                return auditresult;
            }

            // 业务员
            if (!CheckEmployee(bill.BillCode, bill.EID, db, out message))
            {
                auditresult.Issuccess = false;
                auditresult.Message = message;
                return auditresult;
            }

            // 部门
            if (!CheckDepartment(bill.BillCode, bill.DID, db, out message))
            {
                auditresult.Issuccess = false;
                auditresult.Message = message;
                return auditresult;
            }

            // 车间
            if (!CheckWorkShop(bill.BillCode, bill.WOutID, db, out message))
            {
                auditresult.Issuccess = false;
                auditresult.Message = message;
                return auditresult;
            }

            // Uses the code and ID read from the header, not the caller's arguments.
            auditresult = Auditing(bill.BillCode, bill.BillNumberID, db);
            return auditresult;
        }




        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult auditresult = new AuditResult();

            try
            {
                var loadBillManager = IocInstance.Resolve<ISelfMadeBillManager>("");
                var loadBillInputDto = new LoadBillInputDto() { BillNumberID = billNumberID, BillType = BillType.SELFMADE_LOSS_VCHTYPE };
                var dataloadBillInputDto = new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadBillInputDto, BillType.SELFMADE_LOSS_VCHTYPE);
                // The full bill is loaded here because the quantity and money totals come from its
                // detail lines.
                var bill = loadBillManager.LoadBill<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>(dataloadBillInputDto);

                if (bill == null)
                {
                    auditresult.Issuccess = false;
                    auditresult.Message = "单据信息存在错误，无法提交审核！";
                    return auditresult;
                }

                // A loaded bill whose ID is zero or negative is treated as missing.
                if (bill.BillNumberID <= 0)
                {
                    auditresult.Issuccess = false;
                    auditresult.Message = "单据信息存在错误，无法提交审核！";
                    return auditresult;
                }

                // The mapping is built on every call; TotalQty is the sum of detail Qty, so
                // details of 3 and 2.5 give 5.5, and other members map by matching names.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SelfMadeStockBillIndex_LoadBillDto, TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>()
                        .ForMember(a => a.TotalQty, src => src.MapFrom(q => q.details.Sum(p => p.Qty)));
                    configExpression.CreateMap<SelfMadeStockBillDetail_LoadBillDto, TelriDor.Web.BillPublicService.Auditing.AuditingReasonDetailsParams>();
                });

                var mapper = config.CreateMapper();
                var auditingReasonParams = mapper.Map<TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>(bill);

                auditresult = AuditingVerify(bill.BillCode, auditingReasonParams, db);
                // Only a successful result with AuditType "WaitAudit" triggers the maker step; any
                // other success is returned without it.
                if (auditresult.Issuccess && auditresult.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, bill);
                }
                return auditresult;
            }
            catch (Exception)
            {
                // Any exception from resolving, loading, mapping or verifying becomes a failure
                // that names the bill code in brackets.
                auditresult.Issuccess = false;
                auditresult.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return auditresult;
            }

        }

        public void MakerPass(Int64 BillNumberId, SelfMadeStockBillIndex_LoadBillDto input)
        {
            var manager = IocInstance.Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingActionManager>("");
            var result = manager.MakerAudit(new TelriDor.Web.BillPublicService.Auditing.AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker
            });

            // The Auditing log is written whatever the maker audit returned; the amount is the sum
            // of detail Total, and the two literal arguments are zero.
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate,0,0,input.EID, input.DID, (decimal)input.details.Sum(a => a.Total), BillOperationType.Auditing, true);

            // The pass log and auto-pass steps need both a successful call and the AuditedPass
            // status.
            if (result.IsSuccess() && result.IfAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass)
            {//单据审核通过时记录

                RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate,0,0, input.EID, input.DID, (decimal)input.details.Sum(a => a.Total), BillOperationType.AuditedPass, true);

                // Auto-pass applies only to draft bills, and only while the auto-pass limit
                // setting is on.
                if (input.Draft && TelriDor.Web.Config.LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    var packetInfo = new TelriDor.Web.Models.Bill.BillBatchPassInfoDetail();
                    packetInfo.BillNumberID = input.BillNumberID;
                    packetInfo.BillType = input.BillType;
                    packetInfo.BillCode = input.BillCode;
                    packetInfo.BillDate = Convert.ToDateTime(input.BillDate);
                    packetInfo.BillTime = input.BillTime;
                    packetInfo.DealBID = 0;
                    packetInfo.BID = 0;
                    packetInfo.DID = input.DID;
                    packetInfo.EID = input.EID;
                    packetInfo.NTotalMoney =  input.details.Sum(a => a.Total);

                    // The packet is built from the bill's own values with both IDs zero; the
                    // AutoPass log is written only when the batch pass reports WithOk, so a failed
                    // pass leaves no log entry.
                    var output = BatchPassBill(PacketPassBill(packetInfo), 0);

                    if (output.Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate,0,0, input.EID, input.DID, (decimal)input.details.Sum(a => a.Total), BillOperationType.AutoPass, false);
                    }
                }
                
            }
        }
    }
}
