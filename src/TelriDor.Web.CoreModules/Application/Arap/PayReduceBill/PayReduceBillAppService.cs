/*
 * Saves, posts, loads and audits reduce bills by turning a validated PayReduceBillInput into a
 * PayReduceBillEntity for the domain service. Save and Pass share one pipeline: check IsValid, run
 * ValueHandler, then PrepareData, which recomputes totals, fills an automatic comment, resolves
 * the maker and converts the multi-item rows. Only after that is the input mapped and handed to
 * the domain service. A null result or any exception becomes a failure result instead of being
 * thrown. LoadBill maps the stored bill and attaches header and line user-defined values. Auditing
 * prepares the same data, records the audit reason and operation logs, and may post the bill
 * through Pass.
 */
using System;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Arap.PayReduceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.PayReduceBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.BillPublicService.UserDefine;
using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.BillPublicService.Auditing;
using AutoMapper;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.CoreModules.Application.Arap.PayReduceBill
{
    /// <summary>
    /// 减免单据应用层
    /// </summary>
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class PayReduceBillAppService : BillBaseAppService, IPayReduceBillAppService, ITransientDependency
    {
        /// <summary>
        /// Taken from Configuration.Maper; it maps the input to PayReduceBillEntity and the domain
        /// output to PayReduceBillOutput.
        /// </summary>
        private readonly ICreateMapper mapper;
        /// <summary>
        /// 单据公共逻辑应用工具类
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// All collaborators are resolved once here, and every method uses these instances, so a
        /// failed resolve makes the constructor throw.
        /// </summary>
        public PayReduceBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            mapper = Configuration.Maper;
            PayReduceBillDomainService = IocManager.Resolve<IPayReduceBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            // Built from the base class's logger, defineManager, DB factory and session. Auditing
            // uses it to copy user-defined values into the audit parameters.
            billAppUtils = new BillAppUtils(Logger, defineManager,Configuration.DBFactory, session);
        }

        public IPayReduceBillDomainService PayReduceBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }

        public BillResultOutput Save(PayReduceBillInput input)
        {
            // This check sits outside the try block, so an invalid input returns its own result
            // and never reaches ValueHandler or the domain service.
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                // When ValueHandler is null, the null-conditional call skips this step.
                ValueHandler?.HandleObject(input);
                // Must run before mapping so the entity receives the recomputed totals, comment,
                // maker and multi-item rows. A null or empty Details throws here and is reported
                // by the generic catch.
                PrepareData(input);
                var entity = mapper.Map<PayReduceBillEntity>(input);
                var result = PayReduceBillDomainService.Save(entity);
                // A null from the domain service means failure without detail. It is logged with
                // the bill code and reported as a plain failure.
                if (result != null)
                    return new BillResultOutput(result);

                Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException ex)
            {
                // This exception carries a prepared result, which is returned unchanged so the
                // caller sees the domain's own message.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an id. When that id is non-empty it is appended to the
                // message so the reply can be matched to the log entry.
                var ticket = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (string.IsNullOrEmpty(ticket) ? string.Empty : "异常ID：" + ticket));
            }
        }

        /// <summary>
        /// Follows Save step for step but calls the domain Pass. Auditing also calls it with an
        /// input that has already been through PrepareData once.
        /// </summary>
        public BillResultOutput Pass(PayReduceBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                ValueHandler?.HandleObject(input);
                PrepareData(input);
                var entity = mapper.Map<PayReduceBillEntity>(input);
                var result = PayReduceBillDomainService.Pass(entity);
                if (result != null)
                    return new BillResultOutput(result);

                Logger.Error("单据过账失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var ticket = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (string.IsNullOrEmpty(ticket) ? string.Empty : "异常ID：" + ticket));
            }
        }

        public PayReduceBillOutput LoadBill(long billNumberID)
        {
            // Bill data is loaded and mapped first; user-defined values are then bound onto the
            // mapped DTO, both for the header and for each line.
            PayReduceBillOutputEntity output = PayReduceBillDomainService.LoadBill(billNumberID);

            var outputDto = mapper.Map<PayReduceBillOutput>(output);

            /**********绑定自定义信息**********/
            List<AddebtBillDetailOutput> detaillist = outputDto.Details;

            var billPublicDefine = new QueryBillUserDefineDataProvider();
            // The header binding runs inside a context created from IDbContextFactory and disposed
            // when the block ends. The line query after it runs outside that context.
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                var pambll = new QueryBillSelectorIndexDto();
                pambll.BId = outputDto.BID;
                pambll.BillNumberId = outputDto.BillNumberID;
                pambll.BillType = outputDto.BillType;
                pambll.DealBId = outputDto.DealBID;
                pambll.DId = outputDto.DID;
                pambll.EId = outputDto.EID;
                // KId is always 0 here; the other selector keys come from the loaded bill.
                pambll.KId = 0;

                billPublicDefine.UserDefineIndexDataBind(pambll, outputDto);
            }
            //进入表体自定义查询的方法
            var pamDetail = new QueryBillUserDefineDetailsDto();
            pamDetail.BillNumberId = outputDto.BillNumberID;
            pamDetail.BillType = outputDto.BillType;
            // Line user-defined data is fetched once for the whole bill, and each detail line is
            // then bound from that same set.
            var getDetails = billPublicDefine.GetDetailsData(pamDetail);
            // Details must be non-null at this point. An empty list simply skips the binding.
            if (detaillist.Count > 0)
            {
                detaillist.ForEach(item =>
                {
                    billPublicDefine.SetUserDefineDetailsDataBinder(getDetails, item);
                });
            }
            /***********end自定义***************/
            return outputDto;
        }

        /// <summary>
        /// 数据处理
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(PayReduceBillInput input)
        {
            //计算金额
            CaculateMoney(input);
            // Uses the first line's FullName and the freshly summed NTotalMoney, so it must follow
            // CaculateMoney and needs at least one detail line.
            input.Comment = AutoCreateComment(input.Comment,input.Details[0].FullName, input.NTotalMoney, input.CFullName, input.EFullName);//备注自动生成
            // Replaces Maker and makername with the id and name that FetchCheckeId returns.
            DealChecke(input);
            CaculateMultAtype(input);
        }

        //自动生成备注：针对没有备注的情况
        private string AutoCreateComment(string comment, string FullName, decimal nTotalMoney, string CName, string efullname)
        {
            // There are three outcomes. An empty comment with AutoCreateResume on becomes a
            // generated summary, a supplied comment is kept, and an empty comment with the setting
            // off becomes string.Empty, so null is never returned.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)//备注自动生成开关开启时 && 备注为空时
            {
                string cname = string.IsNullOrWhiteSpace(CName) ? "人民币" : CName;
                // Example: FullName "X", nTotalMoney 12.50, a blank currency name and handler "Y"
                // give "调账：在【X】等的往来账上盈利12.50人民币：Y".
                return
                    string.Format("调账：在【{0}】等的往来账上盈利{1}{2}：{3}", FullName, nTotalMoney, cname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 计算多专项核算
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMultAtype(PayReduceBillInput input)
        {
            if (input.MultAType != null)
            {
                decimal a1fee = 0;
                // A null MultAType is left as it is. Otherwise ConvertAtype receives CID and Rate,
                // each replaced by 0 when null.
                input.MultAType =
                    PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref a1fee);
            }
        }

        /// <summary>
        /// 获取制单人
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(PayReduceBillInput input)
        {
            // An empty maker name leaves Maker untouched.
            if (!string.IsNullOrEmpty(input.makername))
            {
                int id = 0;
                string name = string.Empty;
                // id and name start as 0 and empty and receive their values through ref. Both then
                // overwrite the input fields, so whatever FetchCheckeId leaves in them is stored.
                PublicAppCaculator.FetchCheckeId(input.makername, ref id, ref name);
                input.Maker = id;
                input.makername = name;
            }
        }

        /// <summary>
        /// 计算金额
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(PayReduceBillInput input)
        {
            // The totals are reset before summing, so running PrepareData twice on the same input,
            // as Auditing followed by Pass does, does not double them.
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.NCompleteTotal = 0;
            foreach (var v in input.Details)
            {
                // Each line amount is normalised with ToTotal before it is added, so the header
                // totals equal the sum of the normalised line values.
                if (v.Total != null)
                    v.Total = Convert.ToDecimal(v.Total).ToTotal();
                if (v.NTotal != null)
                    v.NTotal = Convert.ToDecimal(v.NTotal).ToTotal();
                if(v.NCompleteTotal!=null)
                    v.NCompleteTotal = Convert.ToDecimal(v.NCompleteTotal).ToTotal();
                //金额=本币金额
                input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
                // The PreferenceMoney assignment above repeats for every line and derives the
                // original-currency discount from NPreferenceMoney. With no lines, the caller's
                // PreferenceMoney is kept. A null Total adds 0, because Convert.ToDecimal receives
                // null and returns 0.
                input.TotalMoney += v.Total.ToString() == null ? 0M : Convert.ToDecimal(v.Total);
                input.NTotalMoney += v.NTotal.ToString() == null ? 0M : Convert.ToDecimal(v.NTotal);
                input.NCompleteTotal = input.NCompleteTotal + (v.NCompleteTotal ?? 0);
                // For year-opening bills, each line's original-currency completed amount is
                // converted from its base-currency amount, and the opening fields copy both
                // values.
                if (input.IsIni)
                {
                    v.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, v.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
                    v.IniCompleteTotal = v.CompleteTotal;
                    v.IniNCompleteTotal = v.NCompleteTotal;
                }
            }
            // Example with NTotalMoney 100: NCompleteTotal 0 gives SettleStyle 0 and SettleState
            // 0; 40 gives style 1 and state 1; 100 gives style 1 and state 2. A completed amount
            // above 100 sets style 1 and leaves SettleState as supplied.
            if (input.IsIni)
            {
                //计算结算状态
                if (input.NCompleteTotal == 0)
                {
                    input.SettleStyle = 0;
                    input.SettleState = 0;
                }
                else
                {
                    input.SettleStyle = 1;
                    if (input.NCompleteTotal < input.NTotalMoney) input.SettleState = 1;
                    else if (input.NCompleteTotal == input.NTotalMoney) input.SettleState = 2;
                }


            }
            if (input.IsIni)
            {
                // The header CompleteTotal is converted once from the summed base-currency amount
                // rather than added up from the line values.
                input.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
            }
        }


        /// <summary>
        /// Records audit reasons for a bill that is already saved, writes operation logs and may
        /// post the bill at once. Exceptions thrown here propagate to the caller; only the nested
        /// Pass call catches its own.
        /// </summary>
        public BillResultOutput Auditing(PayReduceBillInput input)
        {
            if (input == null)
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "PayReduceBillInput")
                });

            // A null, zero or negative BillNumberId is refused before any data is prepared.
            if ((input.BillNumberId ?? 0) <= 0)
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });

            // Runs here so the audit parameters carry the recomputed totals, comment and maker.
            PrepareData(input);

            //调用审核处理的AppService

            MapperConfiguration mcfg = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<PayReduceBillInput, AuditingReasonParams>();
                configExpression.CreateMap<PayReduceBillInputDetail, AuditingReasonDetailsParams>();
            });
            // A mapper is built on every call just for this copy. Input and detail properties are
            // matched by name onto the audit parameter types.
            var billAuditParam = mcfg.CreateMapper().Map<AuditingReasonParams>(input);
            // User-defined values are copied separately, after mapping, into the audit parameter's
            // own UserDefineIndex and UserDefineDetail.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, billAuditParam.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, billAuditParam.UserDefineDetail);

            //记录审批理由
            var auditingReasonResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(billAuditParam);
            // An Error result stops the audit here with a message saying the bill stayed a draft,
            // and no operation log is written.
            if (auditingReasonResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = billAuditParam.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode,
                        auditingReasonResult.Msg)
                });
            }

            // Logged as an audit submission once the reasons have been saved without error.
            RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate,
                input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0,
                input.NTotalMoney, BillOperationType.Auditing, true);

            //审核方式=制单人时，制单审核
            IBillAuditingActionManager billAuditingAction = IocManager.Resolve<IBillAuditingActionManager>();
            var auditWayOfMaker = billAuditingAction.MakerAudit(new AuditingWayOfMakerParams
            { BillNumberID = input.BillNumberId ?? 0, BillType = input.BillType, Maker = input.Maker ?? 0 });
            // Only a successful reason save together with a maker audit that returns AuditedPass
            // leads to the passed log and a possible auto-post.
            if (auditingReasonResult.IsSuccess() && auditWayOfMaker.IsSuccess() &&
                auditWayOfMaker.IfAudit == IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate,
                    input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0,
                    input.NTotalMoney, BillOperationType.AuditedPass, true);
                //无需审核，则执行同步单据保存和过账
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Auto-post needs a non-draft bill and LIMIT_AUDIT_BILL_AUTO_PASS. Pass runs
                    // PrepareData again on the same input.
                    var passResult = this.Pass(input);
                    // The auto-pass log is written only when Pass reports WithOk.
                    if (passResult.Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(input.BillNumberId ?? passResult.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate,
                          input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0,
                          input.NTotalMoney, BillOperationType.AutoPass, false);
                    }
                    // The pass result is returned even when posting failed, always stamped
                    // AuditedPass and given the input's BillNumberId.
                    passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    passResult.Result.BillNumberid = input.BillNumberId ?? 0;
                    return passResult;
                }
                
            }

            // NotMatchConditions gives the no-audit-needed text, and a passed maker audit on a
            // non-draft bill gives the audit-completed text. Anything else gives the submitted
            // text.
            var resultMsg = auditingReasonResult.Result(AuditingResult.NotMatchConditions)
                ? "\n 单据无需审核！"
                : (!input.Draft && auditingReasonResult.IsSuccess() && auditWayOfMaker.IsSuccess() && auditWayOfMaker.IfAudit == IfAuditStatus.AuditedPass
                    ? "\n 单据审核完成！"
                    : "\n 单据已经提交审核！");
            // Reached whenever auto-post did not run. The result is always a success here, with
            // the audit provider's message in MetaData.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = billAuditParam.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = auditingReasonResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + resultMsg
            });
        }
    }
}
