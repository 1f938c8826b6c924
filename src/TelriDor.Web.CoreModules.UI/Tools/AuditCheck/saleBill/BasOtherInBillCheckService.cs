/*
 * Submits one other-in bill for audit in a batch. CheckBacthAduit validates the bill's index row:
 * employee and department first, then up to two business-unit IDs (each checked only when it is
 * positive), then the inbound stock and the audit status. It returns the first failure it meets.
 * When every check passes, Auditing loads the full bill with an extra argument of 201, maps it
 * with AutoMapper and calls AuditingVerify. A successful "WaitAudit" result leads to MakerPass,
 * which submits the bill as its maker, logs each step with the bill's real DealBID and BID, and
 * may auto-pass a draft.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos;
using TelriDor.Web.FrameWorks;
using System;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.OtherBills;
using AutoMapper;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Core.Billings;
using Newtonsoft.Json;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    /// The container registers this service under this name for the other-in bill type.
    /// </summary>
    [IocServiceNamedAttribute("OTHERINBILLL_VCHTYPE_AUDIT")]
    public class BasOtherInBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// The checks run in a fixed order, and the first to fail supplies Message from strMessage
        /// and ends the method. A null index row fails with the inherited Error text.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID,int billtype, IDbContext db)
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
            // BID is checked only when it is positive, so a bill with BID 0 passes this step.
            // CheckBType gets 0 as its flag here and false as its last argument.
            if (model.BID > 0)
            {
                if (!CheckBType(model.BillCode, model.BID, db, 0, out strMessage, false))
                {
                    modeResult.Issuccess = false;
                    modeResult.Message = strMessage;
                    return modeResult;
                }
            }
            // DealBID follows the same rule as BID but is checked with flag 1. A bill where both
            // IDs are 0 skips both checks.
            if (model.DealBID > 0)
            {
                if (!CheckBType(model.BillCode, model.DealBID, db,1, out strMessage, false))
                {
                    modeResult.Issuccess = false;
                    modeResult.Message = strMessage;
                    return modeResult;
                }
            }
            // Only the inbound stock KInID is checked, with flag 0. No outbound stock is validated
            // for this bill type.
            if (!CheckStock(model.BillCode, model.KInID, db,0, out strMessage))
            {
                modeResult.Issuccess = false;
                modeResult.Message = strMessage;
                return modeResult;
            }
            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out strMessage))
            {
                modeResult.Issuccess = false;
                modeResult.Message = strMessage;
                return modeResult;
            }
            // Auditing's result, success or failure, is returned unchanged.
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
            // Any exception in the try block, including one from MakerPass, becomes a failed
            // result whose fixed message contains BillCode.
            AuditResult modeResult = new AuditResult();
            try
            {
                IOtherInBillAppService _detailService = IocInstance.Resolve<IOtherInBillAppService>();
                // The second argument 201 is passed to LoadBill as it stands.
                OtherInBillOutput model = _detailService.LoadBill(billNumberID, 201);
                if (model == null)
                {
                    modeResult.Issuccess = false;
                    modeResult.Message = Error;
                    return modeResult;
                }

                // A bill with BillNumberID of zero or less fails with Error, just like a null
                // bill.
                if (model.BillNumberID <= 0)
                {
                    modeResult.Issuccess = false;
                    modeResult.Message = Error;
                    return modeResult;
                }
                // This configuration is built on each call. The detail map is what lets AutoMapper
                // convert the bill's detail entries while mapping the bill itself.
                var _config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<OtherInBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<OtherInBillDetailOutput, AuditingReasonDetailsParams>();
                });
                IMapper _mapper = _config.CreateMapper();
                AuditingReasonParams _params = _mapper.Map<AuditingReasonParams>(model);
                // Verification failures, and successes with an AuditType other than "WaitAudit",
                // are returned without running MakerPass.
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
        /// The Auditing log is written whatever MakerAudit returns. Unlike the allot bills, these
        /// logs carry the bill's own DealBID and BID. An AuditedPass log follows only for a
        /// successful AuditedPass result.
        /// </summary>
        public void MakerPass(long BillNumberId, OtherInBillOutput input)
        {
            MakerAuditResult _result = FrameWorks.IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = BillType.OTHERINBILLL_VCHTYPE,
                Maker = input.Maker
            });

            //自动提交
            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.TotalMoney, BillOperationType.Auditing, true);
            if (_result.IsSuccess() && _result.IfAudit == IfAuditStatus.AuditedPass)
            {
                //记录日志
                RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.TotalMoney, BillOperationType.AuditedPass, true);
                // The auto pass runs only for a draft bill when LIMIT_AUDIT_BILL_AUTO_PASS is on.
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    BillBatchPassInfoDetail _BillBatchPassInfoDetail = new BillBatchPassInfoDetail();
                    _BillBatchPassInfoDetail.BillNumberID = input.BillNumberID;
                    _BillBatchPassInfoDetail.BillType = input.BillType;
                    _BillBatchPassInfoDetail.BillCode = input.BillCode;
                    _BillBatchPassInfoDetail.BillDate = Convert.ToDateTime(input.BillDate);
                    _BillBatchPassInfoDetail.BillTime = input.BillTime;
                    // The business-unit IDs are copied from the bill into the pass detail rather
                    // than set to 0.
                    _BillBatchPassInfoDetail.DealBID = input.DealBID;
                    _BillBatchPassInfoDetail.BID = input.BID;
                    _BillBatchPassInfoDetail.DID = input.DID;
                    _BillBatchPassInfoDetail.EID = input.EID;
                    _BillBatchPassInfoDetail.NTotalMoney = input.TotalMoney;

                    var _entity_PassBill = PacketPassBill(_BillBatchPassInfoDetail);
                    // Called with 0 as the second argument. A result other than WithOk just skips
                    // the AutoPass log and is not reported to the caller.
                    var _result_PassBill = BatchPassBill(_entity_PassBill,0);
                    if(_result_PassBill.Result.Type== MsgType.WithOk)
                    {
                        //记录日志
                        RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.TotalMoney, BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }
}
