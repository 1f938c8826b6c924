/*
 * Submits one allot bill for audit in a batch. CheckBacthAduit loads the bill's index row and
 * checks its employee, department, inbound stock, outbound stock and audit status, in that order,
 * stopping at the first failure. If every check passes, Auditing reloads the full bill, maps it
 * into AuditingReasonParams and asks AuditingVerify for a decision. MakerPass then submits the
 * bill as its maker, writes operation logs and, for drafts, can run an automatic batch pass.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.OtherBills;
using AutoMapper;
using System;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    /// The container registers this implementation under this name, which ties it to the allot bill
    /// type.
    /// </summary>
    [IocServiceNamedAttribute("ALLOT_VCHTYPE_AUDIT")]
    public class BasAllotBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// The first check that rejects the bill supplies the result, and its strMessage text
        /// becomes Message, so later checks never run. A null index row fails with the inherited
        /// Error text instead.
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
            // The inbound stock is checked with 0 as the fourth argument and the outbound stock
            // below with 1. The two calls differ only in that flag and the stock ID.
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
            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out strMessage))
            {
                modeResult.Issuccess = false;
                modeResult.Message = strMessage;
                return modeResult;
            }
            // Whatever Auditing returns, success or failure, becomes this method's result
            // unchanged.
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
            // An exception anywhere in the try block ends in a failed result with a fixed message
            // that includes the bill code. This covers exceptions thrown by MakerPass after
            // verification has succeeded, and the caller never sees them.
            AuditResult modeResult = new AuditResult();
            try
            {
                IAllotBillAppService _detailService = IocInstance.Resolve<IAllotBillAppService>();
                AllotBillOutput model = _detailService.LoadBill(billNumberID);
                if (model == null)
                {
                    modeResult.Issuccess = false;
                    modeResult.Message = Error;
                    return modeResult;
                }

                // A loaded bill whose BillNumberID is zero or less is treated like a missing one.
                if (model.BillNumberID <= 0)
                {
                    modeResult.Issuccess = false;
                    modeResult.Message = Error;
                    return modeResult;
                }
                // The mapper configuration is rebuilt on every call. The detail map lets
                // AutoMapper convert the bill's detail items when it maps the bill.
                var _config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<AllotBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<AllotBillDetailOutput, AuditingReasonDetailsParams>();
                });
                IMapper _mapper = _config.CreateMapper();
                AuditingReasonParams _params = _mapper.Map<AuditingReasonParams>(model);
                // The verify result is returned as it is. A success whose AuditType is anything
                // other than "WaitAudit" skips MakerPass entirely.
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
        /// An Auditing log is written whatever MakerAudit returns. The AuditedPass log and the
        /// optional auto pass follow only when the call succeeded with IfAudit equal to
        /// AuditedPass. This bill type logs and packs DealBID and BID as 0.
        /// </summary>
        public void MakerPass(long BillNumberId, AllotBillOutput input)
        {
            MakerAuditResult _result = FrameWorks.IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = BillType.ALLOT_VCHTYPE,
                Maker = input.Maker
            });
            //自动提交
            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.TotalMoney, BillOperationType.Auditing, true);
            if (_result.IsSuccess() && _result.IfAudit == IfAuditStatus.AuditedPass)
            {

                //记录日志
                RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.TotalMoney, BillOperationType.AuditedPass, true);
                // Both conditions must hold for the auto pass: the bill is a draft and
                // LIMIT_AUDIT_BILL_AUTO_PASS is on.
                if(input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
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
                    // The pass result only decides whether an AutoPass log is written. A pass that
                    // is not WithOk leaves the earlier logs in place and is not reported to the
                    // caller.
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
