/*
 * Runs the batch-audit check for self-made overflow bills. CheckBacthAduit validates the bill's
 * basic info, employee, department, workshop and audit status in that order, and stops at the
 * first failure with its message. Auditing then reloads the full bill, maps it with AutoMapper
 * into AuditingReasonParams and passes it to the base AuditingVerify. When that verification
 * returns a successful "WaitAudit" result, MakerPass runs the maker audit, writes operation logs
 * and may auto-pass the bill. The only state shared between the steps is the IDbContext passed
 * down, and the managers are resolved from IocInstance on each call.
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
using System.Linq; 

namespace TelriDor.Web.Manufacture.BacthAudit
{
    /// <summary>
    /// The container resolves this provider by this name, which matches the
    /// BillType.SELFMADE_OVERFLOW_VCHTYPE used when the bill is loaded below.
    /// </summary>
    [IocServiceNamed("SELFMADE_OVERFLOW_VCHTYPE_AUDIT")]
    public class BasSelfMadeOverFlowBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {

		public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // A null result means the basic bill record could not be read, so the generic
            // bill-error message is returned and no further check runs.
            BillIndexDto result = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult rst = new AuditResult();
            string Message = "";
            if (result == null)
            {
                rst.Issuccess = false;
                rst.Message = "单据信息存在错误，无法提交审核！";
                return rst;
            }
            // Each Check call fills Message through its out parameter, and a false result copies
            // that text into the result and returns at once.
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
            // This bill type has an extra workshop check on WInID, which the ticket audit does not
            // have.
            if (!CheckWorkShop(result.BillCode, result.WInID, db, out Message))
            {
                rst.Issuccess = false;
                rst.Message = Message;
                return rst;
            }
            if (!CheckAuditStutas(result.BillCode, result.IfAudit, out Message))
            {
                rst.Issuccess = false;
                rst.Message = Message;
                return rst;
            }
            // Auditing reloads the whole bill by its id and does not reuse the basic info read
            // above.
            rst = Auditing(result.BillCode, result.BillNumberID, db);
            return rst;
        }
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult result = new AuditResult();
            try
            {
                #region  单据
                // The manager is resolved with an empty service name on every call.
                ISelfMadeBillManager billManager = IocInstance.Resolve<ISelfMadeBillManager>("");
                DefaultLoadBillObjectMapper<LoadBillInputDto> request = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = billNumberID, BillType = BillType.SELFMADE_OVERFLOW_VCHTYPE }, BillType.SELFMADE_OVERFLOW_VCHTYPE);
                SelfMadeStockBillIndex_LoadBillDto Bill = billManager.LoadBill<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>(request);
                if (Bill == null)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                // A bill that loads but has a non-positive id gets the same error as a missing
                // bill.
                if (Bill.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                #endregion
                // A new mapper configuration is built on each call. TotalQty is the sum of the
                // detail Qty values, so details with Qty 3 and 5 give 8, and the detail map lets
                // the detail list convert by matching property names.
                AuditingReasonParams mapResultPart = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SelfMadeStockBillIndex_LoadBillDto, AuditingReasonParams>()
                    .ForMember(a => a.TotalQty, t => t.MapFrom(src => src.details.Sum(c => c.Qty)));
                    configExpression.CreateMap<SelfMadeStockBillDetail_LoadBillDto, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(Bill);
                AuditResult AuditResult = base.AuditingVerify(Bill.BillCode, mapResultPart, db);//AuditingVerify
                // Only a successful result of type "WaitAudit" leads to the maker pass, and any
                // other result is returned unchanged.
                if (AuditResult.Issuccess && AuditResult.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, Bill);
                }
                return AuditResult;
            }
            catch (Exception)
            {
                // Any exception from loading, mapping, verifying or MakerPass ends up here and
                // becomes a failure whose message has the bill code in brackets.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }
        }
        public void MakerPass(long BillNumberId, SelfMadeStockBillIndex_LoadBillDto input)
        {
            IBillAuditingActionManager actionManager = IocInstance.Resolve<IBillAuditingActionManager>("");
            // The maker audit is keyed on the loaded bill's id, type and maker.
            MakerAuditResult makerout = actionManager.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker,
            });
            // The Auditing log is written whatever the maker audit returns, and its amount is the
            // sum of the detail Total values.
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.details.Sum(a => a.Total), BillOperationType.Auditing, true);
            // The AuditedPass log and any auto-pass happen only when the maker audit succeeds and
            // reports AuditedPass.
            if (makerout.IsSuccess() && makerout.IfAudit == IfAuditStatus.AuditedPass)
            {
                base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.details.Sum(a => a.Total), BillOperationType.AuditedPass, true);
                // Auto-pass needs two conditions: the bill must be a draft, and the global
                // LIMIT_AUDIT_BILL_AUTO_PASS setting must be on.
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    BillBatchPassInfoDetail objParam = new BillBatchPassInfoDetail();
                    objParam.BillNumberID = input.BillNumberID;
                    objParam.BillType = input.BillType;
                    objParam.BillCode = input.BillCode;
                    objParam.BillDate = Convert.ToDateTime(input.BillDate);
                    objParam.BillTime = input.BillTime;
                    // DealBID and BID are left at zero, and NTotalMoney takes the same detail
                    // Total sum used in the logs.
                    objParam.DealBID = 0;
                    objParam.BID = 0;
                    objParam.DID = input.DID;
                    objParam.EID = input.EID;
                    objParam.NTotalMoney = input.details.Sum(a => a.Total);
                    var result = base.BatchPassBill(base.PacketPassBill(objParam), 0);
                    // The AutoPass log is written only when the batch pass reports WithOk.
                    if (result.Result.Type == MsgType.WithOk)
                    {
                        base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.details.Sum(a => a.Total), BillOperationType.AutoPass, false);
                    }
                }

            }
        }
    }
}
