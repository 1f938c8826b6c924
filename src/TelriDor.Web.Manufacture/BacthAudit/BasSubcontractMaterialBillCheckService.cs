/*
 * Checks a subcontract material bill before audit, submits it for audit, and runs the maker's own
 * approval when the audit is left waiting. CheckBacthAduit loads the bill header through
 * CheckBasInfo and runs the employee, department, DealBID, outgoing-stock and audit-status checks
 * in that order, stopping at the first failure. Only when all of them pass does it call Auditing.
 * Auditing reloads the full bill, maps it onto audit parameters and passes them to AuditingVerify.
 * MakerPass writes operation-log entries and, for drafts under a limit setting, sends the bill
 * through batch pass.
 */
using AutoMapper;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.LoadBill;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;
using TelriDor.Web.Logger.BillOperationLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    /// <summary>
    /// The class is registered under this name with the Galbenia dependency attribute, alongside
    /// its transient-dependency marker.
    /// </summary>
    [Galbenia.Dependency.IocServiceNamed("SUBCONTRACT_MATERIALBILL_VCHTYPE_AUDIT")]
    public class BasSubcontractMaterialBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, Galbenia.Dependency.ITransientDependency
    {
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, DbConnection.IDbContext db)
        {
            // A null header counts as an invalid bill and is rejected with a fixed message before
            // any other check runs.
            BillIndexDto lastbilldto = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string message = "";
            if (lastbilldto == null)
            {
                result.Issuccess = false;
                result.Message = "单据信息存在错误，无法提交审核！";
                return result;
            }
            // Each check writes its reason into message, and the first failure returns that reason
            // as it is, so the caller sees a single cause.
            if (!CheckEmployee(lastbilldto.BillCode, lastbilldto.EID, db, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            if (!CheckDepartment(lastbilldto.BillCode, lastbilldto.DID, db, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            if (!CheckBType(lastbilldto.BillCode, lastbilldto.DealBID, db, 1, out message, true))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            if (!CheckStock(lastbilldto.BillCode, lastbilldto.KOutID, db, 1, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            // The audit status is checked only after every master-data reference has passed.
            if (!CheckAuditStutas(lastbilldto.BillCode, lastbilldto.IfAudit, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }

            // Only the bill's code and number ID are passed on, and Auditing reloads the full
            // bill, including its product and material lines, by that ID.
            result = Auditing(lastbilldto.BillCode, lastbilldto.BillNumberID, db);
            return result;
        }

        public AuditResult Auditing(string BillCode, long billNumberID, DbConnection.IDbContext db)
        {
            AuditResult result = new AuditResult();
            try
            {
                var managerService = FrameWorks.IocInstance.Resolve<ISelfMadeBillManager>();
                var inputDto = new LoadBillInputDto
                {
                    BillNumberID = billNumberID,
                    BillType = BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE
                };
                var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(inputDto, BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE);
                // The bill is loaded through the generic bill manager, with the bill type fixed to
                // the subcontract material type on both the input and the mapper.
                var model = managerService.LoadBill<SubcontractMaterialBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
                if (model == null)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                // A loaded model whose BillNumberID is zero or negative is treated the same as a
                // missing bill.
                if (model.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                // The mapper configuration is built again on every call. MaterialTotalQty is the
                // sum of Qty over the material lines, so lines of 2 and 3.5 give 5.5, and an empty
                // Details list gives 0.
                var mapper1 = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SubcontractMaterialBillIndex_LoadBillDto, AuditingReasonParams>()
                        .ForMember(a => a.MaterialTotalQty, c => c.MapFrom(src => src.Details.Sum(b => b.Qty)));
                    configExpression.CreateMap<SubcontractMaterialBill_Material_LoadBillDto, AuditingReasonDetailsParams>();
                }).CreateMapper();
                var auditParam = mapper1.Map<AuditingReasonParams>(model);
                List<AuditingReasonDetailsParams> lineProducts = new List<AuditingReasonDetailsParams>();
                // Product lines carry only their full name and row index.
                foreach (var product in model.Products)
                {
                    AuditingReasonDetailsParams detailsparam = new AuditingReasonDetailsParams();
                    detailsparam.Fullname = product.FullName;
                    detailsparam.__RowIndex = product.__RowIndex;
                    lineProducts.Add(detailsparam);
                }
                List<AuditingReasonDetailsParams> lineMaterials = new List<AuditingReasonDetailsParams>();
                // Material lines also keep the number, type and ID of their source task bill.
                foreach (var material in model.Details)
                {
                    AuditingReasonDetailsParams detailsparam = new AuditingReasonDetailsParams();
                    detailsparam.Fullname = material.FullName;
                    detailsparam.FromBillNumberId = material.TaskBillNumberID;
                    detailsparam.FromBillType = material.TaskBillType;
                    detailsparam.FromBillId = material.TaskBillID;
                    detailsparam.__RowIndex = material.__RowIndex;
                    lineMaterials.Add(detailsparam);
                }
                // These assignments replace any lists the mapper filled, so products become
                // Details and materials become SourceDetails.
                auditParam.Details = lineProducts;
                auditParam.SourceDetails = lineMaterials;
                result = AuditingVerify(model.BillCode, auditParam, db);

                // The maker's approval runs only on a successful verification whose audit type is
                // "WaitAudit". Any other outcome is returned unchanged.
                if (result.Issuccess && result.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, model);
                }
                return result;

            }
            catch (Exception e)
            {
                // Any exception from loading, mapping, verifying or MakerPass ends up here, so a
                // MakerPass failure turns an already verified result into a failure. The exception
                // details are dropped, and the message names only the BillCode argument.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }
        }

        /// <summary>
        /// 制单人审核
        /// </summary>
        /// <param name="BillNumberId"></param>
        /// <param name="input"></param>
        public void MakerPass(long BillNumberId, SubcontractMaterialBillIndex_LoadBillDto input)
        {
            // The maker audit is requested for the bill's number ID and type, with the maker taken
            // from the loaded bill.
            var service = FrameWorks.IocInstance.Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingActionManager>();
            var makerResult = service.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE,
                Maker = input.Maker
            });
            // The Auditing log entry is written whatever makerResult holds. Its amount is the sum
            // of CostTotal over the material lines.
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID,
            input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.Auditing, true);
            // The AuditedPass entry and the auto-pass step follow only when the maker audit
            // succeeds and leaves the bill in AuditedPass.
            if (makerResult.IsSuccess() && makerResult.IfAudit == IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID,
                input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.AuditedPass, true);
                // Auto-pass applies only to draft bills, and only while LIMIT_AUDIT_BILL_AUTO_PASS
                // is on.
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    BillBatchPassInfoDetail item = new BillBatchPassInfoDetail();
                    item.BillNumberID = input.BillNumberID;
                    item.BillType = input.BillType;
                    item.BillCode = input.BillCode;
                    item.BillDate = Convert.ToDateTime(input.BillDate);
                    item.BillTime = input.BillTime;
                    // Convert.ToInt32 throws when a value cannot fit in an int. When this method
                    // is reached from Auditing, that exception lands in its catch block.
                    item.DealBID = Convert.ToInt32(input.DealBID);
                    item.BID = Convert.ToInt32(input.BID);
                    item.DID = Convert.ToInt32(input.DID);
                    item.EID = Convert.ToInt32(input.EID);
                    item.NTotalMoney = Convert.ToDecimal(input.Details.Sum(a => a.CostTotal));
                    // The detail is packed by PacketPassBill and then passed to BatchPassBill.
                    var bachomaker = BatchPassBill(PacketPassBill(item), 0);

                    // The AutoPass entry is logged only when the batch result type is WithOk, and
                    // its last argument is false, unlike the two earlier entries.
                    if (bachomaker.Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID,
                        input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }
}
