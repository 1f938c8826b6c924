/*
 * Submits one price allot bill for audit in a batch. CheckBacthAduit runs the inherited checks on
 * the bill's index row (employee, department, inbound stock, outbound stock, audit status) and
 * returns the first failure it meets. After all checks pass, Auditing loads the full bill through
 * IAllotPriceBillAppService, converts it with AutoMapper and lets AuditingVerify decide. When that
 * decision is a successful "WaitAudit", MakerPass submits the bill under its maker, records
 * operation logs and may auto-pass a draft.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill;
using TelriDor.Web.FrameWorks;
using System;
using AutoMapper;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    /// This name is the key under which the container holds the price allot implementation.
    /// </summary>
    [IocServiceNamedAttribute("PRICE_ALLOT_VCHTYPE_AUDIT")]
    public class BasAllotPriceBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Each failed check copies its own message into the result and returns at once. A null
        /// index row yields the inherited Error text.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            BillIndexDto model = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult modeResult = new AuditResult();
            string strMessage = "";
            if (model == null)
            {
                modeResult.Issuccess = false;
                modeResult.Message = Error;
                return modeResult;
            }
            if (!CheckEmployee(model.BillCode, model.EID, db, out strMessage))
            {
                modeResult.Issuccess = false;
                modeResult.Message = strMessage;
                return modeResult;
            }
            if (!CheckDepartment(model.BillCode, model.DID, db, out strMessage))
            {
                modeResult.Issuccess = false;
                modeResult.Message = strMessage;
                return modeResult;
            }
            // KInID is checked with flag 0 and KOutID below with flag 1, so both warehouses must
            // pass.
            if (!CheckStock(model.BillCode, model.KInID, db,0, out strMessage))
            {
                modeResult.Issuccess = false;
                modeResult.Message = strMessage;
                return modeResult;
            }
            if (!CheckStock(model.BillCode, model.KOutID, db,1, out strMessage))
            {
                modeResult.Issuccess = false;
                modeResult.Message = strMessage;
                return modeResult;
            }
            // The audit status check comes last, after all the referenced records have been
            // validated.
            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out strMessage))
            {
                modeResult.Issuccess = false;
                modeResult.Message = strMessage;
                return modeResult;
            }
            // The result of Auditing is passed back directly.
            modeResult=Auditing(model.BillCode, model.BillNumberID, db);
            return modeResult;
        }
        /// <summary>
        /// 批量提交
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public AuditResult Auditing(string BillCode, long billNumberID,IDbContext db)
        {
            // The catch turns every exception, including one raised inside MakerPass, into a
            // failed result with a fixed message built around BillCode.
            AuditResult modeResult = new AuditResult();
            try
            {
                IAllotPriceBillAppService _detailService = IocInstance.Resolve<IAllotPriceBillAppService>();
                AllotPriceBillOutput model = _detailService.LoadBill(billNumberID);
                if (model == null)
                {
                    modeResult.Issuccess = false;
                    modeResult.Message = Error;
                    return modeResult;
                }

                // A BillNumberID of zero or below counts as a failed load, with the same Error
                // text as a null bill.
                if (model.BillNumberID <= 0)
                {
                    modeResult.Issuccess = false;
                    modeResult.Message = Error;
                    return modeResult;
                }
                // Both maps are registered so that the bill's detail entries convert along with
                // the bill. The configuration is created again on every call.
                var _config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<AllotPriceBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<AllotPriceBillDetailOutput, AuditingReasonDetailsParams>();
                });
                IMapper _mapper = _config.CreateMapper();
                AuditingReasonParams _params = _mapper.Map<AuditingReasonParams>(model);
                // Only a successful verify with AuditType "WaitAudit" triggers MakerPass. Every
                // other outcome is returned without further action.
                AuditResult _check_audit = AuditingVerify(model.BillCode, _params, db);
                if (_check_audit.Issuccess)
                {
                    if (_check_audit.AuditType == "WaitAudit")
                    {
                        MakerPass(billNumberID, model);
                    }
                }
                return _check_audit;
            }
            catch (Exception ex)
            {
                modeResult.Issuccess = false;
                modeResult.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return modeResult;
            }
        }

        /// <summary>
        /// MakerAudit is called with the PRICE_ALLOT_VCHTYPE bill type, and an Auditing log follows
        /// regardless of its outcome. An AuditedPass log is added only for a successful AuditedPass
        /// result. DealBID and BID are written as 0 throughout.
        /// </summary>
        public void MakerPass(long BillNumberId, AllotPriceBillOutput input)
        {
            MakerAuditResult _result = FrameWorks.IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = BillType.PRICE_ALLOT_VCHTYPE,
                Maker = input.Maker
            });
            //自动提交
            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.TotalMoney, BillOperationType.Auditing, true);
            if (_result.IsSuccess() && _result.IfAudit == IfAuditStatus.AuditedPass)
            {

                //记录日志
                RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.TotalMoney, BillOperationType.AuditedPass, true);
                // A draft with LIMIT_AUDIT_BILL_AUTO_PASS enabled gets an automatic batch pass.
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    BillBatchPassInfoDetail _BillBatchPassInfoDetail = new BillBatchPassInfoDetail();
                    _BillBatchPassInfoDetail.BillNumberID = input.BillNumberID;
                    _BillBatchPassInfoDetail.BillType = input.BillType;
                    _BillBatchPassInfoDetail.BillCode = input.BillCode;
                    _BillBatchPassInfoDetail.BillDate = Convert.ToDateTime(input.BillDate);
                    _BillBatchPassInfoDetail.BillTime = input.BillTime;
                    _BillBatchPassInfoDetail.DealBID = 0;
                    _BillBatchPassInfoDetail.BID = 0;
                    _BillBatchPassInfoDetail.DID = input.DID;
                    _BillBatchPassInfoDetail.EID = input.EID;
                    _BillBatchPassInfoDetail.NTotalMoney = input.TotalMoney;

                    var _entity_PassBill = PacketPassBill(_BillBatchPassInfoDetail);
                    // Called with 0 as the second argument. The result only decides whether an
                    // AutoPass log is written and never changes what Auditing returns.
                    var _result_PassBill = BatchPassBill(_entity_PassBill,0);
                    if(_result_PassBill.Result.Type== MsgType.WithOk)
                    {
                        RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.TotalMoney, BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }


}
