/*
 * Handles member-card top-up bills at the application layer: saving, posting, loading and
 * submitting them for audit. Save, Pass and Auditing all run PrepareData, which rewrites the input
 * in place (currency list, maker id, totals, comment, alert days). Save and Pass then map the
 * input onto VipAddMoneyBillEntity for the domain service and turn its failures and exceptions
 * into a BillResultOutput. Auditing expects a bill that is already saved and runs the audit verify
 * and the maker audit, recording operation logs along the way. When the audit passes and automatic
 * posting is enabled, it calls Pass itself.
 */
using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill.Dtos;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Domain;
using Galbenia;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.BillPublicService.AppServices;
namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class VipAddMoneyBillAppService :  BillBaseAppService, IVipAddMoneyBillAppService
    {
        public IVipAddMoneyBillDomainService VipAddMoneyBillDomainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }

        private readonly ICreateMapper mapper;
        
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// Resolves the domain service and the calculator from the inherited IocManager, and takes
        /// the mapper from the inherited Configuration.
        /// </summary>
        public VipAddMoneyBillAppService(IBillAppConfiguration billAppConfig):base(billAppConfig)
        {
            VipAddMoneyBillDomainService = this.IocManager.Resolve<IVipAddMoneyBillDomainService>();
            PublicAppCaculator = this.IocManager.Resolve<IPublicAppCaculator>();
            mapper = Configuration.Maper;
            this.billAppUtils = new BillAppUtils(this.Logger, defineManager, this.Configuration.DBFactory, session);
        }


        /// <summary>
        /// Returns the validation result unchanged when the input is invalid; otherwise it prepares
        /// and maps the input, saves it, and wraps the domain result.
        /// </summary>
        public BillResultOutput Save(VipAddMoneyBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                // ValueHandler is optional; when present, it works on the input before
                // PrepareData, so its changes feed into the computed totals and comment.
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);
                PrepareData(input);


                // Mapping happens after PrepareData, so the entity gets the rewritten totals,
                // maker and comment instead of the raw request values.
                var vipAddMoneyBillEntity = mapper.Map<VipAddMoneyBillEntity>(input, new MapperconfigExpression(ex => ex.CreateAutoAttributeMaps(typeof(VipAddMoneyBillInput))));

                BillHandleResult bh = this.VipAddMoneyBillDomainService.Save(vipAddMoneyBillEntity);
                // A null domain result is treated as a failure: it is logged with the bill code
                // and answered with a generic save-failed message.
                if (bh != null)
                {
                    return new BillResultOutput(bh);
                }
                else
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");

                }
            }
            catch (BillHandleResultException exbh)
            {
                this.Logger.Error(input.BillCode, exbh);
                return new BillResultOutput(exbh.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns a log id; when that id is non-empty it is appended to the
                // message so the user can quote it, otherwise only the generic text is shown.
                string logid = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(logid) ? "异常ID：" + logid : string.Empty));

            }
        }

        /// <summary>
        /// Follows the same flow as Save but hands the entity to the domain service's Pass;
        /// Auditing also calls this for automatic posting, so the input then goes through
        /// validation and preparation a second time.
        /// </summary>
        public BillResultOutput Pass(VipAddMoneyBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();
            try
            {

                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);
               PrepareData(input);
                var vipAddMoneyBillEntity = mapper.Map<VipAddMoneyBillEntity>(input, new MapperconfigExpression(ex => ex.CreateAutoAttributeMaps(typeof(VipAddMoneyBillInput))));
                BillHandleResult bh = this.VipAddMoneyBillDomainService.Pass(vipAddMoneyBillEntity);
                if (bh != null)
                {
                    return new BillResultOutput(bh);
                }
                else
                {
                    this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch (BillHandleResultException exbh)
            {
                this.Logger.Error(input.BillCode, exbh);
                return new BillResultOutput(exbh.HandleResult);

            }
            catch (Exception ex)
            {
                string logid = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(logid) ? "异常ID：" + logid : string.Empty));

            }
        }


        /// <summary>
        /// Has no validation or error handling: whatever the domain service returns for the id is
        /// mapped straight to the output DTO.
        /// </summary>
        public VipAddMoneyBillOutput LoadBill(long billNumberID)
        {
            
            VipAddMoneyBillOutputEntity vipAddMoneyBillEntity = VipAddMoneyBillDomainService.LoadBill(billNumberID);
            return mapper.Map<VipAddMoneyBillOutput>(vipAddMoneyBillEntity, new MapperconfigExpression(ex => ex.CreateAutoAttributeMaps(typeof(VipAddMoneyBillOutput))));
        }
        
        /// <summary>
        /// Order matters: CaculateMoney must run before the comment is built, because the comment
        /// quotes TotalMoney, which is only set from nTotalMoney there; for example, a null
        /// nTotalMoney gives TotalMoney 0 and a comment stating 0.
        /// </summary>
        private void PrepareData(VipAddMoneyBillInput input)
        {
            CaculateMultAtype(input);
            //单据制单人信息
            DealChecke(input);

            CaculateMoney(input);
            input.Comment = AutoCreateComment(input.Comment, input.VipCardCode.ToString(), input.TotalMoney.ToString(), input.EFullName);

            OtherPrepare(input);
        }


        /// <summary>
        /// Has three outcomes: an empty comment with the automatic summary setting on yields
        /// generated text naming the employee, card code and amount; a non-empty comment is
        /// returned unchanged; an empty comment with the setting off yields string.Empty, so a null
        /// comment becomes empty.
        /// </summary>
        private string AutoCreateComment(string comment,string vipcardcode,string TotalMoney,string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("【{0}】为【{1}】的会员卡充值 充值金额为{2}元：{3}", efullname, vipcardcode, TotalMoney, efullname);
            }
            else
                if (!string.IsNullOrEmpty(comment))
                return comment; 
            return string.Empty; 
        }



        /// <summary>
        /// Fills the currency list only when none was sent and AID is set and non-zero.
        /// ConvertAtype gets a rate of 1.00 and reports the converted total through totaltotal,
        /// which becomes TotalInMoney. With AID null or 0, the list is left as it came.
        /// </summary>
        private void CaculateMultAtype(VipAddMoneyBillInput input)
        {
            //处理币种
            if ((input.MultAType == null || input.MultAType.Count == 0) && input.AID != null && input.AID != 0)
            {
                decimal totaltotal = 0m;
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.AID ?? 0, 1.00m, ref totaltotal);
                input.TotalInMoney = totaltotal;
            }
        }

        /// <summary>
        /// Resolves the maker by name: makerid and makername start at 0 and empty, and both are
        /// written back to the input whenever MakerName is non-empty; an empty MakerName leaves
        /// Maker untouched.
        /// </summary>
        private void DealChecke(VipAddMoneyBillInput input)
        {
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int makerid = 0;
                string makername = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref makerid, ref makername);
                input.Maker = makerid;
                input.MakerName = makername;
            }

        }



        /// <summary>
        /// Each n-prefixed amount that has a value is normalised with ToTotal and then copied to
        /// its plain counterpart; a null n-amount stays null and sets the plain field to 0, so the
        /// plain totals are never null after this step.
        /// </summary>
        private void CaculateMoney(VipAddMoneyBillInput input)
        {
            if (input.nTotalMoney.HasValue)
                input.nTotalMoney = Convert.ToDecimal(input.nTotalMoney).ToTotal();
            if (input.nTotalInMoney.HasValue)
                input.nTotalInMoney = Convert.ToDecimal(input.nTotalInMoney).ToTotal();
            if (input.nPreferenceMoney.HasValue)
                input.nPreferenceMoney = Convert.ToDecimal(input.nPreferenceMoney).ToTotal();


            input.TotalMoney = input.nTotalMoney.HasValue ? Convert.ToDecimal(input.nTotalMoney) : 0;
            input.TotalInMoney = input.nTotalInMoney.HasValue ? Convert.ToDecimal(input.nTotalInMoney) : 0;
            input.PreferenceMoney = input.nPreferenceMoney.HasValue ? Convert.ToDecimal(input.nPreferenceMoney) : 0;
        }
        private void OtherPrepare(VipAddMoneyBillInput input)
        {
            // For example, a null AlertDay becomes 9999, while 30 stays 30.
            input.AlertDay = !input.AlertDay.HasValue ? 9999 : input.AlertDay;
        }


        /// <summary>
        /// Unlike Save and Pass, this method does not check IsValid and has no try/catch, so
        /// exceptions from preparation or from the auditing services reach the caller.
        /// </summary>
        public BillResultOutput Auditing(VipAddMoneyBillInput input)
        {
            if (input == null)
                return new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = string.Format("数据异常：{0}", nameof(VipAddMoneyBillInput)) });

            // Rejects null or non-positive ids, because the audit works on a bill that has already
            // been saved.
            if (input.BillNumberId == null || input.BillNumberId <= 0)
                return new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = "提交审核的单据必须已经保存" });
            // Preparation runs here so that Maker is resolved from MakerName before it goes to the
            // maker audit, and so that the totals used in the logs are normalised.
            PrepareData(input);
            // The audit parameters carry no detail lines and a discount of 0; null ids are sent as
            // 0.
            AuditingReasonParams auditingReason = new AuditingReasonParams()
            {
                BID = input.BID ?? 0,
                BillNumberId = input.BillNumberId ?? 0,
                BillType = input.BillType,
                DealBID = input.DealBID ?? 0,
                Details = new List<AuditingReasonDetailsParams>(),//审核日志明细
                DID = input.DID ?? 0,
                DiscountMoney = 0


            };
            AuditingVerifyResult auditingResult = this.IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(auditingReason);
            // A verify error returns here: the bill stays a draft
            if (auditingResult.Result(AuditingResult.Error))
                return new BillResultOutput(new BillHandleResult() { BillNumberid = auditingReason.BillNumberId, State = BillHandleState.Error, Type = MsgType.WithError, Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditingResult.Msg) });

          

            // Reached only when the verify step did not report an error; the bill is logged as a
            // saved draft before the maker audit runs.
            this.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.nTotalMoney ?? 0, BillOperationType.保存草稿, true);

            IBillAuditingActionManager IBill = this.IocManager.Resolve<IBillAuditingActionManager>();
            AuditingWayOfMakerParams Way = new AuditingWayOfMakerParams();
            Way.BillNumberID = input.BillNumberId ?? 0;
            Way.BillType = input.BillType;
            Way.Maker = input.Maker ?? 0;

            // Asks whether the maker's own audit approves the bill; its success and IfAudit status
            // decide both automatic posting and the final message.
            MakerAuditResult auditedmake = IBill.MakerAudit(Way);

            if (auditingResult.IsSuccess() && auditedmake.IsSuccess() && auditedmake.IfAudit == IfAuditStatus.AuditedPass)
            {
                this.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.nTotalMoney ?? 0, BillOperationType.AuditedPass, true);
                //提交审核 并且设置了自动过账

                if (input.Draft == false && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    BillResultOutput passResult = this.Pass(input);
                    // A failed post is logged as an unsuccessful AutoPass, but the result still
                    // goes back with AuditedPass status and the bill id, so the caller sees the
                    // pass failure through the result type.
                    if (passResult.Result.Type != MsgType.WithOk)
                    {
                        this.RecordBillOperationLog(input.BillNumberId ?? passResult.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.nTotalMoney ?? 0, BillOperationType.AutoPass, false);
                    }
                    passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    passResult.Result.BillNumberid = input.BillNumberId ?? 0;
                    return passResult;
                }
            }


            // When the audit verify reports NotSet, the message says no audit is needed. A fully
            // approved non-draft bill reaches this point only when the auto-pass setting is off,
            // giving the audit-complete text. Any other case, including an approved draft, says
            // the bill has been submitted for audit.
            string strmessage = (auditingResult.Result(AuditingResult.NotSet)) ? "\n 单据无需审核！" :
                (!input.Draft && auditingResult.IsSuccess() && auditedmake.IsSuccess() && auditedmake.IfAudit == IfAuditStatus.AuditedPass) ?
                    "\n 单据审核完成！" : "\n 单据已经提交审核！";
            // Always reported as a success, with the verify message in MetaData, since verify
            // errors have already returned earlier.
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = auditingReason.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = auditingResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + strmessage
            });
        }
    }
}
