/*
 * Saves, posts and loads one bill type and submits saved bills for auditing. Save, Pass and
 * Auditing each run PrepareData first, which rewrites totals, settlement state, summary, maker and
 * currency data on the input in place before it is mapped or checked. Save and Pass map the
 * prepared input to a domain entity and hand it to the domain service. Both turn domain failures
 * and exceptions into BillResultOutput values, while LoadBill and Auditing catch nothing. Auditing
 * builds its own mapper for the auditing parameters and writes operation-log entries. When the
 * maker audit passes and automatic posting is enabled, it calls Pass itself on the same input.
 */
using System;
using Castle.Core;
using Galbenia.Dependency;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeReduceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeReduceBill
{
    using System;
    using System.Collections.Generic;
    using AutoMapper;
    using TelriDor.DbConnection;
    using TelriDor.Web.BillPublicService.UserDefine;
    using TelriDor.Web.Config;
    using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
    using TelriDor.Web.Logger.BillOperationLog;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Auditing;

    /// <summary>
    /// 杂项赔付单appservice
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class ProcessingFeeReduceBillAppService : BillBaseAppService, IProcessingFeeReduceBillAppService, ITransientDependency
    {
        /// <summary>
        /// Shared mapper taken from the configuration in the constructor; Save, Pass and LoadBill
        /// use it, while Auditing builds a separate one for the auditing parameter types.
        /// </summary>
        private readonly ICreateMapper mapper;
        #region 依赖注入

        /// <summary>
        /// 依赖注入 服务接口
        /// </summary>
        public IProcessingFeeReduceBillDomainService ProcessingFeeReduceBillDomainService { get; private set; }

        /// <summary>
        /// 获取或设置 公共计算方法接口
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; private set; }

        #endregion
        #region 公共业务处理类
        /// <summary>
        /// 单据统一应用操作
        /// </summary>
        protected BillAppUtils billAppUtils;
        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingFeeReduceBillAppService"/> class
        /// 构造函数
        /// </summary>
        public ProcessingFeeReduceBillAppService(IBillAppConfiguration billAppConfig)
            : base(billAppConfig)
        {
            // The base constructor runs before this body, so members it sets up (Configuration,
            // IocManager, Logger, defineManager, session) can be used here to resolve services and
            // build BillAppUtils.
            this.mapper = Configuration.Maper;
            this.PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            this.ProcessingFeeReduceBillDomainService = IocManager.Resolve<IProcessingFeeReduceBillDomainService>();

            this.billAppUtils = new BillAppUtils(this.Logger, this.defineManager, Configuration.DBFactory, this.session);
        }

        #region 单据的操作

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input">杂项赔付单输出dto</param>
        /// <returns>操作结果</returns>
        public BillResultOutput Save(ProcessingFeeReduceBillInput input)
        {
            // Invalid input returns its own validation result before any preparation or mapping,
            // so nothing reaches the domain service.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                // Runs before PrepareData, so any summary the handler puts on the input is kept by
                // AutoCreateComment instead of being generated.
                if (ValueHandler != null)
                    //对输入参数，表头的日期、单据号、备注，如果没有手工制定，按照单据参数进行对应的赋值操作
                    ValueHandler.HandleObject(input);

                // PrepareData changes the input in place, so it must come before mapping for the
                // entity to carry the recalculated totals, summary, maker and currency data.
                PrepareData(input);
                ProcessingFeeReduceBillEntity client = this.mapper.Map<ProcessingFeeReduceBillEntity>(input);

                BillHandleResult handleResult = this.ProcessingFeeReduceBillDomainService.Save(client);

                // A null result is treated as failure and logged with the bill code; a non-null
                // result is returned as is, whether it reports success or an error.
                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }

                this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException ex)
            {
                // This exception carries a ready-made result from the domain layer, so the caller
                // gets that result instead of a generic message.
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns a log code; when it is non-empty it is appended after
                // "异常ID：" so the user can quote it, otherwise the message ends at the fixed text.
                string logcode = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(logcode) ? "异常ID：" + logcode : string.Empty));
            }
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="input">杂项赔付单输出dto</param>
        /// <returns>操作结果</returns>
        public BillResultOutput Pass(ProcessingFeeReduceBillInput input)
        {
            // Follows the same steps as Save; only the domain call differs, posting the bill
            // instead of saving it.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);

                PrepareData(input);
                ProcessingFeeReduceBillEntity client = this.mapper.Map<ProcessingFeeReduceBillEntity>(input);

                BillHandleResult handleResult = this.ProcessingFeeReduceBillDomainService.Pass(client);

                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }

                this.Logger.Error("单据过账失败，billcode：" + input.BillCode);

                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string logcode = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);

                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(logcode) ? "异常ID：" + logcode : string.Empty));
            }
        }

        /// <summary>
        /// 读取单据
        /// </summary>
        /// <param name="billNumberID">所有帐套共用的单据识别码</param>
        /// <returns>杂项赔付单单据</returns>
        public ProcessingFeeReduceBillOutput LoadBill(long billNumberID)
        {
            // Nothing in LoadBill is caught, so a failure while loading, mapping or binding
            // user-defined data reaches the caller as an exception.
            ProcessingFeeReduceBillOutputEntity entity = this.ProcessingFeeReduceBillDomainService.LoadBill(billNumberID);

            var output = this.mapper.Map<ProcessingFeeReduceBillOutput>(entity);

            // Holds the mapped detail rows, which later receive their user-defined column values
            // one by one.
            List<AddebtBillDetailOutput> list = output.Details;

            var userdefineService = new QueryBillUserDefineDataProvider();

            // Index-column binding runs inside a DbContext scope that is disposed at the end of
            // the block; the detail query below runs after that scope has closed.
            using (this.IocManager.Resolve<IDbContextFactory>().Create())
            {
                var indexParam = new QueryBillSelectorIndexDto();
                indexParam.BId = output.BID;
                indexParam.BillNumberId = output.BillNumberID;
                indexParam.BillType = output.BillType;
                indexParam.DealBId = output.DealBID;
                indexParam.DId = output.DID;
                indexParam.EId = output.EID;
                // KId is fixed at 0, while the other index keys come from the loaded header.
                indexParam.KId = 0;

                // 绑定索引自定义列信息
                userdefineService.UserDefineIndexDataBind(indexParam, output, args => new ConfigMoudleEntity()
                {
                    ConfigModuleID = "65",
                    DetailPart = 0
                });
            }

            // User-defined detail data is queried once for the whole bill by number and type, and
            // then bound to each row below.
            var detailPara = new QueryBillUserDefineDetailsDto();
            detailPara.BillNumberId = output.BillNumberID;
            detailPara.BillType = output.BillType;

            //查询所有的单据明细自定义列数据
            IList<Web.BillPublicService.UserDefine.BillUserDefineEntity> getDetails = userdefineService.GetDetailsData(detailPara);

            // With no detail rows, the fetched detail data is left unused.
            if (list.Count > 0)
            {
                list.ForEach(item =>
                {
                    userdefineService.SetUserDefineDetailsDataBinder(getDetails, item);
                });
            }

            return output;
        }

        #endregion 单据的操作

        #region 公共方法 计算、库存、要输入、审核
        /// <summary>
        /// 要输入的数据准备
        /// </summary>
        /// <param name="input">杂项赔付单输出dto</param>
        private void PrepareData(ProcessingFeeReduceBillInput input)
        {
            // 1 转换金额
            this.CaculateMoney(input);

            // 2 自动生成摘要
            input.Comment = this.AutoCreateComment(input.Comment, input.Details[0].FullName, input.NTotalMoney, input.CFullName, input.EFullName);

            // 3 处理经办人
            this.DealChecke(input);

            // 4 转换币种
            this.CaculateMultAtype(input);
        }

        /// <summary>
        /// 自动生成摘要
        /// </summary>
        /// <param name="comment">摘要</param>
        /// <param name="FullName">收赔偿单位的名称</param>
        /// <param name="nTotalMoney">折本位币金额合计</param>
        /// <param name="CName">币种简称</param>
        /// <param name="efullname">摘要内容</param>
        /// <returns>自动生成的摘要</returns>
        private string AutoCreateComment(string comment, string FullName, decimal nTotalMoney, string CName, string efullname)
        {
            // Three cases: an empty comment with AutoCreateResume on gives a generated text; a
            // non-empty comment is kept; an empty comment with the setting off gives string.Empty.
            // For example, FullName "A", total 150, blank CName and efullname "B" give
            // "调账：在【A】等的往来账上亏损150人民币：B".
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // A null, empty or whitespace currency name falls back to the fixed name, so the
                // text never has a blank currency.
                var currencyName = !string.IsNullOrWhiteSpace(CName) ? CName : "人民币";
                return string.Format("调账：在【{0}】等的往来账上亏损{1}{2}：{3}", FullName, nTotalMoney, currencyName, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }

            // Returns an empty string rather than null when no summary is kept or generated.
            return string.Empty;
        }

        /// <summary>
        /// 计算多币种中各个属性
        /// </summary>
        /// <param name="input">杂项赔付单输出dto</param>
        private void CaculateMultAtype(ProcessingFeeReduceBillInput input)
        {
            // 如果有多币种信息，要计算多币种相关属性
            if (input.MultAType != null)
            {
                // ConvertAtype needs a ref argument, but the value it returns through xprice is
                // not used here; a null CID or Rate is passed as 0.
                decimal xprice;
                xprice = 0;
                input.MultAType = this.PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref xprice);
            }
        }

        /// <summary>
        /// 处理经办人信息
        /// </summary>
        /// <param name="input">杂项赔付单输出dto</param>
        private void DealChecke(ProcessingFeeReduceBillInput input)
        {
            // Only a supplied name triggers the lookup; both Maker and makername are then
            // overwritten with whatever FetchCheckeId returns through its ref arguments, which
            // start at 0 and an empty string.
            if (!string.IsNullOrEmpty(input.makername))
            {
                int id = 0;
                string name = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.makername, ref id, ref name);
                input.Maker = id;
                input.makername = name;
            }
        }

        /// <summary>
        /// 对单据表头表体的金钱处理
        /// </summary>
        /// <param name="input">杂项赔付单输出dto</param>
        private void CaculateMoney(ProcessingFeeReduceBillInput input)
        {
            //初始化变量
            input.TotalMoney = 0;
            // The totals are reset first, so running PrepareData again on the same input (as
            // Auditing does before calling Pass) recomputes them instead of adding on top.
            input.NTotalMoney = 0;
            input.NCompleteTotal = 0;

            #region 先保留4位小数点

            // Each row's amounts are passed through ToTotal before they are summed, so the header
            // totals equal the sum of the adjusted row values.
            foreach (var de in input.Details)
            {
                //解决各流程-保存-出错-页面校验数据传递时。表头金额 弹出错误 提示对应表体金额四舍五不后的金额不匹配。【本位币总额 = 折本位币总额 * 汇率】 
                #region 子表单金额数据进行四舍五入操作
                if (de.Total != null)
                {
                    de.Total = (Convert.ToDecimal(de.Total).ToTotal());
                }
                if (de.NTotal != null)
                {
                    de.NTotal = (Convert.ToDecimal(de.NTotal).ToTotal());
                }
                if (de.NCompleteTotal != null)  //算上已收 [+]
                {
                    de.NCompleteTotal = (Convert.ToDecimal(de.NCompleteTotal).ToTotal());
                }
                #endregion

                // PreferenceMoney is converted from NPreferenceMoney with the bill currency and
                // rate; every iteration writes it with the same arguments, and with no detail rows
                // it is not written at all.
                input.PreferenceMoney = Convert.ToDecimal(this.PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0"));
                // A null row amount counts as 0, so rows 100, null and 50 give a TotalMoney of
                // 150.
                input.TotalMoney += Convert.ToDecimal(de.Total == (decimal?)null ? 0 : de.Total);
                input.NTotalMoney += Convert.ToDecimal(de.NTotal == (decimal?)null ? 0 : de.NTotal);
                // A null detail received amount also counts as 0 in this sum.
                input.NCompleteTotal += de.NCompleteTotal ?? 0;

                //计算单据初始化标志子表单折本位金额，本币金额
                if (input.IsIni)
                {
                    // Only for initial bills: the row's received amount is converted with the bill
                    // currency and rate, and both converted and unconverted values are copied into
                    // the Ini fields.
                    de.CompleteTotal = Convert.ToDecimal(this.PublicAppCaculator.Currency(input.CID ?? 0, de.NCompleteTotal ?? 0, input.Rate ?? 0, "0"));
                    //回刷对应的 1702 收款单 对账明细的 金额 信息
                    de.IniCompleteTotal = de.CompleteTotal;
                    de.IniNCompleteTotal = de.NCompleteTotal;
                }
            }
            #endregion

            //判断单据初始化标志计算余额及付款状态
            if (input.IsIni)
            {
                // Example: rows with NTotal 100 and 50 and NCompleteTotal 30 and 0 give 150 and
                // 30, so SettleStyle is 1 and SettleState is 1. Receiving the full 150 gives
                // SettleState 2, and receiving 0 sets both to 0.
                if (input.NCompleteTotal == 0)
                {
                    input.SettleStyle = 0;
                    input.SettleState = 0;
                }
                else
                {
                    // When the received sum exceeds NTotalMoney, neither inner branch runs, so
                    // SettleState keeps the value the input already had.
                    input.SettleStyle = 1;
                    //部分收款
                    if (input.NCompleteTotal < input.NTotalMoney)
                    {
                        input.SettleState = 1;
                    }
                    //全额收款
                    else if (input.NCompleteTotal == input.NTotalMoney)
                    {
                        input.SettleState = 2;
                    }
                }
            }

            //计算单据初始化标志表头折本位金额，本币金额
            if (input.IsIni)
            {
                // The header's converted received amount comes from the summed NCompleteTotal,
                // which is never null after the loop because it was set to 0 first.
                input.CompleteTotal = Convert.ToDecimal(this.PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, "0"));
            }

        }
        #endregion

        /// <summary>
        /// 提交审核
        /// </summary>
        /// <param name="input">杂项赔付单输出dto</param>
        /// <returns>操作结果</returns>
        public BillResultOutput Auditing(ProcessingFeeReduceBillInput input)
        {
            // A null input is rejected with an error result that names the DTO type, before
            // anything else is touched.
            if (input == null)
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "ProcessingFeeReduceBillInput")
                });

            // Only saved bills can be submitted; a null, zero or negative BillNumberId returns an
            // error result.
            if ((input.BillNumberId ?? 0) <= 0)
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });

            // Recomputes totals and the other prepared fields so that the verification and log
            // entries below see the same values Save would store.
            this.PrepareData(input);
            // A new mapper configuration is built on each call for the input and detail types; the
            // detail map lets the details collection map to auditing detail parameters.
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<ProcessingFeeReduceBillInput, AuditingReasonParams>();
                configExpression.CreateMap<ProcessingFeeReduceBillInputDetail, AuditingReasonDetailsParams>();
            });
            var reasonParams = config.CreateMapper().Map<AuditingReasonParams>(input);

            // User-defined index and detail data are copied onto the mapped parameters explicitly,
            // in addition to the property mapping above.
            this.billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reasonParams.UserDefineIndex);
            this.billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reasonParams.UserDefineDetail);

            var reason = IocManager.Resolve<IBillAuditingProvider>();
            var result = reason.SaveAuditingVerify(reasonParams);

            // A verification error stops here with an Error state; the message tells the user the
            // bill stays saved as a draft and includes result.Msg.
            if (result.Result(AuditingResult.Error))
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = reasonParams.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, result.Msg)
                });
            //记录单据的总额数据
            //针对单据可能存在明细数据，不能取单据头的总额数据，通过应用栏目进行
            this.RecordBillOperationLog(
                      input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0,
                      input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, BillOperationType.Auditing, true);

            // The maker audit runs even when verification reported that no audit conditions
            // matched; its outcome decides the automatic-pass path below.
            var auditAction = IocManager.Resolve<IBillAuditingActionManager>();
            var makerAuditResult = auditAction.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberId ?? 0,
                BillType = input.BillType,
                Maker = input.Maker ?? 0
            });

            // AuditedPass is logged only when verification, the maker audit and the AuditedPass
            // status all hold together.
            if (result.IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
            {
                //记录单据的总额数据
                this.RecordBillOperationLog(
                      input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0,
                      input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, BillOperationType.AuditedPass, true);
                // Draft bills, or bills with automatic posting disabled, skip Pass and fall
                // through to the final success message.
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Pass runs ValueHandler and PrepareData again on this already prepared input;
                    // the AutoPass log entry is written only when the pass result is WithOk.
                    var jude = this.Pass(input);
                    if (jude.Result.Type == MsgType.WithOk)
                    {
                        //记录单据的总额数据
                        this.RecordBillOperationLog(
                              input.BillNumberId ?? jude.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0,
                              input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, BillOperationType.AutoPass, false);
                    }
                    // Whatever Pass returned, including a failure, its result is marked
                    // AuditedPass and given the input's bill number before being returned.
                    jude.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    jude.Result.BillNumberid = input.BillNumberId ?? 0;
                    return jude;
                }
            }

            // No matching audit conditions gives "no audit needed"; otherwise a non-draft bill
            // whose checks and maker audit passed gives "audit completed", and any other case
            // reads "submitted for audit".
            var auditState = result.Result(AuditingResult.NotMatchConditions) ? "\n 单据无需审核！" :
                ((input.Draft == false && result.IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass) ? "\n 单据审核完成！" : "\n 单据已经提交审核！");
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = reasonParams.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = result.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + auditState
            });
        }
    }
}
