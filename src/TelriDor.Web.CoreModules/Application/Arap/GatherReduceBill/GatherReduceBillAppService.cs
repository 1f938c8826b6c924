/*
 * Application service for one bill type that saves, posts, loads and submits bills for auditing.
 * Save and Pass follow the same path: check the input, run the optional ValueHandler, recompute
 * derived fields in PrepareData, map the input to an entity, call the domain service, and turn the
 * outcome or any exception into a BillResultOutput. LoadBill maps the stored entity to an output
 * and binds user-defined header and detail data onto it. Auditing runs PrepareData, checks the
 * audit conditions, logs each step, and, when allowed, posts the bill by calling Pass on the same
 * input object.
 */
using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill
{
    /// <summary>
    /// 损益单服务
    /// </summary>
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class GatherReduceBillAppService : BillBaseAppService, IGatherReduceBillAppService,ITransientDependency
    {
        /// <summary>
        /// Shared mapper from Configuration, used to map the input to the entity and the entity to
        /// the output. Auditing declares its own local mapper with the same name, which hides this
        /// field.
        /// </summary>
        private readonly ICreateMapper mapper;
        public IGatherReduceBillDomainService GatherReduceBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// Built in the constructor from inherited members; only Auditing uses it, to copy
        /// user-defined data onto the audit model.
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// 损益单服务构造函数
        /// </summary>
        /// <param name="billAppConfig"></param>
        public GatherReduceBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            // The base constructor runs first, so inherited members such as Configuration,
            // IocManager, Logger, defineManager and session can be used here.
            mapper = Configuration.Maper;
            GatherReduceBillDomainService = IocManager.Resolve<IGatherReduceBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
        }

        /// <summary>
        /// 损益单保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(GatherReduceBillInput input)
        {
            // Invalid input returns its own validation result before any data is changed or any
            // domain call is made.
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                // ValueHandler may be null, and then this step is skipped.
                ValueHandler?.HandleObject(input);
                // Runs before mapping so that the recomputed totals, comment, maker id and
                // converted multi-account data reach the entity.
                PrepareData(input);
                var entity = mapper.Map<GatherReduceBillEntity>(input);
                BillHandleResult result = GatherReduceBillDomainService.Save(entity);
                // A null result from the domain service has no message of its own, so it is logged
                // with the bill code and reported as a plain failure.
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
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException carries the domain's own result, which is passed
                // back to the caller unchanged.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string id = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                // The "异常ID" part is added only when the logger returns a non-empty id, so the
                // caller can find the matching log entry.
                return BillResultOutput.Exception($"单据保存失败！{(!string.IsNullOrEmpty(id) ? $"异常ID：{id}" : string.Empty)}");
            }
        }

        /// <summary>
        /// 损益单过账
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Pass(GatherReduceBillInput input)
        {
            // Same steps as Save; only the domain call and the messages differ.
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                ValueHandler?.HandleObject(input);
                PrepareData(input);
                var entity = mapper.Map<GatherReduceBillEntity>(input);
                BillHandleResult result = GatherReduceBillDomainService.Pass(entity);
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
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string id = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception($"单据过账失败！{(!string.IsNullOrEmpty(id) ? $"异常ID：{id}" : string.Empty)}");
            }
        }

        /// <summary>
        /// 损益单读取
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public GatherReduceBillOutput LoadBill(long billNumberID)
        {
            // The result is mapped with no null check, so the code relies on LoadBill always
            // returning an entity for the given id.
            GatherReduceBillOutputEntity entity = GatherReduceBillDomainService.LoadBill(billNumberID);
            GatherReduceBillOutput result = mapper.Map<GatherReduceBillOutput>(entity);
            List<AddebtBillDetailOutput> dlist = result.Details;

            #region 自定义项处理
            var provider = new QueryBillUserDefineDataProvider();
            // The context made by the factory is disposed at the end of the block, so it covers
            // only the header index binding.
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                var tvindex = new QueryBillSelectorIndexDto();
                tvindex.BId = result.BID;
                tvindex.BillNumberId = result.BillNumberID;
                tvindex.BillType = result.BillType;
                tvindex.DealBId = result.DealBID;
                tvindex.DId = result.DID;
                tvindex.EId = result.EID;
                // KId is always set to zero for this bill's index.
                tvindex.KId = 0;

                provider.UserDefineIndexDataBind(tvindex, result);
            }
            var detail = new QueryBillUserDefineDetailsDto();
            detail.BillNumberId = result.BillNumberID;
            detail.BillType = result.BillType;
            // Detail user-defined rows are read once for the whole bill, and each detail line then
            // takes its own values from this shared list.
            IList<BillUserDefineEntity> getDetails = provider.GetDetailsData(detail);
            if (dlist.Count > 0)
                dlist.ForEach(item => { provider.SetUserDefineDetailsDataBinder(getDetails, item); });

            #endregion

            return result;
        }

        #region save helper method

        /// <summary>
        /// 数据预处理
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(GatherReduceBillInput input)
        {
            // CaculateMoney must come first, because the comment built next uses the NTotalMoney
            // it computes.
            CaculateMoney(input);
            // The comment names only the first detail's FullName, so at least one detail is
            // required. With an empty list this indexing throws, and Save and Pass report that as
            // an exception result.
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.NTotalMoney, input.CFullName, input.EFullName);
            DealChecke(input);
            CaculateMultAtype(input);
        }

        /// <summary>
        ///  自动采集摘要
        /// </summary>
        /// <param name="comment">摘要text</param>
        /// <param name="FullName">客户或供应商名称</param>
        /// <param name="nTotalMoney">原币合计金额</param>
        /// <param name="CName">币种</param>
        /// <param name="efullname">经手人名称</param>
        /// <returns>摘要说明</returns>
        private string AutoCreateComment(string comment, string FullName, decimal nTotalMoney, string CName, string efullname)
        {
            // There are three cases. An empty comment with AutoCreateResume on gives a generated
            // text. A non-empty comment is kept as it is. An empty comment with the setting off
            // comes back as string.Empty, so a null comment also becomes empty.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // When CName is blank, the fixed currency name "人民币" is used in the text.
                string strCName = !string.IsNullOrWhiteSpace(CName) ? CName : "人民币";
                return $"调账：在【{FullName}】等的往来账上亏损{nTotalMoney}{strCName}：{efullname}";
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
        /// 多账户换算
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMultAtype(GatherReduceBillInput input)
        {
            // Conversion runs only when multi-account data is present; a null CID or Rate is
            // passed as zero.
            if (input.MultAType != null)
            {
                // Receives a value from ConvertAtype by ref, but nothing reads it afterwards.
                decimal mrate = decimal.Zero; // 多账户日汇率
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? default(int), input.Rate ?? decimal.Zero, ref mrate);
            }
        }

        /// <summary>
        /// 经手人换算
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(GatherReduceBillInput input)
        {
            // Runs only when a maker name is given. Whatever the lookup leaves in id and name,
            // starting from 0 and empty, replaces Maker and makername.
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
        /// 计算金额
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private void CaculateMoney(GatherReduceBillInput input)
        {
            // The header totals are reset before summing, so running PrepareData again on the same
            // input, as happens when Auditing calls Pass, rebuilds them instead of adding to old
            // values.
            input.TotalMoney = decimal.Zero;
            input.NTotalMoney = decimal.Zero;
            input.NCompleteTotal = decimal.Zero;
            foreach (GatherReduceBillInputDetail item in input.Details)
            {
                // Each amount that is present is normalised with ToTotal before it is summed; null
                // amounts stay null.
                if (item.Total != null) item.Total = Convert.ToDecimal(item.Total).ToTotal();
                if (item.NTotal != null) item.NTotal = Convert.ToDecimal(item.NTotal).ToTotal();
                if (item.NCompleteTotal != null) item.NCompleteTotal = Convert.ToDecimal(item.NCompleteTotal).ToTotal();
                // Uses only header fields, so each detail gives the same value. With no details it
                // is never assigned.
                input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? default(int), input.NPreferenceMoney ?? decimal.Zero, input.Rate ?? decimal.Zero, "0");
                // Checking ToString() for null here is the same as checking that Total is
                // non-null, so a null Total adds zero.
                input.TotalMoney += (item.Total?.ToString() != null ? Convert.ToDecimal(item.Total) : decimal.Zero);
                input.NTotalMoney += (item.NTotal?.ToString() != null ? Convert.ToDecimal(item.NTotal) : decimal.Zero);
                // A detail with a null NCompleteTotal counts as zero in the running sum.
                input.NCompleteTotal = input.NCompleteTotal + (item.NCompleteTotal ?? decimal.Zero);
                // Only for initial-balance bills: the detail's local-currency completed amount is
                // converted from NCompleteTotal at the header rate, and the Ini fields copy both
                // amounts.
                if (input.IsIni)
                {
                    item.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? default(int), item.NCompleteTotal ?? decimal.Zero, input.Rate ?? decimal.Zero, "0");
                    item.IniCompleteTotal = item.CompleteTotal;
                    item.IniNCompleteTotal = item.NCompleteTotal;
                }
            }
            //入账状态和入账方式
            if (input.IsIni)
            {
                // Example with NTotalMoney = 100: NCompleteTotal 0 gives style 0 and state 0, 40
                // gives style 1 and state 1, and 100 gives style 1 and state 2. For 120, style
                // becomes 1 and SettleState keeps whatever value the input had.
                if (input.NCompleteTotal == 0)
                {
                    input.SettleStyle = 0;
                    input.SettleState = 0;
                }
                else
                {
                    input.SettleStyle = 1;
                    if (input.NCompleteTotal < input.NTotalMoney)
                        input.SettleState = 1;
                    else if (input.NCompleteTotal == input.NTotalMoney)
                        input.SettleState = 2;
                }
            }
            if (input.IsIni)
            {
                // The header completed amount is converted once from the summed original-currency
                // total.
                input.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? default(int), input.NCompleteTotal ?? decimal.Zero, input.Rate ?? decimal.Zero, "0");
            }
        }
        #endregion

        #region 提交审核
        /// <summary>
        /// 单据的提交审核
        /// </summary>
        /// <param name="input">单据input</param>
        /// <returns>返回提交审核结果</returns>
        public BillResultOutput Auditing(GatherReduceBillInput input)
        {
            // Unlike Save and Pass, this method checks for a null input itself and returns an
            // error result.
            if(input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = $"数据异常：{nameof(GatherReduceBillInput)}",
                });
            }
            // Only a bill that has been saved, with an id greater than zero, can be submitted.
            if(input.BillNumberId == null || input.BillNumberId <=0)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = $"提交审核的单据必须已经保存",
                });
            }
            //数据预处理
            PrepareData(input);

            // 单据类型
            var config = new AutoMapper.MapperConfiguration(configExpression =>
            {
                // A mapping configuration is built on each call; it maps the header and the
                // details, so the audit check sees the detail lines as well.
                configExpression.CreateMap<GatherReduceBillInput, AuditingReasonParams>();
                configExpression.CreateMap<GatherReduceBillInputDetail, AuditingReasonDetailsParams>();
            });
            var mapper = config.CreateMapper();
            var model = mapper.Map<AuditingReasonParams>(input);
            // User-defined index and detail data are copied by billAppUtils rather than by the
            // mapper.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, model.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, model.UserDefineDetail);

            // 提交审核的审核条件检查
            var reasonResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(model);

            // 判断提交审核条件是否通过
            if (reasonResult.Result(AuditingResult.Error))
            {
                // Returned before any operation log entry or maker audit, so a failed condition
                // check leaves the saved draft as it is.
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = model.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{reasonResult.Msg}",
                });
            }

            // 单据操作记录
            RecordBillOperationLog(
                input.BillNumberId ?? 0L,
                (int)input.BillType,
                input.BillCode,
                input.BillDate,
                input.DealBID ?? default(int),
                input.BID ?? default(int),
                input.EID ?? default(int),
                input.DID ?? default(int),
                (decimal)input.NTotalMoney,
                BillOperationType.Auditing,
                true);

            // 提交审核作业
            var auditingActionManager = IocManager.Resolve<IBillAuditingActionManager>();
            // Runs whether the conditions passed or did not apply. The log calls cast NTotalMoney
            // to decimal; this works because PrepareData has already set it to a summed value.
            var makerAudit = auditingActionManager.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberId ?? 0L,
                BillType = input.BillType,
                Maker = input.Maker ?? default(int),
            });

            // Automatic posting needs all of these: the conditions pass, the maker audit succeeds,
            // it reports AuditedPass, the bill is not a draft, and LIMIT_AUDIT_BILL_AUTO_PASS is
            // on.
            if (reasonResult.IsSuccess())
            {
                // 单据操作记录
                if (makerAudit.IsSuccess())
                {
                    if (makerAudit.IfAudit == IfAuditStatus.AuditedPass)
                    {
                        RecordBillOperationLog(
                            input.BillNumberId ?? 0L,
                            (int)input.BillType,
                            input.BillCode,
                            input.BillDate,
                            input.DealBID ?? default(int),
                            input.BID ?? default(int),
                            input.EID ?? default(int),
                            input.DID ?? default(int),
                            (decimal)input.NTotalMoney,
                            BillOperationType.AuditedPass,
                            true);
                            //操作为不保存为草稿时，当单据无需审核则自动通过
                        if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                        {
                            // Pass checks validity and runs PrepareData again on this same input
                            // object before posting.
                            var autoAuditResult = Pass(input);

                            // The AutoPass log entry is written only when posting returns WithOk;
                            // it falls back to the id in the result when the input has no id.
                            if (autoAuditResult.Result.Type == MsgType.WithOk)
                            {
                                RecordBillOperationLog(
                                    input.BillNumberId ?? autoAuditResult.Result.BillNumberid,
                                    (int)input.BillType,
                                    input.BillCode,
                                    input.BillDate,
                                    input.DealBID ?? default(int),
                                    input.BID ?? default(int),
                                    input.EID ?? default(int),
                                    input.DID ?? default(int),
                                    (decimal)input.NTotalMoney,
                                    BillOperationType.AutoPass,
                                    false);
                            }
                            // The returned result is marked AuditedPass and given the input's bill
                            // id whatever the posting outcome was.
                            autoAuditResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                            autoAuditResult.Result.BillNumberid = input.BillNumberId ?? default(int);
                            return autoAuditResult;
                        }
                    }
                    
                }
            }
            
            // "No audit needed" wins when the conditions did not apply. "Audit complete" needs a
            // non-draft bill, a passed check and a successful AuditedPass maker audit. Every other
            // case reports that the bill was submitted.
            var auditStr = reasonResult.Result(AuditingResult.NotMatchConditions) ? "\n 单据无需审核！" :
                (!input.Draft && reasonResult.IsSuccess() && makerAudit.IsSuccess() && makerAudit.IfAudit == IfAuditStatus.AuditedPass ?
                "\n 单据审核完成！" : "\n 单据已经提交审核！");

            // The audit check message goes into MetaData, and the user-facing message joins the
            // save notice with the chosen audit text.
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = model.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = reasonResult.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！"+ auditStr,
           });
        }
        #endregion

    }
}
