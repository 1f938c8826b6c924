/*
 * Runs the batch-audit check for subcontract share-fee bills. CheckBacthAduit first validates the
 * bill header: that the bill can be loaded, its employee, its department and its audit status. It
 * then hands off to Auditing, which loads the full bill and builds the reason parameters for the
 * shared audit verification. When that verification passes with a "WaitAudit" result, MakerPass
 * performs the maker's audit. It writes operation logs and may push the bill through an automatic
 * batch pass. Each step reports failure through an AuditResult rather than by throwing.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.OutDto;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    [IocServiceNamed("SUBCONTRACT_SHAREFEEBILL_VCHTYPE_AUDIT")]
    public class BasSubcontractShareFeeBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // A null result from the base lookup is the only signal here that the bill could not
            // be read, so it is tested before any field of billInfo is used.
            BillIndexDto billInfo = base.CheckBasInfo(BillNumberID, billtype, db);
            AuditResult ret = new AuditResult();
            string errmsg = "";
            #region 单据头检验
            if (billInfo == null)
            {
                ret.Issuccess = false;
                ret.Message = "单据信息存在错误，无法提交审核！";
                return ret;
            }
            // The employee, department and audit-status checks run in this order and stop at the
            // first failure. Each one fills errmsg with its own message, which is returned
            // unchanged.
            if (!base.CheckEmployee(billInfo.BillCode, billInfo.EID, db, out errmsg))
            {
                ret.Issuccess = false;
                ret.Message = errmsg;
                return ret;
            }
            if (!base.CheckDepartment(billInfo.BillCode, billInfo.DID, db, out errmsg))
            {
                ret.Issuccess = false;
                ret.Message = errmsg;
                return ret;
            }
            if (!base.CheckAuditStutas(billInfo.BillCode, billInfo.IfAudit, out errmsg))
            {
                ret.Issuccess = false;
                ret.Message = errmsg;
                return ret;
            }
            #endregion

            // The header checks only gate entry. The returned result comes entirely from Auditing,
            // so a success here means verification passed.
            ret = Auditing(billInfo.BillCode, billInfo.BillNumberID, db);

            return ret;
        }

        /// <summary>
        /// Any exception in loading, mapping or verifying is caught below and reported as a generic
        /// failure prefixed with BillCode. The caller never sees the exception itself.
        /// </summary>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult ret = new AuditResult();
            try
            {
                var loadObjMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto
                {
                    BillNumberID = billNumberID,
                    BillType = TelriDor.Web.Models.BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE
                },
                TelriDor.Web.Models.BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE);
                //单据信息
                var input = IocInstance.Resolve<ISelfMadeBillManager>().LoadBill<SubcontractShareFeeIndexOutPutDto, LoadBillInputDto>(loadObjMapper);

                if (input == null)
                {
                    ret.Issuccess = false;
                    ret.Message = "单据信息存在错误，无法提交审核！";
                    return ret;
                }
                // A loaded bill can still be empty, and a non-positive id is treated the same as a
                // missing bill.
                if (input.BillNumberID <= 0)
                {
                    ret.Issuccess = false;
                    ret.Message = "单据信息存在错误，无法提交审核！";
                    return ret;
                }
                //原因备注
                AuditingReasonParams auditing = new MapperConfiguration(configExpression =>
                {
                    // The totals are summed over Details. For example, rows with ProcessingCosts
                    // 10 and 15 give ProcessingFeeTotalMoney 25, and OtherFee is summed the same
                    // way. This Sum makes a Details of null throw, which then lands in the catch.
                    configExpression.CreateMap<SubcontractShareFeeIndexOutPutDto, AuditingReasonParams>()
                    .ForMember(a => a.ProcessingFeeTotalMoney, opt => opt.MapFrom(src => src.Details.Sum(c => c.ProcessingCosts)))
                    .ForMember(a => a.OtherProcessingFeeTotalMoney, opt => opt.MapFrom(src => src.Details.Sum(c => c.OtherFee)));

                    // Any Details that AutoMapper fills here are replaced at the assignments
                    // further down by the hand-built lists.
                    configExpression.CreateMap<SubcontractShareFeeBillOutPutDto, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(input);

                // 明细行转换
                var details = new List<AuditingReasonDetailsParams>();
                // Fee detail rows carry only their Aid and row index. The row index keeps each
                // converted row tied to its row in the source bill.
                foreach (var mxrow in input.FeeDetails)
                {
                    var x = new AuditingReasonDetailsParams();
                    x.FeeAID = mxrow.Aid;
                    x.__RowIndex = mxrow.__RowIndex;
                    details.Add(x);
                }

                // 源单明细行转换
                var sourceDetails = new List<AuditingReasonDetailsParams>();
                // Source rows carry the originating bill's type, number id and row id plus the
                // product name. An exception from the cast to long ends in the catch like any
                // other error.
                foreach (var row in input.Details)
                {
                    var x = new AuditingReasonDetailsParams();
                    x.FromBillType = row.ReceiveBillType;
                    x.FromBillNumberId = row.ReceiveBillNumberId;
                    x.FromBillId = (long)row.ReceiveBillId;
                    x.Fullname = row.PFullName;
                    x.__RowIndex = row.__RowIndex;
                    sourceDetails.Add(x);
                }

                auditing.Details = details;
                auditing.SourceDetails = sourceDetails;


                // The verification result is returned as-is, whether or not the maker audit below
                // runs.
                var Auditret = base.AuditingVerify(input.BillCode, auditing, db);

                //如果验证通过，那么执行制单审核操作
                if (Auditret.Issuccess && Auditret.AuditType == "WaitAudit")
                {
                    // MakerPass has no return value and no error handling of its own. A throw
                    // inside it is caught by Auditing's catch, which replaces the already
                    // successful verification result with a failure.
                    MakerPass(billNumberID, input);
                }

                return Auditret;
            }
            catch (System.Exception)
            {
                ret.Issuccess = false;
                ret.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return ret;
            }
        }

        /// <summary>
        /// 制单人审核
        /// </summary>
        /// <param name="BillNumberId"></param>
        public void MakerPass(long BillNumberId, SubcontractShareFeeIndexOutPutDto input)
        {
            // The Auditing operation log below is written whatever the maker audit returned. Only
            // the AuditedPass log and the auto-pass attempt depend on result.
            var manager = IocInstance.Resolve<IBillAuditingActionManager>();
            var result = manager.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = TelriDor.Web.Models.BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE,
                Maker = input.Maker
            });

            //记录审核日志
            base.RecordBillOperationLog(
              input.BillNumberID,
              (int)input.BillType,
              input.BillCode,
              input.BillDate,
              0,
              0,
              input.EID,
              input.DID,
              input.Details.Sum(a => a.Fee),
              BillOperationType.Auditing,
              true
              );
            //制单人通过，则记录审核日志
            if (result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
            {
                //记录审核日志
                base.RecordBillOperationLog(
                  input.BillNumberID,
                  (int)input.BillType,
                  input.BillCode,
                  input.BillDate,
                  0,
                  0,
                  input.EID,
                  input.DID,
                  input.Details.Sum(a => a.Fee),
                  BillOperationType.AuditedPass,
                  true
                  );

                //是否自动审核
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    var passInfo = new BillBatchPassInfoDetail();
                    passInfo.BillNumberID = input.BillNumberID;
                    passInfo.BillType = input.BillType;
                    passInfo.BillCode = input.BillCode;
                    passInfo.BillDate = System.Convert.ToDateTime(input.BillDate);
                    passInfo.BillTime = input.BillTime;
                    passInfo.DealBID = 0;
                    passInfo.BID = 0;
                    passInfo.DID = input.DID;
                    passInfo.EID = input.EID;
                    // The pass amount is the sum of Fee over Details, the same total used in every
                    // log call here. For example, fees of 100 and 50 give 150.
                    passInfo.NTotalMoney = input.Details.Sum(a => a.Fee);


                    // The bill is first packed into a batch item and then passed through the batch
                    // path with zero as the second argument.
                    var packetRet = base.PacketPassBill(passInfo);
                    var passRed = base.BatchPassBill(packetRet, 0);

                    // The AutoPass log is written only when the batch pass reports WithOk. Any
                    // other outcome leaves no log entry and no error here.
                    if (passRed.Result.Type == MsgType.WithOk)
                    {
                        //记录审核日志
                        base.RecordBillOperationLog(
                          input.BillNumberID,
                          (int)input.BillType,
                          input.BillCode,
                          input.BillDate,
                          0,
                          0,
                          input.EID,
                          input.DID,
                          input.Details.Sum(a => a.Fee),
                          BillOperationType.AutoPass,
                          false
                          );
                    }
                }
            }
        }
    }
}
