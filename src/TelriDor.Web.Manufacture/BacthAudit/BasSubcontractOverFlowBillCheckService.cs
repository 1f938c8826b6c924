/*
 * Runs the pre-submission checks and the audit step for subcontract overflow bills, under a named
 * IoC key. CheckBacthAduit loads the bill header through CheckBasInfo and checks employee,
 * department, dealing unit and audit status in that order, returning the first failure message.
 * Only when every check passes does it call Auditing. Auditing reloads the full bill with its
 * details, maps it to auditing-reason parameters and runs AuditingVerify. On a successful
 * "WaitAudit" verdict, MakerPass performs the maker audit, writes operation logs and, for draft
 * bills with auto-pass enabled, sends the bill through batch pass.
 */
using System;
using System.Linq;
using TelriDor;

using TelriDor.DbConnection;

using TelriDor.Web.FrameWorks;
using Galbenia.Dependency;


using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application;




using TelriDor.Web.Config;


using TelriDor.Web.Models;
using Galbenia;



using AutoMapper;
using System.ComponentModel.DataAnnotations;




using System.Web;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;

using TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.LoadBill;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    /// <summary>
    /// The key names the same bill type that Auditing hard-codes when it reloads the bill.
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_OVERFLOW_VCHTYPE_AUDIT")]
    public class BasSubcontractOverFlowBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Each check reports its reason through msg and the method stops at the first failure, so
        /// a bill with several problems shows only the earliest one.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            BillIndexDto model = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string msg = "";


            // A null header means CheckBasInfo found no usable bill, so no field-level check can
            // run.
            if (model == null)
            {
                result.Issuccess = false;
                result.Message = "单据信息存在错误，无法提交审核！";
                return result;
            }

            if (!CheckEmployee(model.BillCode, model.EID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }

            if (!CheckDepartment(model.BillCode, model.DID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }

            if (!CheckBType(model.BillCode, model.DealBID, db, 1, out msg, true))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }

            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }

            // The billtype argument is not passed on; Auditing always reloads the bill as
            // SUBCONTRACT_OVERFLOW_VCHTYPE.
            result = Auditing(model.BillCode, model.BillNumberID, db);
            return result;
        }

        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult result = new AuditResult();
            // Any exception from loading, mapping, verification or MakerPass becomes a generic
            // failure prefixed with the bill code; the exception text is not put in the result.
            try
            {
                var bill = IocInstance.Resolve<ISelfMadeBillManager>("").LoadBill<SubcontractStockBillIndex_LoadBillDto, TelriDor.Web.Core.Billings.LoadBillInputDto>(new TelriDor.Web.Core.Billings.DefaultLoadBillObjectMapper<TelriDor.Web.Core.Billings.LoadBillInputDto>(new TelriDor.Web.Core.Billings.LoadBillInputDto() { BillNumberID = billNumberID, BillType = BillType.SUBCONTRACT_OVERFLOW_VCHTYPE }, BillType.SUBCONTRACT_OVERFLOW_VCHTYPE));
                if (bill == null)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                // A loaded bill with a non-positive ID is rejected with the same message as a
                // missing bill.
                if (bill.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }

                //审核原因栏位
                AutoMapper.IMapper iMapper = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    // TotalQty is the sum of the detail quantities, e.g. details with Qty 3 and 5
                    // give 8; null details would throw and fall into the catch below.
                    configExpression.CreateMap<SubcontractStockBillIndex_LoadBillDto, AuditingReasonParams>()
                    .ForMember(a => a.TotalQty, a => a.MapFrom(src => src.details.Sum(c => c.Qty)));
                    configExpression.CreateMap<SubcontractStockBillDetail_LoadBillDto, AuditingReasonDetailsParams>();
                }).CreateMapper();
                // A new mapper configuration is built on every call and used only for this one
                // mapping.
                AuditingReasonParams AuditingReasonParams = iMapper.Map<AuditingReasonParams>(bill);
                var auditList = AuditingVerify(bill.BillCode, AuditingReasonParams, db);
                // Maker pass runs only when verification succeeds and AuditType is exactly
                // "WaitAudit"; in all cases the verification result is what the caller gets,
                // whatever MakerPass does.
                if (auditList.Issuccess && auditList.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, bill);
                }
                return auditList;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }

        }


        /// <summary>
        /// 制单通过
        /// </summary>
        public void MakerPass(long BillNumberId, SubcontractStockBillIndex_LoadBillDto input)
        {
            // The Auditing log entry on the next line is written even when this maker audit does
            // not succeed.
            var outdto = IocInstance.Resolve<IBillAuditingActionManager>("").MakerAudit(new AuditingWayOfMakerParams() { BillNumberID = input.BillNumberID, BillType = input.BillType, Maker = input.Maker });
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.details.Sum(a => a.Total), BillOperationType.Auditing, true);
            // The AuditedPass log and the auto-pass step need both a successful call and a passed
            // status.
            if (outdto.IsSuccess() && outdto.IfAudit == IfAuditStatus.AuditedPass)
            {
                base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.details.Sum(a => a.Total), BillOperationType.AuditedPass, true);
                // Auto-pass applies only to bills flagged as draft, and only while the
                // LIMIT_AUDIT_BILL_AUTO_PASS setting is on.
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    TelriDor.Web.Models.Bill.BillBatchPassInfoDetail BillBatchPassInfoDetail = new TelriDor.Web.Models.Bill.BillBatchPassInfoDetail();
                    BillBatchPassInfoDetail.BillNumberID = input.BillNumberID;
                    BillBatchPassInfoDetail.BillType = input.BillType;
                    BillBatchPassInfoDetail.BillCode = input.BillCode;
                    BillBatchPassInfoDetail.BillDate = Convert.ToDateTime(input.BillDate);
                    BillBatchPassInfoDetail.BillTime = input.BillTime;
                    BillBatchPassInfoDetail.DealBID = input.DealBID;
                    BillBatchPassInfoDetail.BID = input.BID;
                    BillBatchPassInfoDetail.DID = input.DID;
                    BillBatchPassInfoDetail.EID = input.EID;
                    // The money total sums the detail Total values, matching the amount written to
                    // each log entry.
                    BillBatchPassInfoDetail.NTotalMoney = input.details.Sum(a => a.Total);
                    var bacthAudit = base.PacketPassBill(BillBatchPassInfoDetail);
                    var batchout = base.BatchPassBill(bacthAudit, 0);
                    // The AutoPass entry is logged only when the batch pass reports WithOk; other
                    // outcomes leave no log here.
                    if (batchout.Result.Type == MsgType.WithOk)
                    {
                        base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.details.Sum(a => a.Total), BillOperationType.AutoPass, false);
                    }
                }
            }
        }

    }
}
