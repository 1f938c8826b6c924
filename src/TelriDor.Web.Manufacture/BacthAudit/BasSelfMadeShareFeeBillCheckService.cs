/*
 * Checks a self-made share-fee bill before it is submitted for audit and, when the bill is left
 * waiting for audit, tries to let its maker pass it. CheckBacthAduit runs the base-class header
 * checks in order and stops at the first failure. Only after all of them pass does Auditing load
 * the full bill through ISelfMadeBillManager, flatten it into AuditingReasonParams and hand it to
 * AuditingVerify. When verification succeeds with AuditType "WaitAudit", MakerPass requests a
 * maker audit, writes operation log entries and may batch-pass a draft bill.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.OutDto;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    [IocServiceNamed("SELFMADE_SHAREFEEBILL_VCHTYPE_AUDIT")]
    public class BasSelfMadeShareFeeBillCheckService: CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 检查单据信息并提交审核
        /// </summary>
        /// <param name="BillNumberID">单据号</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="db">db</param>
        /// <returns>审核结果</returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // A null header means the bill could not be read, so no further checks run.
            var baseInfo = base.CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            if (baseInfo == null)
            {
                result.Issuccess = false;
                result.Message = "单据信息存在错误，无法提交审核！";
                return result;
            };
            string msg = "";
            // The same msg variable is reused by every check, and a failing check's text is
            // returned unchanged as the result message.
            if (!base.CheckEmployee(baseInfo.BillCode, baseInfo.EID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            if (!base.CheckDepartment(baseInfo.BillCode, baseInfo.DID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            // The audit status check runs only after the employee and department checks have
            // passed.
            if (!base.CheckAuditStutas(baseInfo.BillCode, baseInfo.IfAudit, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }

            // The result is replaced by Auditing's own result, which does its own failure
            // handling.
            result = this.Auditing(baseInfo.BillCode,baseInfo.BillNumberID,db);



            return result;
        }

        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            // This object is returned only on early failures or exceptions; the success path
            // returns AuditingVerify's result instead.
            AuditResult result = new AuditResult();

            try
            {
                
                //获取账单信息
                var _appService = IocInstance.Resolve<ISelfMadeBillManager>("");
                // The bill id and the share-fee bill type are wrapped into the load request, and
                // the type is given both in the DTO and as the mapper's second argument.
                LoadBillObjectMapper<LoadBillInputDto> default_LoadBillObjectMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = billNumberID, BillType = TelriDor.Web.Models.BillType.SELFMADE_SHAREFEEBILL_VCHTYPE }, TelriDor.Web.Models.BillType.SELFMADE_SHAREFEEBILL_VCHTYPE);
                SelfMadeShareFeeIndexOutputDto model = _appService.LoadBill<SelfMadeShareFeeIndexOutputDto, LoadBillInputDto>(default_LoadBillObjectMapper);
                if (model == null)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                // A loaded bill with a non-positive id is rejected the same way as a missing bill.
                if (model.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                // The configuration is built on every call. Category totals are summed from
                // Details, while TotalMoney is summed from FeeDetails. For example, Details rows
                // with DirectLabour 100 and 50 give DirectLaborTotalMoney 150.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SelfMadeShareFeeIndexOutputDto, AuditingReasonParams>()
                   .ForMember(a => a.DirectLaborTotalMoney, b => b.MapFrom(src => src.Details.Sum(c => c.DirectLabour)))
                    .ForMember(a => a.AssistProductionTotalMoney, b => b.MapFrom(src => src.Details.Sum(c => c.AidedProduction)))
                    .ForMember(a => a.ManufacturingCostsTotalMoney, b => b.MapFrom(src => src.Details.Sum(c => c.FatoryBurden)))
                    .ForMember(a => a.OtherFeesTotalMoney, b => b.MapFrom(src => src.Details.Sum(c => c.OtherFee)))
                    .ForMember(a => a.TotalMoney, b => b.MapFrom(src => src.FeeDetails.Sum(c => c.Total)));

                    configExpression.CreateMap<SelfMadeShareFeeBillOutputDto, AuditingReasonDetailsParams>();
                });
                
                var mapper = config.CreateMapper();
                // The mapped object carries the header fields and totals, while its Details and
                // SourceDetails are overwritten below by the hand-built lists.
                var input = mapper.Map<AuditingReasonParams>(model);
                List<AuditingReasonDetailsParams> feedetails = new List<AuditingReasonDetailsParams>();

                // Each fee row contributes only its Aid and row index to the verification input.
                foreach (SelfMadeFeeBillOutputDto fee in model.FeeDetails)
                {
                    AuditingReasonDetailsParams detailfee = new AuditingReasonDetailsParams
                    {
                        FeeAID = fee.Aid,
                        __RowIndex = fee.__RowIndex
                    };
                    feedetails.Add(detailfee);
                }

                List<AuditingReasonDetailsParams> sourceDetails = new List<AuditingReasonDetailsParams>();

                // Each share row records the received bill it came from: its type, number id, bill
                // id and product full name.
                foreach (SelfMadeShareFeeBillOutputDto pro in model.Details)
                {
                    AuditingReasonDetailsParams detail = new AuditingReasonDetailsParams
                    {
                        FromBillType = pro.ReceiveBillType,
                        FromBillNumberId = pro.ReceiveBillNumberId,
                        FromBillId = (long)pro.ReceiveBillId,
                        Fullname = pro.PFullName,
                        __RowIndex = pro.__RowIndex
                    };
                    sourceDetails.Add(detail);
                }

                input.Details = feedetails;
                input.SourceDetails = sourceDetails;
                var ResultAuditingVerify = this.AuditingVerify(model.BillCode, input, db);
                // A maker pass is attempted only when verification succeeded and the bill awaits
                // audit. Any other outcome is returned as it is.
                if (ResultAuditingVerify.Issuccess && ResultAuditingVerify.AuditType == "WaitAudit")
                {

                    
                    // The outcome of MakerPass does not change the result returned to the caller.
                    MakerPass(billNumberID, model);
                }

                return ResultAuditingVerify;
                
            }
            catch (Exception)
            {
                // The exception is discarded, and the message is prefixed with the bill code in
                // brackets so that batch callers can tell the failing bill apart.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】" + "：" + "单据信息存在错误，无法提交审核！";
               
                return result;
            }
        }

        /// <summary>
        /// 制单人免审
        /// </summary>
        /// <param name="BillNumberId">单据号</param>
        /// <param name="input">单据信息</param>
        public void MakerPass(long BillNumberId, SelfMadeShareFeeIndexOutputDto input)
        {
            IBillAuditingActionManager revauditng = IocInstance.Resolve<IBillAuditingActionManager>("");
            // The maker audit request names the bill, its share-fee bill type and its maker.
            MakerAuditResult result = revauditng.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = TelriDor.Web.Models.BillType.SELFMADE_SHAREFEEBILL_VCHTYPE,
                Maker = input.Maker
            });
            // The Auditing log entry is written whatever MakerAudit returned. The amount is the
            // sum of the FeeDetails totals, the same figure used for TotalMoney.
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.FeeDetails.Sum(a=>a.Total), BillOperationType.Auditing, true);

            // The AuditedPass entry and the possible auto pass happen only when the maker audit
            // succeeded and left the bill in the AuditedPass state.
            if (result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
            {
                base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.FeeDetails.Sum(a=>a.Total), BillOperationType.AuditedPass, true);

                // An auto pass is attempted only for a draft bill, and only when the
                // LIMIT_AUDIT_BILL_AUTO_PASS setting is on.
                if (input.Draft && TelriDor.Web.Config.LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    TelriDor.Web.Models.Bill.BillBatchPassInfoDetail detail = new TelriDor.Web.Models.Bill.BillBatchPassInfoDetail
                    {
                        BillNumberID = input.BillNumberID,
                        BillType = input.BillType,
                        BillCode = input.BillCode,
                        BillDate =Convert.ToDateTime(input.BillDate),
                        BillTime = input.BillTime,
                        DealBID = 0,
                        BID = 0,
                        DID = input.DID,
                        EID = input.EID,
                        NTotalMoney = input.FeeDetails.Sum(a => a.Total)
                    };
                    // Result blocks synchronously until the batch pass task completes.
                    var result_private = this.BatchPassBill(base.PacketPassBill(detail), 0).Result;
                    // The AutoPass entry is logged only for a WithOk outcome; any other outcome is
                    // not recorded here.
                    if (result_private.Type == MsgType.WithOk)
                    {
                        base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID,
                            input.FeeDetails.Sum(a => a.Total), BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }
}
