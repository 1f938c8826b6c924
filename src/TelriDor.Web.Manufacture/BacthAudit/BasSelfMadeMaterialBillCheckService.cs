/*
 * Batch-audit check for the self-made material bill type: it validates a bill's header references,
 * reloads the full bill, maps it into audit parameters and runs audit verification.
 * CheckBacthAduit runs the base-class checks in sequence and calls Auditing only after every one
 * passes. Auditing builds the parameters with AutoMapper plus hand-built product and source rows,
 * then calls AuditingVerify. When verification succeeds with "WaitAudit", MakerPass performs the
 * maker audit, writes operation logs and may auto-pass a draft bill.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePlan;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using System;
using System.Collections.Generic;
using System.Linq;
using AuditResult = TelriDor.Web.CoreModules.UI.Tools.AuditCheck.AuditResult;
using TelriDor.Web.Logger;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    /// <summary>
    /// 自制加工件材料子件单批量审核
    /// </summary>
    [IocServiceNamed("SELFMADE_MATERIALBILL_VCHTYPE_AUDIT")]
    public class BasSelfMadeMaterialBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Checks run in a fixed order: employee, department, out-stock (with argument 1),
        /// workshop, then audit status. The first failing check returns its message and the later
        /// checks are skipped.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {

            // A null header means the bill could not be read. The null guard must come before the
            // other checks because each of them dereferences billbase.
            var billbase = base.CheckBasInfo(BillNumberID, billtype, db);

            var result = new AuditResult();
            string message = "";
            #region 进行信息 校验
            if (billbase == null)
            {
                result.Issuccess = false;
                result.Message = "单据信息存在错误，无法提交审核！";
                return result;
            }

            if (!base.CheckEmployee(billbase.BillCode, billbase.EID, db, out message))
            {
                result.Issuccess = false;
                result.Message = message; ;
                return result;
            }

            if (!base.CheckDepartment(billbase.BillCode, billbase.DID, db, out message))
            {
                result.Issuccess = false;
                result.Message = message; ;
                return result;
            }

            if (!base.CheckStock(billbase.BillCode, billbase.KOutID, db, 1, out message))
            {
                result.Issuccess = false;
                result.Message = message; ;
                return result;
            }

            if (!base.CheckWorkShop(billbase.BillCode, billbase.WInID, db, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }


            if (!base.CheckAuditStutas(billbase.BillCode, billbase.IfAudit, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            #endregion

            // The bill id passed on is the one read from the loaded header, not the BillNumberID
            // argument.
            result = Auditing(billbase.BillCode, billbase.BillNumberID, db);


            return result;
        }


        /// <summary>
        /// Any exception thrown in the body is caught and turned into a failed result whose message
        /// is prefixed with the bill code, so callers only ever receive an AuditResult. The
        /// exception itself is discarded.
        /// </summary>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult result = new AuditResult();
            try
            {
                var manager = IocInstance.Resolve<ISelfMadeBillManager>();

                var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
                {
                    BillNumberID = billNumberID,
                    BillType = BillType.SELFMADE_MATERIALBILL_VCHTYPE
                }, BillType.SELFMADE_MATERIALBILL_VCHTYPE);
                // Loads the full bill, including its Products and Details collections, through the
                // manager using a mapper keyed to the material bill type.
                var input = manager.LoadBill<SelfMadeMeterialBillIndex_LoadBillDto, LoadBillInputDto>(mapper);

                if (input == null)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }

                // A loaded object whose id is zero or negative is rejected with the same message
                // as a null load.
                if (input.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                //----产品产品----
                var config = new MapperConfiguration(configExpression =>
                {
                    // MaterialTotalQty is the sum of Qty over Details; for example, details with
                    // Qty 2 and 3.5 give 5.5. If Details is null, Sum throws and the catch block
                    // below returns a failed result.
                    configExpression.CreateMap<SelfMadeMeterialBillIndex_LoadBillDto, AuditingReasonParams>()
                     .ForMember(a => a.MaterialTotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)));
                    configExpression.CreateMap<SelfMadeMaterialBillDetailDto, AuditingReasonDetailsParams>();
                });

                // The mapper configuration is rebuilt on every call rather than cached.
                var mapper2 = config.CreateMapper();

                var paramss = mapper2.Map<AuditingReasonParams>(input);

                List<AuditingReasonDetailsParams> auditingReasonProductDetails = new List<AuditingReasonDetailsParams>();

                // Product rows carry only the name and row index, which lets verification point
                // back to the offending row.
                foreach (var Product in input.Products)
                {
                    AuditingReasonDetailsParams product = new AuditingReasonDetailsParams();
                    product.Fullname = Product.FullName;
                    product.__RowIndex = Product.__RowIndex;
                    auditingReasonProductDetails.Add(product);
                }

                //-------来源---
                List<AuditingReasonDetailsParams> auditingReasonDetails = new List<AuditingReasonDetailsParams>();
                // Each source row copies the task bill's number id, type and id into the FromBill
                // fields, linking the material line to the bill it came from.
                foreach (var detail in input.Details)
                {
                    AuditingReasonDetailsParams items = new AuditingReasonDetailsParams();
                    items.Fullname = detail.FullName;
                    items.FromBillNumberId = detail.TaskBillNumberID;
                    items.FromBillType = detail.TaskBillType;
                    items.FromBillId = detail.TaskBillID; ;
                    items.__RowIndex = detail.__RowIndex;
                    auditingReasonDetails.Add(items);
                }
                // These assignments replace whatever mapper2 put in Details. As a result, Details
                // holds the product rows and SourceDetails holds the material rows.
                paramss.Details = auditingReasonProductDetails;
                paramss.SourceDetails = auditingReasonDetails;
                var result1 = AuditingVerify(input.BillCode, paramss, db);



                // The maker audit runs only when verification succeeded and AuditType is
                // "WaitAudit". result1 is returned either way; MakerPass's outcome does not change
                // it.
                if (result1.Issuccess && result1.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, input);
                }

                return result1;


            }
            catch (Exception)
            {
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }

        }

        /// <summary>
        /// Runs the maker audit as the bill's maker and then writes operation logs. The log amount
        /// in every call is the sum of CostTotal over Details, and the two numeric arguments are
        /// always 0.
        /// </summary>
        public void MakerPass(long BillNumberId, SelfMadeMeterialBillIndex_LoadBillDto input)
        {
            var manager = IocInstance.Resolve<IBillAuditingActionManager>();

            var result = manager.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = BillType.SELFMADE_MATERIALBILL_VCHTYPE,
                Maker = input.Maker,

            });

            // The Auditing log is written before the maker audit's outcome is examined, so it is
            // recorded whether or not the audit passed.
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.Auditing, true);

            if (result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
            {
                base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.AuditedPass, true);

                // Auto-pass happens only when the maker audit reports AuditedPass, the bill is a
                // draft, and LIMIT_AUDIT_BILL_AUTO_PASS is on. The pass packet sets BID and
                // DealBID to 0.
                if (input.Draft)
                {
                    if (LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        BillBatchPassInfoDetail auditBackInfoDetail = new BillBatchPassInfoDetail();
                        auditBackInfoDetail.BillNumberID = input.BillNumberID;
                        auditBackInfoDetail.BillType = input.BillType;
                        auditBackInfoDetail.BillCode = input.BillCode;
                        auditBackInfoDetail.BillDate = Convert.ToDateTime(input.BillDate);
                        auditBackInfoDetail.BillTime = input.BillTime;
                        auditBackInfoDetail.DealBID = 0;
                        auditBackInfoDetail.BID = 0;
                        auditBackInfoDetail.DID = input.DID;
                        auditBackInfoDetail.EID = input.EID;
                        auditBackInfoDetail.NTotalMoney = input.NTotalMoney;
                        var item = PacketPassBill(auditBackInfoDetail);

                        var result1 = BatchPassBill(item, 0);

                        // The AutoPass log is written only when the batch pass result type is
                        // WithOk; any other outcome writes no log.
                        if (result1.Result.Type == MsgType.WithOk)
                        {
                            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.AutoPass, false);
                        }
                    }
                }
            }
        }
    }
}
