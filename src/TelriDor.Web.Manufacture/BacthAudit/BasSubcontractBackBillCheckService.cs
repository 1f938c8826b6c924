/*
 * Checks a subcontract return bill before batch audit and, when every check passes, sends it
 * through audit verification. CheckBacthAduit loads the bill's basic data with CheckBasInfo and
 * runs the inherited checks one after another, stopping at the first failure and returning its
 * message. Auditing then loads the full bill, turns its totals and row names into audit-reason
 * parameters, and calls AuditingVerify. When verification reports "WaitAudit", MakerPass runs the
 * maker audit, writes operation logs, and may pass the bill automatically through the batch-pass
 * routine.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.LoadBill;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    /// <summary>
    /// Registers the class in the container under this name, so a lookup by this key returns this
    /// implementation.
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_BACKBILL_VCHTYPE_AUDIT")]
    public class BasSubcontractBackBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Checks run in a fixed order: employee, department, BID with 0, DealBID with 1, stock
        /// KOutID with 0, then audit status. Each check sets Msg through its out parameter, and the
        /// first one that returns false decides the result. Auditing is reached only after all six
        /// checks pass.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            var Billinfo = CheckBasInfo(BillNumberID, billtype, db);
            var Ret = new AuditResult();
            string Msg = "";
            // A null result from CheckBasInfo means the bill's basic data could not be read, so a
            // fixed error message is returned without running any check.
            if (Billinfo == null)
            {
                Ret.Issuccess = false;
                Ret.Message = "单据信息存在错误，无法提交审核！";
                return Ret;

            }
            if (CheckEmployee(Billinfo.BillCode, Billinfo.EID, db, out Msg) == false) { Ret.Issuccess = false; Ret.Message = Msg; return Ret; }

            if (CheckDepartment(Billinfo.BillCode, Billinfo.DID, db, out Msg) == false) { Ret.Issuccess = false; Ret.Message = Msg; return Ret; }

            // The same check is applied to two business units that differ only by the 0 or 1
            // argument, and both calls pass true as the last argument.
            if (CheckBType(Billinfo.BillCode, Billinfo.BID, db, 0, out Msg, true) == false) { Ret.Issuccess = false; Ret.Message = Msg; return Ret; }
            if (CheckBType(Billinfo.BillCode, Billinfo.DealBID, db, 1, out Msg, true) == false) { Ret.Issuccess = false; Ret.Message = Msg; return Ret; }

            if (CheckStock(Billinfo.BillCode, Billinfo.KOutID, db, 0, out Msg) == false) { Ret.Issuccess = false; Ret.Message = Msg; return Ret; }

            if (CheckAuditStutas(Billinfo.BillCode, Billinfo.IfAudit, out Msg) == false) { Ret.Issuccess = false; Ret.Message = Msg; return Ret; }

            // The result of Auditing replaces Ret entirely, so the verification verdict becomes
            // this method's result.
            Ret = Auditing(Billinfo.BillCode, Billinfo.BillNumberID, db);


            return Ret;
        }
        /// <summary>
        /// Any exception thrown while loading, mapping, verifying or running MakerPass is caught
        /// here. It becomes a failure whose message is prefixed with the bill code in brackets.
        /// </summary>
        public AuditResult Auditing(string BillCode, long billNumberID,IDbContext db )
        {
            
            var Ret = new AuditResult();

            try
            {
                // The bill manager is resolved with an empty name.
                var billAppMgr = IocInstance.Resolve<ISelfMadeBillManager>("");

                #region 加载单据信息
                var loadInput = new LoadBillInputDto
                {
                    BillNumberID = billNumberID,
                    BillType = Models.BillType.SUBCONTRACT_TASKBILL_VCHTYPE
                };
                SubcontractBackBillIndex_LoadBillDto bill;
                // The load input and the mapper both use SUBCONTRACT_TASKBILL_VCHTYPE, and the
                // loaded data is read as the return-bill DTO.
                var loadMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadInput, Models.BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
                bill = billAppMgr.LoadBill<SubcontractBackBillIndex_LoadBillDto, LoadBillInputDto>(loadMapper);
                if (bill == null)
                {
                    Ret.Issuccess = false;
                    Ret.Message = "单据信息存在错误，无法提交审核！";
                    return Ret;
                }
                // A loaded bill whose ID is zero or negative counts as missing, the same as a null
                // bill.
                if (bill.BillNumberID <= 0)
                {
                    Ret.Issuccess = false;
                    Ret.Message= "单据信息存在错误，无法提交审核！";
                    return Ret;
                }

                #endregion


                // The mapping is configured again on every call. Each total is a sum over the
                // product rows: two rows with Qty 3 and 5 give ProductTotalQty 8. An empty
                // Products list gives totals of 0.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SubcontractBackBillIndex_LoadBillDto, AuditingReasonParams>()
                        .ForMember(a => a.ProductTotalQty,
                            b => b.MapFrom(src => src.Products.Sum(c => c.Qty)))
                        .ForMember(a => a.ProcessingTotalMoney,
                            b => b.MapFrom(src => src.Products.Sum(c => c.Total)))
                        .ForMember(a => a.OtherFeesTotalMoney,
                            b => b.MapFrom(src => src.Products.Sum(c => c.OtherFee)));
                    configExpression.CreateMap<SubcontractBackBill_Material_LoadBillDto, AuditingReasonDetailsParams>();
                });
                var mapper = config.CreateMapper();
                var auditingReasonParams = mapper.Map<AuditingReasonParams>(bill);
                // Product rows become Details and material rows (bill.Details) become
                // SourceDetails, each carrying only the full name and row index. The assignments
                // at 115–116 replace whatever AutoMapper set on those properties.
                var ProductDetails = new List<AuditingReasonDetailsParams>();
                foreach (var d in bill.Products)
                {
                    var obj = new AuditingReasonDetailsParams();
                    obj.Fullname = d.FullName;
                    obj.__RowIndex = d.__RowIndex;
                    ProductDetails.Add(obj);
                }
                var MaterialDetails = new List<AuditingReasonDetailsParams>();

                foreach (var m in bill.Details)
                {
                    var obj = new AuditingReasonDetailsParams();
                    obj.Fullname = m.FullName;
                    obj.__RowIndex = m.__RowIndex;
                    MaterialDetails.Add(obj);
                }
                auditingReasonParams.Details = ProductDetails;
                auditingReasonParams.SourceDetails = MaterialDetails;
                var auditMake = AuditingVerify( bill.BillCode,  auditingReasonParams,  db);
                // The maker audit runs only when verification succeeded and asked for it. Whatever
                // MakerPass does, auditMake is still returned unchanged.
                if (auditMake.Issuccess && auditMake.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, bill);
                }
                return auditMake;

            }
            catch (Exception)
            {
                Ret.Issuccess = false;
                Ret.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return Ret;
            }

        }
        /// <summary>
        /// Pass steps: run the maker audit, always log a Pass, and on an audited pass log
        /// AuditedPass. Then, for a draft bill with the auto-pass setting enabled, batch-pass the
        /// bill.
        /// </summary>
        public void MakerPass(long BillNumberId, SubcontractBackBillIndex_LoadBillDto input)
        {
            #region 制单审核
            var billAuditingActionManager = IocInstance.Resolve<IBillAuditingActionManager>("");
            var makerAuditingParams = new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = Models.BillType.SUBCONTRACT_TASKBILL_VCHTYPE,
                Maker = input.Maker,
            };
            // The Pass log below is written whatever the maker audit returns.
            var passParams = billAuditingActionManager.MakerAudit(makerAuditingParams);
            // The logged amount is the sum of CostTotal over the material rows (Details), not over
            // the product rows.
            RecordBillOperationLog
                (
                    input.BillNumberID,
                    (int)input.BillType,
                    input.BillCode,
                    input.BillDate,
                    input.DealBID,
                    input.BID,
                    input.EID,
                    input.DID,
                    input.Details.Sum(a => a.CostTotal),
                    BillOperationType.Pass,
                    true);

            #region 重复审核的情况处理
            // Further steps happen only when the maker audit succeeded and left the bill in the
            // AuditedPass state.
            if (passParams.IsSuccess() && passParams.IfAudit == IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog
                (
                    input.BillNumberID,
                    (int)input.BillType,
                    input.BillCode,
                    input.BillDate,
                    input.DealBID,
                    input.BID,
                    input.EID,
                    input.DID,
                    input.Details.Sum(a => a.CostTotal),
                    BillOperationType.AuditedPass,
                    true);
                // Automatic passing needs both conditions: the bill is a draft and
                // LIMIT_AUDIT_BILL_AUTO_PASS is on.
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    #region 单据自动审核
                    //单据自动审核
                    var batchPassInfo = new Web.Models.Bill.BillBatchPassInfoDetail()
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
                        NTotalMoney = input.Details.Sum(a => a.CostTotal),
                    };
                    // The bill data is packed by PacketPassBill and sent to BatchPassBill with 0
                    // as the second argument.
                    var passResult = BatchPassBill(PacketPassBill(batchPassInfo), 0);

                    // The AuditedPass log with false is written only when the batch pass reports
                    // WithOk. Any other outcome is neither logged nor reported to the caller.
                    if (passResult.Result.Type == MsgType.WithOk)
                    {
                        //记录单据审核日志
                        RecordBillOperationLog
                        (
                            input.BillNumberID,
                            (int)input.BillType,
                            input.BillCode,
                            input.BillDate,
                            input.DealBID,
                            input.BID,
                            input.EID,
                            input.DID,
                            input.Details.Sum(a => a.CostTotal),
                            BillOperationType.AuditedPass,
                            false);
                    }
                    #endregion
                }
            }
            #endregion
            #endregion
        }

    }
}
