/*
 * Runs the batch-audit check for self-made ticket bills. CheckBacthAduit validates the bill's
 * basic info, employee, department and audit status in that order, and returns the first failure's
 * message. Auditing then reloads the full ticket bill, maps it into AuditingReasonParams and calls
 * the base AuditingVerify. When that returns a successful "WaitAudit" result, MakerPass runs the
 * maker audit, writes logs and may auto-pass the bill. Unlike the overflow audit, there is no
 * workshop check, and every logged amount and NTotalMoney is zero.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.LoadBill;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using Galbenia.Dependency;
using System;
using AutoMapper;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.LoadBill;
using System.Linq;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    /// <summary>
    /// The container resolves this provider by this name, which matches the
    /// BillType.SELFMADE_TICKET_VCHTYPE used when the bill is loaded.
    /// </summary>
    [IocServiceNamed("SELFMADE_TICKET_VCHTYPE_AUDIT")]
    public class BasSelfMadeTicketBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {

		public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // A null result stops the audit with the generic bill-error message.
            BillIndexDto result = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult rst = new AuditResult();
            string Message = "";
            if (result == null)
            {
                rst.Issuccess = false;
                rst.Message = "单据信息存在错误，无法提交审核！";
                return rst;
            }
            // Each Check call fills Message through its out parameter, and on false that text
            // becomes the result message and the method returns.
            if (!CheckEmployee(result.BillCode, result.EID, db, out Message))
            {
                rst.Issuccess = false;
                rst.Message = Message;
                return rst;
            }
            if (!CheckDepartment(result.BillCode, result.DID, db, out Message))
            {
                rst.Issuccess = false;
                rst.Message = Message;
                return rst;
            }
            // The audit-status check runs last and reads IfAudit from the basic info; only after
            // it passes is the full bill loaded.
            if (!CheckAuditStutas(result.BillCode, result.IfAudit, out Message))
            {
                rst.Issuccess = false;
                rst.Message = Message;
                return rst;
            }
            rst = Auditing(result.BillCode, result.BillNumberID, db);
            return rst;
        }
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult result = new AuditResult();
            try
            {
                #region  单据
                // The manager is resolved with an empty service name on each call.
                ISelfMadeBillManager billManager = IocInstance.Resolve<ISelfMadeBillManager>("");
                DefaultLoadBillObjectMapper<LoadBillInputDto> request = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = billNumberID, BillType = BillType.SELFMADE_TICKET_VCHTYPE }, BillType.SELFMADE_TICKET_VCHTYPE);
                SelfMadeTicketBillIndex_LoadBillDto Bill = billManager.LoadBill<SelfMadeTicketBillIndex_LoadBillDto, LoadBillInputDto>(request);
                if (Bill == null)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                // A non-positive id is treated the same as a missing bill.
                if (Bill.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                #endregion
                // The mapper is rebuilt on each call. TotalQty is the sum of the detail Qty
                // values, so details with Qty 2 and 4 give 6.
                AuditingReasonParams mapResultPart = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SelfMadeTicketBillIndex_LoadBillDto, AuditingReasonParams>()
                    .ForMember(a => a.TotalQty, t => t.MapFrom(src => src.details.Sum(c => c.Qty)));
                    configExpression.CreateMap<SelfMadeTicketBillDetail_LoadBillDto, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(Bill);
                AuditResult AuditResult = base.AuditingVerify(Bill.BillCode, mapResultPart, db);//AuditingVerify
                // Only a successful "WaitAudit" result triggers MakerPass, and every result is
                // returned as AuditingVerify produced it.
                if (AuditResult.Issuccess && AuditResult.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, Bill);
                }
                return AuditResult;
            }
            catch (Exception)
            {
                // Any exception in loading, mapping, verifying or MakerPass becomes a failure
                // whose message has the bill code in brackets.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }
        }
        public void MakerPass(long BillNumberId, SelfMadeTicketBillIndex_LoadBillDto input)
        {
            IBillAuditingActionManager actionManager = IocInstance.Resolve<IBillAuditingActionManager>("");
            MakerAuditResult makerout = actionManager.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker,
            });
            // The Auditing log is written before the maker result is checked, with amount 0.
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, 0, BillOperationType.Auditing, true);
            // Logging AuditedPass and the auto-pass both require a successful maker audit that
            // reports AuditedPass.
            if (makerout.IsSuccess() && makerout.IfAudit == IfAuditStatus.AuditedPass)
            {
                base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, 0, BillOperationType.AuditedPass, true);
                // Auto-pass applies only to draft bills while the global auto-pass setting is on.
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    BillBatchPassInfoDetail objParam = new BillBatchPassInfoDetail();
                    objParam.BillNumberID = input.BillNumberID;
                    objParam.BillType = input.BillType;
                    objParam.BillCode = input.BillCode;
                    objParam.BillDate = Convert.ToDateTime(input.BillDate);
                    objParam.BillTime = input.BillTime;
                    objParam.DealBID = 0;
                    objParam.BID = 0;
                    objParam.DID = input.DID;
                    objParam.EID = input.EID;
                    objParam.NTotalMoney = 0;
                    // PacketPassBill builds the pass request from objParam, and BatchPassBill is
                    // then called with 0 as its second argument.
                    var result = base.BatchPassBill(base.PacketPassBill(objParam), 0);
                    if (result.Result.Type == MsgType.WithOk)
                    {
                        // The AutoPass log is written only when the batch pass result type is
                        // WithOk.
                        base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, 0, BillOperationType.AutoPass, false);
                    }
                }

            }
        }
    }
}
