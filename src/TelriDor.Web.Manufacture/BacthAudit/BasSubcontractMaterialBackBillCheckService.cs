/*
 * Runs the audit submission for one subcontract material-return bill and is resolved from the
 * container under the service name in its attribute. CheckBacthAduit loads the bill's index data
 * and validates the employee, department, business unit, stock and audit status, stopping at the
 * first failure and returning that check's message. If every check passes, Auditing loads the full
 * bill, builds audit-rule parameters from it and runs AuditingVerify. When that result is a
 * successful WaitAudit, MakerPass runs the maker audit, writes operation logs and can also
 * batch-pass the bill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.LoadBill;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using AutoMapper;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    /// <summary>
    /// 委外领料退料单审核
    /// 服务名 ：SUBCONTRACT_MATERIALBACKBILL_VCHTYPE_AUDIT
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_MATERIALBACKBILL_VCHTYPE_AUDIT")]
    public class BasSubcontractMaterialBackBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 检查
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // A null index means the bill could not be read, so a fixed error is returned before
            // any check runs.
            BillIndexDto input = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult r = new AuditResult();
            string message = "";
            if (input == null)
            {
                r.Issuccess = false;
                r.Message = "单据信息存在错误，无法提交审核！";
                return r;
            }
            // The checks run in a fixed order, and each one that fails returns its own out
            // message. The later checks, including the audit-status check, are skipped after the
            // first failure.
            if (!CheckEmployee(input.BillCode, input.EID, db,out message))
            {
                r.Issuccess = false;
                r.Message = message;
                return r;
            }
            if (!CheckDepartment(input.BillCode, input.DID, db, out message))
            {
                r.Issuccess = false;
                r.Message = message;
                return r;
            }
            if (!CheckBType(input.BillCode, input.DealBID, db, 1, out message, true))
            {
                r.Issuccess = false;
                r.Message = message;
                return r;
            }
            // The stock check uses the bill's KInID field and passes 0 as its mode argument, where
            // the business-unit check above passes 1 and true.
            if (!CheckStock(input.BillCode, input.KInID, db, 0, out message))
            {
                r.Issuccess = false;
                r.Message = message;
                return r;
            }
            if (!CheckAuditStutas(input.BillCode, input.IfAudit, out message))
            {
                r.Issuccess = false;
                r.Message = message;
                return r;
            }
            // This line is only reached when all five checks pass, and the result from Auditing is
            // returned unchanged.
            r = Auditing(input.BillCode, input.BillNumberID, db);
            return r;

        }

        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult r = new AuditResult();
            try
            {
                var selfMadeBillManager = IocInstance.Resolve<ISelfMadeBillManager>("");
                var input = selfMadeBillManager.LoadBill<SubcontractMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>(new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = billNumberID, BillType = Models.BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE }, Models.BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE));
                // A null bill and a bill whose ID is not positive both get the same generic
                // message.
                if (input == null)
                {
                    r.Issuccess = false;
                    r.Message = "单据信息存在错误，无法提交审核！";
                    return r;
                }
                if (input.BillNumberID <= 0)
                {
                    r.Issuccess = false;
                    r.Message = "单据信息存在错误，无法提交审核！";
                    return r;
                }

                // A new mapper configuration is built on every call. MaterialTotalQty is the sum
                // of Qty over Details, so detail rows with Qty 2 and 3.5 give 5.5.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SubcontractMaterialBackBillIndex_LoadBillDto, AuditingReasonParams>()
                        .ForMember(a => a.MaterialTotalQty, p => p.MapFrom(src => src.Details.Sum(c => c.Qty)));

                    configExpression.CreateMap<SubcontractMaterialBackBill_Material_LoadBillDto, AuditingReasonDetailsParams>();
                });
                IMapper mapper = config.CreateMapper();
                var mapData = mapper.Map<AuditingReasonParams>(input);
                // Only FullName and __RowIndex are copied for each row. Products rows become
                // Details and material Details rows become SourceDetails, which replaces whatever
                // the mapper set for those two lists.
                List<AuditingReasonDetailsParams> products = new List<AuditingReasonDetailsParams>();
                foreach (var p in input.Products)
                {
                    AuditingReasonDetailsParams product = new AuditingReasonDetailsParams();
                    product.Fullname = p.FullName;
                    product.__RowIndex = p.__RowIndex;
                    products.Add(product);
                }
                List<AuditingReasonDetailsParams> materials = new List<AuditingReasonDetailsParams>();
                foreach (var m in input.Details)
                {
                    AuditingReasonDetailsParams material = new AuditingReasonDetailsParams();
                    material.Fullname = m.FullName;
                    material.__RowIndex = m.__RowIndex;
                    materials.Add(material);
                }
                mapData.Details = products;
                mapData.SourceDetails = materials;
                AuditResult checkExpress = AuditingVerify(input.BillCode, mapData, db);
                // MakerPass runs only when verification succeeds with AuditType "WaitAudit". Any
                // other outcome is returned without a maker audit.
                if (checkExpress.Issuccess && checkExpress.AuditType == "WaitAudit")
                {

                    MakerPass(billNumberID, input);
                }
                return checkExpress;

            }
            catch (Exception)
            {
                r.Issuccess = false;
                r.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return r;
            }
        }

        public void MakerPass(long BillNumberId, SubcontractMaterialBackBillIndex_LoadBillDto input)
        {
            var auditManager = IocInstance.Resolve<IBillAuditingActionManager>("");

            var makerAuditRes = auditManager.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = Models.BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE,
                Maker = input.Maker,
            });
            // The Auditing log entry is written whatever the maker audit returned. Its amount is
            // the sum of CostTotal over the material details.
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.Auditing,true);
            // A second AuditedPass log is written only when the maker audit succeeded and reports
            // the bill as AuditedPass.
            if (makerAuditRes.IsSuccess() && makerAuditRes.IfAudit == IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.AuditedPass,true);
                // Automatic batch passing is tried only for a bill flagged Draft, and only when
                // the LIMIT_AUDIT_BILL_AUTO_PASS setting is on.
                if (input.Draft)
                {
                    if (LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        BillBatchPassInfoDetail billPassInfo = new BillBatchPassInfoDetail();
                        billPassInfo.BillNumberID = input.BillNumberID;
                        billPassInfo.BillType = input.BillType;
                        billPassInfo.BillCode = input.BillCode;
                        // BillDate goes through Convert.ToDateTime, so a value that cannot be
                        // converted throws here and the catch in Auditing handles it.
                        billPassInfo.BillDate = Convert.ToDateTime(input.BillDate);
                        billPassInfo.BillTime = input.BillTime;
                        billPassInfo.DealBID = input.DealBID;
                        billPassInfo.BID = input.BID;
                        billPassInfo.DID = input.DID;
                        billPassInfo.EID = input.EID;
                        billPassInfo.NTotalMoney = input.Details.Sum(a => a.CostTotal);
                        var packetpass = PacketPassBill(billPassInfo);

                        var batchResult = BatchPassBill(packetpass, 0);
                        // The AutoPass log is written only when the batch result type is WithOk.
                        // Other outcomes write nothing more and are not reported to the caller.
                        if (batchResult.Result.Type == MsgType.WithOk)
                        {
                            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.AutoPass,false);
                        }
                    }

                }

            }

        }
    }
}
