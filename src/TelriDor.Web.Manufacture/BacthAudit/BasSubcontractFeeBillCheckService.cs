/*
 * Runs a batch audit for one subcontract share-fee bill: it checks the bill's employee,
 * department, project, counterparty and audit status, then reloads the full bill and asks the base
 * verifier whether it may be audited. The first failed check stops the run and returns that
 * check's message. When verification succeeds with a "WaitAudit" type, the maker audit runs and
 * operation log entries are written. A bill that reaches AuditedPass and is a draft may then be
 * auto-passed through the batch-pass routine.
 */
namespace TelriDor.Web.Manufacture.BacthAudit;

using System;
using System.Linq;
using BillPublicService.Auditing;
using Galbenia.Dependency;
using CoreModules.UI.Tools.AuditCheck;
using FrameWorks;
using Config;
using Core.Application;
using Core.Application.SubcontractFee;
using TelriDor.Web.Core.Billings;
using DbConnection;
using Logger.BillOperationLog;
using Models;
using Models.Auditing;
using Models.Bill;

[IocServiceNamed("SUBCONTRACT_FEEBILL_VCHTYPE_AUDIT")]
public class BasSubcontractFeeBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
{
    /// <summary>
    /// billtype is used only for the basic-info lookup, because Auditing always loads the bill as
    /// SUBCONTRACT_SHAREFEEBILL_VCHTYPE.
    /// </summary>
    public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
    {
        var model = base.CheckBasInfo(BillNumberID, billtype, db);
        var result = new AuditResult();
        var msg = "";
        if (model == null)
        {
            result.Issuccess = false;
            result.Message = "单据信息存在错误，无法提交审核！";
            return result;
        }

        // msg is overwritten by each check, so on failure it holds the message from the check that
        // failed.
        if (!this.CheckEmployee(model.BillCode, model.EID, db, out msg))
        {
            result.Issuccess = false;
            result.Message = msg;
            return result;
        }

        if (!this.CheckDepartment(model.BillCode, model.DID, db, out msg))
        {
            result.Issuccess = false;
            result.Message = msg;
            return result;
        }

        if (!this.CheckBType(model.BillCode, model.BID, db, 0, out msg, true)) //项目
        {
            result.Issuccess = false;
            result.Message = msg;
            return result;
        }

        if (!this.CheckBType(model.BillCode, model.DealBID, db, 1, out msg, true)) //往来单位
        {
            result.Issuccess = false;
            result.Message = msg;
            return result;
        }

        if (!this.CheckAuditStutas(model.BillCode, model.IfAudit, out msg))
        {
            result.Issuccess = false;
            result.Message = msg;
            return result;
        }


        // The basic-info model supplies only the code and ID here, and Auditing reloads the full
        // bill with its details.
        result = Auditing(model.BillCode, model.BillNumberID, db);

        return result;
    }

    public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
    {
        var result = new AuditResult();
        try
        {
            var billManager =
                IocInstance.Resolve<ISelfMadeBillManager>("");
            var loadRuleInput = new LoadBillInputDto {BillNumberID = billNumberID, BillType = BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE};
            var mapper =
                new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadRuleInput, BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE);
            // Details loaded here feed both TotalMoney and every amount written to the operation
            // log in MakerPass.
            var model = billManager.LoadBill<Bill_SubcontractShareFeeIndex_LoadBillDto, LoadBillInputDto>(mapper);
            if (model == null)
            {
                result.Issuccess = false;
                result.Message = "单据信息存在错误，无法提交审核！";
                return result;
            }

            // A bill that loads but has a non-positive BillNumberID is rejected with the same
            // message as a missing one.
            if (model.BillNumberID <= 0)
            {
                result.Issuccess = false;
                result.Message = "单据信息存在错误，无法提交审核！";
                return result;
            }

            // TotalMoney is the sum of the details' ShareFee, so details of 100 and 50.5 give
            // 150.5. Other members map by matching names, and the detail map lets Details convert
            // to detail params.
            var config = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<Bill_SubcontractShareFeeIndex_LoadBillDto,
                        AuditingReasonParams>()
                    .ForMember(a => a.TotalMoney, src => src.MapFrom(c => c.Details.Sum(a => a.ShareFee)));
                configExpression.CreateMap<Bill_SubcontractShareFeeDetail_LoadBillDto,
                        AuditingReasonDetailsParams>();
            });
            var mapper2 = config.CreateMapper();
            var input = mapper2.Map<AuditingReasonParams>(model);
            // The verifier's result is returned as is, and only a successful "WaitAudit" outcome
            // leads to the maker audit; other successful types return without further action.
            var result1 = base.AuditingVerify(model.BillCode, input, db); //校验审核条件
            if (result1.Issuccess)
            {
                if (result1.AuditType == "WaitAudit") MakerPass(billNumberID, model);
            }

            return result1;
        }
        catch (Exception ex)
        {
            // Any exception turns into a generic failure prefixed with the bill code. This
            // includes one thrown by MakerPass after MakerAudit has already run.
            result.Issuccess = false;
            result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
            return result;
        }
    }

    /// <summary>
    /// Every log call below sums Details, so input must carry a non-null Details collection.
    /// </summary>
    public void MakerPass(long BillNumberId,
        Bill_SubcontractShareFeeIndex_LoadBillDto input)
    {
        var auditManager =
            IocInstance.Resolve<IBillAuditingActionManager>("");
        var auditInput = new AuditingWayOfMakerParams
        {
            BillNumberID = BillNumberId,
            BillType = BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE,
            Maker = input.Maker
        };
        // The Auditing log entry is written whatever this call returns. The AuditedPass entry is
        // written only when the call succeeds and the bill reaches AuditedPass.
        var output = auditManager.MakerAudit(auditInput);
        //操作单据操作记录
        this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate,
            input.DealBID, input.BID, input.EID, input.DID,
            input.Details.Sum(a => a.ShareFee), BillOperationType.Auditing, true);
        if (output.IsSuccess() && output.IfAudit == IfAuditStatus.AuditedPass)
        {
            this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate,
                input.DealBID, input.BID, input.EID, input.DID,
                input.Details.Sum(a => a.ShareFee), BillOperationType.AuditedPass, true);
            //转单后拿到BillNumberID后执行批量自动审核
            if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
            {
                // This runs only for draft bills with the auto-pass setting enabled. The detail
                // record copies the header fields and the summed share fee.
                var paramobj = new BillBatchPassInfoDetail();
                paramobj.BillNumberID = input.BillNumberID;
                paramobj.BillType = input.BillType;
                paramobj.BillCode = input.BillCode;
                paramobj.BillDate = Convert.ToDateTime(input.BillDate);
                paramobj.BillTime = input.BillTime;
                paramobj.DealBID = input.DealBID;
                paramobj.BID = input.BID;
                paramobj.DID = input.DID;
                paramobj.EID = input.EID;
                paramobj.NTotalMoney = input.Details.Sum(a => a.ShareFee);
                var bParams = this.PacketPassBill(paramobj); //审核组装类
                // .Result blocks until the batch pass finishes. The AutoPass entry is logged only
                // when it reports WithOk, and it passes false as the last flag, unlike the two
                // earlier entries.
                var result1 = this.BatchPassBill(bParams, 0).Result;
                if (result1.Type == MsgType.WithOk)
                    this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate,
                        input.DealBID, input.BID, input.EID, input.DID,
                        input.Details.Sum(a => a.ShareFee), BillOperationType.AutoPass, false);
            }
        }
    }
}
