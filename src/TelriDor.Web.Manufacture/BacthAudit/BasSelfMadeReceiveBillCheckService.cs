#pragma warning disable
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    [IocServiceNamed("SELFMADE_RECEIVEBILL_VCHTYPE_AUDIT")]
    public class BasSelfMadeReceiveBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Each check reports failure through its return value and puts the reason in msg, so only
        /// the first failing check's message reaches the caller. Auditing runs only when every
        /// check passes.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            var result = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult rs = new AuditResult();
            string msg = "";
            // A null result means the bill's basic info could not be read. Returning here keeps
            // the checks below from reading fields of a null object.
            if (result == null)
            {
                rs.Issuccess = false;
                rs.Message = "单据信息存在错误，无法提交审核！";
                return rs;
            }
            if (!CheckEmployee(result.BillCode, result.EID, db, out msg))
            {
                rs.Issuccess = false;
                rs.Message = msg;
                return rs;
            }
            if (!CheckDepartment(result.BillCode, result.DID, db, out msg))
            {
                rs.Issuccess = false;
                rs.Message = msg;
                return rs;
            }
            if (!CheckStock(result.BillCode, result.KInID, db, 0, out msg))
            {
                rs.Issuccess = false;
                rs.Message = msg;
                return rs;
            }
            // Because && short-circuits, KOutID is checked only when IsAutoGenerateMaterBill is
            // true. Otherwise the outbound stock is not checked at all.
            if (result.IsAutoGenerateMaterBill && !CheckStock(result.BillCode, result.KOutID, db, 1, out msg))
            {
                rs.Issuccess = false;
                rs.Message = msg;
                return rs;
            }

            // The audit status is checked after the basic-data checks, so a bill with bad data
            // reports the data error first.
            if (!CheckAuditStutas(result.BillCode, result.IfAudit, out msg))
            {
                rs.Issuccess = false;
                rs.Message = msg;
                return rs;
            }


            // The result from Auditing replaces rs entirely, including its success flag, message
            // and audit type.
            rs = Auditing(result.BillCode, result.BillNumberID, db);
            return rs;
        }

        /// <summary>
        /// Reloads the full bill through the self-made bill manager instead of reusing the info
        /// from CheckBasInfo. Any exception while loading, mapping or verifying becomes a failure
        /// whose message is prefixed with BillCode in brackets.
        /// </summary>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult rs = new AuditResult();
            try
            {
                var m = IocInstance.Resolve<ISelfMadeBillManager>("");
                var input = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = billNumberID, BillType = TelriDor.Web.Models.BillType.SELFMADE_RECEIVEBILL_VCHTYPE }, BillType.SELFMADE_RECEIVEBILL_VCHTYPE);
                var dto = m.LoadBill<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>(input);
                if (dto == null)
                {
                    rs.Issuccess = false;
                    rs.Message = "单据信息存在错误，无法提交审核！";
                    return rs;
                }
                // A loaded bill with a non-positive BillNumberID is rejected with the same message
                // as a missing bill.
                if (dto.BillNumberID <= 0)
                {
                    rs.Issuccess = false;
                    rs.Message = "单据信息存在错误，无法提交审核！";
                    return rs;
                }
                // The mapper is configured anew on each call. The two totals are sums over the
                // rows: products with Qty 2 and 3 give ProductTotalQty 5. If products or details
                // is null, Sum throws and the catch block returns the generic failure.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SelfMadeReceiveBillIndex_LoadBillDto, AuditingReasonParams>()
                    .ForMember(a => a.ProductTotalQty, opt => opt.MapFrom(src => src.products.Sum(c => c.Qty)))
                    .ForMember(a => a.MaterialTotalQty, opt => opt.MapFrom(src => src.details.Sum(c => c.Qty)));
                    configExpression.CreateMap<SelfMadeReceiveBill_Material_LoadBillDto, AuditingReasonDetailsParams>();
                });
                var mapper = config.CreateMapper();
                var auditParams = mapper.Map<AuditingReasonParams>(dto);
                // Only FullName and __RowIndex are copied per row. Product rows go to Details and
                // material rows to SourceDetails, and these lists replace whatever the mapper
                // filled in.
                List<AuditingReasonDetailsParams> ProductDetails = new List<AuditingReasonDetailsParams>();
                foreach (var src in dto.products)
                {
                    var detailParam = new AuditingReasonDetailsParams();
                    detailParam.Fullname = src.FullName;
                    detailParam.__RowIndex = src.__RowIndex;
                    ProductDetails.Add(detailParam);
                }
                List<AuditingReasonDetailsParams> MaterialsDetails = new List<AuditingReasonDetailsParams>();
                foreach (var src in dto.details)
                {
                    var detailParam = new AuditingReasonDetailsParams();
                    detailParam.Fullname = src.FullName;
                    detailParam.__RowIndex = src.__RowIndex;
                    MaterialsDetails.Add(detailParam);
                }
                auditParams.Details = ProductDetails;
                auditParams.SourceDetails = MaterialsDetails;
                var result = AuditingVerify(dto.BillCode, auditParams, db);
                // MakerPass runs only when verification succeeds with the audit type "WaitAudit".
                // Either way the verification result is returned unchanged, whatever MakerPass
                // does.
                if (result.Issuccess && result.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, dto);

                }
                return result;
            }
            catch (Exception e)
            {
                rs.Issuccess = false;
                rs.Message = "【" + BillCode + "】" + "：" + "单据信息存在错误，无法提交审核！";
                return rs;
            }


        }


        /// <summary>
        /// Submits the maker audit for the bill, then logs each stage. The logged amount is the sum
        /// of the product rows' Total, so two rows of 10 and 15 log 25.
        /// </summary>
        public void MakerPass(long BillNumberId, SelfMadeReceiveBillIndex_LoadBillDto input)
        {
            var rs = IocInstance.Resolve<IBillAuditingActionManager>("");
            //制单
            var param = new AuditingWayOfMakerParams();
            param.BillNumberID = BillNumberId;
            param.BillType = BillType.SELFMADE_RECEIVEBILL_VCHTYPE;
            param.Maker = input.Maker;//制单人


            var result = rs.MakerAudit(param);
            // The Auditing entry is written before the result is checked, so it is recorded even
            // when MakerAudit fails.
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.products.Sum(a => a.Total), BillOperationType.Auditing, true);
            if (result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.products.Sum(a => a.Total), BillOperationType.AuditedPass, true);
                //制单提交审核，如果这里配置匹配到用户未通过条件，则使用系统自动提交再审核到最高级
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Builds the record that PacketPassBill packages. DealBID and BID are fixed at
                    // 0, and BillDate must be convertible by Convert.ToDateTime or this throws.
                    BillBatchPassInfoDetail detail = new BillBatchPassInfoDetail();
                    detail.BillNumberID = input.BillNumberID;
                    detail.BillType = input.BillType;
                    detail.BillCode = input.BillCode;
                    detail.BillDate = Convert.ToDateTime(input.BillDate);
                    detail.BillTime = input.BillTime;
                    detail.DealBID = 0;
                    detail.BID = 0;
                    detail.DID = input.DID;
                    detail.EID = input.EID;
                    detail.NTotalMoney = input.products.Sum(a => a.Total);
                    var packetInfo = PacketPassBill(detail);
                    var finalresult = BatchPassBill(packetInfo, 0);
                    // The AutoPass entry is logged only when the batch pass returns WithOk. Any
                    // other outcome is left unlogged and is not reported back to the caller.
                    if (finalresult.Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.products.Sum(a => a.Total), BillOperationType.AutoPass, false);
                    }
                }

            }
        }



    }
}
