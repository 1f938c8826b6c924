/*
 * Saves, posts or submits for audit a processing-fee bill input, and loads a stored bill back with
 * its user-defined fields. Save and Pass share one path: validation, optional base-class value
 * handling, PrepareData, mapping to an entity and a call into the domain service. They turn
 * failures into a BillResultOutput instead of throwing. PrepareData fills in totals, the auto
 * comment, the maker id and multi-account data, and it changes the input in place, so callers see
 * the computed values afterwards. Auditing reuses PrepareData, sends the input to the audit
 * provider, logs each step and may call Pass itself when the audit completes and auto-posting is
 * enabled.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeAddBill.Dtos;
using TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Domain;
using Galbenia.Dependency;
using Galbenia;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models.Auditing;


namespace TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeAddBill
{
    /// <summary>
    /// 手工费申请单应用层服务接口实现
    /// </summary>
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class ProcessingFeeAddBillAppService : BillBaseAppService, IProcessingFeeAddBillAppService, ITransientDependency
    {
        #region 相关的属性字段
        /// <summary>
        /// Mapper taken from the base configuration. Save, Pass and LoadBill use it to convert
        /// between DTOs and domain objects, while Auditing builds its own mapper for the audit
        /// parameter types.
        /// </summary>
        private readonly Galbenia.AutoMappers.ICreateMapper mapper;
        /// <summary>
        /// 领域层业务对象
        /// </summary>
        public IProcessingFeeAddBillDomainService ProcessingFeeAddBillDomainService { get; }
        /// <summary>
        /// 业务系统计算类
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// Built once per instance in the constructor. Auditing uses it to copy user-defined header
        /// and detail values onto the audit parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;
        #endregion


        #region 构造函数

        /// <summary>
        /// Runs after the base constructor, which supplies Configuration, IocManager, Logger,
        /// defineManager and session. Each dependency is resolved once here and kept for the life
        /// of this transient instance.
        /// </summary>
        public ProcessingFeeAddBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig) 
        {
            mapper = Configuration.Maper;
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            ProcessingFeeAddBillDomainService = IocManager.Resolve<IProcessingFeeAddBillDomainService>();
            billAppUtils = new BillAppUtils(this.Logger, this.defineManager, Configuration.DBFactory, session);
        }
        #endregion
        #region 核心功能的方法

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input">输入参数</param>
        /// <returns>单据处理结果</returns>
        public BillResultOutput Save(ProcessingFeeAddBillInput input)
        {
            //业务系统处理 ValidationExtension.IsValid
            if (!input.IsValid)
            {
                // Invalid input is returned as its own result before totals are touched or the
                // domain service is called.
                return input.AsResult();
            }

            try
            {
                //基类的赋值方法
                ValueHandler?.HandleObject(input);
                // Overwrites totals, comment, maker and multi-account data on the input before
                // mapping, so the entity carries the computed values. It reads Details[0], so the
                // input needs at least one detail line, and any exception here is handled by the
                // catch blocks below.
                PrepareData(input);

                var entity = mapper.Map<ProcessingFeeAddBillEntity>(input);
                // A null result counts as failure and is logged with the bill code. A non-null
                // result is wrapped unchanged, whether it reports success or a business error.
                BillHandleResult result = ProcessingFeeAddBillDomainService.Save(entity);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException e)
            {
                // Domain rule failures arrive as BillHandleResultException carrying a ready
                // result, which is returned as it is.
                Logger.Error(input.BillCode, e);
                return new BillResultOutput(e.HandleResult);
            }
            catch (Exception e)
            {
                // Logger.Error returns an id for the logged exception. When that id is non-empty
                // it is appended to the user message so the user can quote it.
                string configExceptionId = Logger.Error("单据保存异常，billcode：" + input.BillCode, e);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(configExceptionId) ? "异常ID：" + configExceptionId : string.Empty));
            }
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="input">输入参数</param>
        /// <returns>单据处理结果</returns>
        public BillResultOutput Pass(ProcessingFeeAddBillInput input)
        {
            //业务系统处理 ValidationExtension.IsValid
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                //基类的赋值方法
                ValueHandler?.HandleObject(input);
                // Same preparation as Save. When Auditing calls this, the input has already been
                // prepared once, and the header sums are not doubled because CaculateMoney resets
                // them to zero first.
                PrepareData(input);

                var entity = mapper.Map<ProcessingFeeAddBillEntity>(input);
                var result = ProcessingFeeAddBillDomainService.Pass(entity);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch (BillHandleResultException e)
            {
                Logger.Error(input.BillCode, e);
                return new BillResultOutput(e.HandleResult);
            }
            catch (Exception e)
            {
                string configExceptionId = Logger.Error("单据过账异常，billcode：" + input.BillCode, e);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(configExceptionId) ? "异常ID：" + configExceptionId : string.Empty));
            }
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public ProcessingFeeAddBillOutput LoadBill(long billNumberID)
        {
            // The detail list is taken from the mapped output, so the binding below fills
            // user-defined values into the same objects that are returned.
            var bill = ProcessingFeeAddBillDomainService.LoadBill(billNumberID);
            ProcessingFeeAddBillOutput returnBill = mapper.Map<ProcessingFeeAddBillOutput>(bill);
            List<AddebtBillDetailOutput> list = returnBill.Details;

            var billDataProvider = new QueryBillUserDefineDataProvider();
            // 自定义头信息
            using (IocManager.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                // Header user-defined fields are bound inside a DB context that is created from
                // the factory and disposed when the block ends. The index is built from the loaded
                // bill's ids, with KId set to 0.
                QueryBillSelectorIndexDto selectorIndexDto = new QueryBillSelectorIndexDto()
                {
                    BId = returnBill.BID,
                    BillNumberId = returnBill.BillNumberID,
                    BillType = returnBill.BillType,
                    DealBId = returnBill.DealBID,
                    DId = returnBill.DID,
                    EId = returnBill.EID,
                    KId = 0
                };
                billDataProvider.UserDefineIndexDataBind<ProcessingFeeAddBillOutput>(selectorIndexDto, returnBill, args => new ConfigMoudleEntity { ConfigModuleID = "64", DetailPart = 0 });
            }

            QueryBillUserDefineDetailsDto detailsDto = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = returnBill.BillNumberID,
                BillType = returnBill.BillType
            };

            // Detail user-defined data is read once for the whole bill and then applied to each
            // detail line, rather than queried per line.
            var getDetails = billDataProvider.GetDetailsData(detailsDto);
            if (list.Count > 0)
            {
                list.ForEach(item =>
                {
                    billDataProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                });
            }
            return returnBill;
        }

        /// <summary>
        /// 计算保存单据的所有金额
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(ProcessingFeeAddBillInput input)
        {
            //处理金额  
            CaculateMoney(input);

            //自动生成摘要
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.NTotalMoney, input.CFullName, input.EFullName);
            // Runs after CaculateMoney and AutoCreateComment. That order matters: the generated
            // comment embeds NTotalMoney, which CaculateMoney has just recomputed.
            DealChecke(input);
            CaculateMultAtype(input);
        }

        /// <summary>
        /// 自动生成摘要
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="FullName">往来单位名称</param>
        /// <param name="nTotalMoney">总金额</param>
        /// <param name="CName">币种名称</param>
        /// <param name="efullname">职员名称</param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string FullName, decimal nTotalMoney, string CName, string efullname)
        {
            //自动添加摘要
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // Example: empty comment, auto-resume on, first detail name A, total 100 and blank
                // currency name give "调账：在【A】等的往来账上亏损100人民币：" followed by the employee name.
                string cn = !string.IsNullOrWhiteSpace(CName) ? CName : "人民币";
                return string.Format("调账：在【{0}】等的往来账上亏损{1}{2}：{3}", FullName, nTotalMoney, cn, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }

            // Reached only when no comment was given and auto-resume is off, so a null comment
            // becomes an empty string.
            return string.Empty;
        }

        /// <summary>
        /// 计算多账户账户数据
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMultAtype(ProcessingFeeAddBillInput input)
        {
            if (input.MultAType != null)
            {
                decimal cashInputMoney = 0;

                // A null currency id or rate is passed as 0. The cash amount returned through the
                // ref argument is not used here; only the converted account list replaces the
                // input's.
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref cashInputMoney);
            }
        }

        /// <summary>
        /// 处理存在checke的业务逻辑
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(ProcessingFeeAddBillInput input)
        {
            // Runs only when a maker name was given. FetchCheckeId fills in an id and a name, and
            // both overwrite the input so the stored maker matches the resolved record.
            if (!string.IsNullOrEmpty(input.makername))
            {
                int makervalue = 0;
                string makervaluename = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.makername, ref makervalue, ref  makervaluename);
                input.Maker = makervalue;
                input.makername = makervaluename;
            }
        }

        /// <summary>
        /// 计算单据的金额问题
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(ProcessingFeeAddBillInput input)
        {
            // Header totals are reset first so each call rebuilds them from the details alone,
            // which keeps repeated PrepareData calls from accumulating.
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.NCompleteTotal = 0;
            foreach (var item in input.Details)
            {
                if (item.Total != null)
                {
                    // Each non-null detail amount is normalised through ToTotal before it is
                    // summed, so the header totals equal the sum of the stored line values.
                    item.Total = Convert.ToDecimal(item.Total).ToTotal();
                }

                if (item.NTotal != null)
                {
                    item.NTotal = Convert.ToDecimal(item.NTotal).ToTotal();
                }

                if (item.NCompleteTotal != null)
                {
                    item.NCompleteTotal = Convert.ToDecimal(item.NCompleteTotal).ToTotal();
                }

                //计算预收款
                input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");

                //合计金额相加 总金额
                input.TotalMoney += (item.Total != null) ? Convert.ToDecimal(item.Total) : 0;

                //合计金额相加 总金额
                input.NTotalMoney += (item.NTotal != null) ? Convert.ToDecimal(item.NTotal) : 0;

                // The header NCompleteTotal is nullable. A detail with a null NCompleteTotal
                // counts as zero, so the other details' settled amounts still add up.
                input.NCompleteTotal = (input.NCompleteTotal ?? 0) + (item.NCompleteTotal ?? 0);

                // For opening (IsIni) bills, each line's settled amount is derived through
                // Currency from its N-prefixed settled amount, the currency id and the rate. The
                // initial settled fields copy the same values.
                if (input.IsIni)
                {
                    item.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, item.NCompleteTotal ?? 0, input.Rate ?? 0, "0");

                    item.IniCompleteTotal = item.CompleteTotal;
                    item.IniNCompleteTotal = item.NCompleteTotal;
                }
            }

            if (input.IsIni)
            {
                // 期初已结本位币
                var pNCompleteTotal = input.NCompleteTotal;

                // Example: with NTotalMoney 100, a settled total of 0 gives style 0 and state 0,
                // 40 gives style 1 and state 1, and 100 gives style 1 and state 2.
                if (pNCompleteTotal == 0)
                {
                    input.SettleStyle = 0;
                    input.SettleState = 0;
                }
                else
                {
                    input.SettleStyle = 1;
                    if (pNCompleteTotal < input.NTotalMoney)
                    {
                        input.SettleState = 1;
                    }
                    else if (pNCompleteTotal == input.NTotalMoney)
                    {
                        input.SettleState = 2;
                    }
                }
            }

            if (input.IsIni)
            {
                // The header settled amount is derived once after the loop from the summed
                // NCompleteTotal, with null counted as 0.
                input.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
            }
        }
        #endregion

        /// <summary>
        /// Unlike Save and Pass, this method has no try/catch and does not check IsValid. It
        /// requires a non-null input whose BillNumberId is positive, meaning the bill was already
        /// saved.
        /// </summary>
        public BillResultOutput Auditing(ProcessingFeeAddBillInput input)
        {
            // 参数校验
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult{ Type = MsgType.WithError, Message = $"数据异常：{nameof(ProcessingFeeAddBillInput)}" });
            }
            if ((input.BillNumberId ?? 0) <= 0)
            {
                return new BillResultOutput(new BillHandleResult { Type = MsgType.WithError, Message = "提交审核的单据必须已经保存" });
            }

            // Recomputes the input so the audit provider sees the same totals, comment and maker
            // that Save would store.
            PrepareData(input);
            // 转换为审核服务的参数类型
            var mapper = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<ProcessingFeeAddBillInput, AuditingReasonParams>();
                configExpression.CreateMap<ProcessingFeeAddBillInputDetail, AuditingReasonDetailsParams>();
            }).CreateMapper();
            var auditingParams = mapper.Map<AuditingReasonParams>(input);
            // User-defined header and detail values are copied onto the audit parameters by
            // billAppUtils after the mapping.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditingParams.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditingParams.UserDefineDetail);
            var auditingProvider = IocManager.Resolve<IBillAuditingProvider>();
            AuditingVerifyResult auditingVerifyResult = auditingProvider.SaveAuditingVerify(auditingParams);
            // When the audit check reports an error, the method stops here with an Error-state
            // result, before any operation log or maker audit is written.
            if (auditingVerifyResult.Result(AuditingResult.Error))
            {
                // 保存为草稿
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = auditingParams.BillNumberId,
                    State = BillHandleState.Error,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{auditingVerifyResult.Msg}",
                    Type = MsgType.WithError
                });
            }

            // 记录提交日志
            this.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, Web.Logger.BillOperationLog.BillOperationType.Auditing, true);

            // 提交后置处理：设置单据为已提交状态。
            var actionManager = IocManager.Resolve<IBillAuditingActionManager>();
            // Runs whenever the check did not report an error, including when it reports that no
            // audit conditions match.
            MakerAuditResult makerAuditResult = actionManager.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberId ?? 0,
                BillType = input.BillType,
                Maker = input.Maker ?? 0
            });

            if (auditingVerifyResult.IsSuccess() && makerAuditResult.IsSuccess())
            {
                // The audited-pass log is written only when both steps succeed and the maker audit
                // reports AuditedPass. Every other outcome falls through to the summary message
                // below.
                if (makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
                {
                    // 审核后置处理：审核完成，标记已审核状态。
                    RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, Web.Logger.BillOperationLog.BillOperationType.AuditedPass, true);

                    //单据审核完成以后，如果设置由系统单据自动过账 
                    if (!(input.Draft) && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS) //提交审核时如果保存为草稿的单据不会自动过账
                    {
                        // Pass repeats validation and PrepareData. Its result is returned with the
                        // audit status and bill id set on it whether posting succeeded or not, and
                        // the AutoPass log is written only when posting succeeded.
                        var passResult = Pass(input);
                        if (passResult.Result.Type == MsgType.WithOk)
                        {
                            RecordBillOperationLog(input.BillNumberId ?? passResult.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, Web.Logger.BillOperationLog.BillOperationType.AutoPass, false);
                        }

                        passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                        passResult.Result.BillNumberid = input.BillNumberId ?? 0;
                        return passResult;
                    }
                }
            }

            // NotMatchConditions takes priority. Otherwise a non-draft bill that succeeded both
            // steps with AuditedPass reports completion; this branch is reached only when
            // auto-posting did not already return above. Every other case reports submission.
            string strResultMsg = auditingVerifyResult.Result(AuditingResult.NotMatchConditions) ? "\n 单据无需审核！" : ((!(input.Draft) && auditingVerifyResult.IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass) ? "\n 单据审核完成！" : "\n 单据已经提交审核！");

            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = auditingParams.BillNumberId, 
                State = BillHandleState.Success,
                MetaData = auditingVerifyResult.Msg, 
                Message = $"编号为：{input.BillCode}的单据保存成功！" + strResultMsg, 
                Type = MsgType.WithOk
            });
        }
    }
}
