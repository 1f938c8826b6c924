/*
 * Handles prepayment bills: it validates, prepares and maps incoming bill data to an entity that
 * the domain service saves or posts ("Pass"), and it loads bills back with arrears totals and
 * user-defined fields attached. It also finds the account lines of linked purchase orders and runs
 * the submit-for-audit flow. Save, Pass and Auditing all go through PrepareData, which resolves
 * the maker, recomputes amounts from the detail rows and fills in the summary. Save and Pass turn
 * failures into a BillResultOutput instead of throwing. Auditing may call Pass itself on the same
 * input.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill
{
    /// <summary>
    /// 预付款单据应用服务
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class PreSettlePayBillAppService : BillBaseAppService, IPreSettlePayBillAppService, ITransientDependency
    {
        /// <summary>
        /// Only LoadOrder uses this factory, opening one context per call.
        /// </summary>
        private IDbContextFactory _dbConnectionFacotry;
        /// <summary>
        /// Shared mapper for input-to-entity and entity-to-output conversion; Auditing builds its
        /// own separate mapper for audit parameters.
        /// </summary>
        private readonly ICreateMapper mapper;
        /// <summary>
        /// Used only by Auditing, to copy user-defined header and detail values into the audit
        /// parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;
        public IPreSettlePayBillDomainService PreSettlePayBillDomainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// 初始化<see cref="PreSettlePayBillAppService"/>
        /// </summary>
        /// <param name="billAppConfig"></param>
        public PreSettlePayBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            // Dependencies are resolved from IocManager rather than passed in; the base
            // constructor has already run, so Configuration, Logger, defineManager and session are
            // available for BillAppUtils below.
            mapper = Configuration.Maper;
            _dbConnectionFacotry = IocManager.Resolve<IDbContextFactory>();
            PreSettlePayBillDomainService = IocManager.Resolve<IPreSettlePayBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
        }

        public BillResultOutput Save(PreSettlePayBillInput input)
        {
            // Invalid input returns its own validation result before ValueHandler, PrepareData or
            // the domain service run.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                // ValueHandler may be null, in which case this step is skipped; it runs before
                // PrepareData, so totals are computed from the handled values.
                ValueHandler?.HandleObject(input);
                PrepareData(input);
                var matchEntity = mapper.Map<PreSettlePayBillEntity>(input);
                var result = PreSettlePayBillDomainService.Save(matchEntity);
                // The domain service returning null counts as a failure and is logged with the
                // bill code.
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
                // The exception carries a ready-made handle result, which goes back to the caller
                // unchanged so its message reaches the user.
                Logger.Error(input.BillCode, e);
                return new BillResultOutput(e.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns a log id; when it is non-empty it is added to the failure
                // message so the user can quote it.
                var logid = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(logid) ? "异常ID：" + logid : string.Empty));
            }
        }

        /// <summary>
        /// Same steps as Save, but the mapped entity is posted; Auditing also calls this for
        /// automatic posting.
        /// </summary>
        public BillResultOutput Pass(PreSettlePayBillInput input)
        {
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                ValueHandler?.HandleObject(input);
                PrepareData(input);
                var matchEntity = mapper.Map<PreSettlePayBillEntity>(input);
                var result = PreSettlePayBillDomainService.Pass(matchEntity);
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
            catch (Exception ex)
            {
                var logid = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据过账失败！" + (!string.IsNullOrEmpty(logid) ? "异常ID：" + logid : string.Empty));
            }
        }

        public PreSettlePayBillOutput LoadBill(long billNumberID)
        {

            var entity = PreSettlePayBillDomainService.LoadBill(billNumberID);
            //实体转dto
            var loadResult = mapper.Map<PreSettlePayBillOutput>(entity);
            // Keeps the mapped detail list so that each row can later receive its user-defined
            // detail values.
            var details = loadResult.Details;
            
            // Looks up the partner's payable and prepaid totals by BID, SID, CID and the
            // configured bill type; only these two totals are copied onto the output.
            var nar = appService.GetBtypeNArapInfo(loadResult.BID, loadResult.SID, loadResult.CID, Configuration.BillType);
            loadResult.NAPTotal = nar.NAPTotal;
            loadResult.NPreAPTotal = nar.NPreAPTotal;

            var provider = new QueryBillUserDefineDataProvider();
            using (var dbfact = IocManager.Resolve<IDbContextFactory>().Create())
            {
                // KId is fixed at 0 for the header lookup of user-defined fields.
                var uddto = new QueryBillSelectorIndexDto { BId = loadResult.BID, BillNumberId = loadResult.BillNumberID, BillType = loadResult.BillType, DealBId = loadResult.DealBID, DId = loadResult.DID, EId = loadResult.EID, KId = 0 };
                provider.UserDefineIndexDataBind(uddto, loadResult);
            }

            var uddtoDetail = new QueryBillUserDefineDetailsDto { BillNumberId = loadResult.BillNumberID, BillType = loadResult.BillType };
            var getDetails = provider.GetDetailsData(uddtoDetail);
            // Details must be non-null here; an empty list skips per-row binding, though the
            // detail data has already been fetched.
            if (details.Count>0)
            {
                details.ForEach(item =>
                {
                provider.SetUserDefineDetailsDataBinder(getDetails, item);
                });
            }

            var output = loadResult;
            return output;

        }

        /// <summary>
        /// 序时簿关联数据定位
        /// </summary>
        /// <param name="orderIDs"></param>
        /// <returns></returns>
        public MoneyBill_LoadOrderIndex LoadOrder(OrderBillQueryParamsDto orderIDs)
        {
            // Joins the requested ids into a comma list, e.g. [101, 205] gives "101,205", which
            // f_split breaks apart again in the SQL; an empty list gives "" and returns an empty
            // index without querying.
            var ids = string.Join(",", orderIDs.BillNumberId);
            if (ids.IsNullOrWhiteSpace()) return new MoneyBill_LoadOrderIndex();
            // Overrides whatever order bill type the caller sent: only purchase orders are
            // searched, and the same value filters idx.BillType in the SQL.
            orderIDs.OrderBillType = BillType.BUYORDER_VCHTYPE;
            using (var dbContext = _dbConnectionFacotry.Create())
            {
                // Only the first order id is used for the user-defined header data below; the
                // other ids only add detail rows.
                var billnumberid = orderIDs.BillNumberId.First();
                var equips = new MoneyBill_LoadOrderIndex();
                var param = new SqlDbParameters();
                param.Add("@billnumberid", ids);
                param.Add("@BillType", orderIDs.OrderBillType);
                // Returns one row per matching order and account line; the left joins keep an
                // order that has no account lines, with its account columns null.
                equips.Details = dbContext.Query<MoneyBill_LoadOrderDetails>(@"
                                                                    SELECT m.ID
                                                                                ,idx.BillNumberId AS orderBillNumberId
                                                                                ,idx.Billcode AS OrderBillCode
                                                                                ,idx.Billtype AS orderbilltype
                                                                                , m.AID
                                                                                ,a.UserCode
                                                                                ,a.FullName
                                                                                ,m.TotalInMoney
                                                                                ,m.NTotalInMoney
                                                                    FROM dbo.Bill_OrderIndex idx
                                                                     INNER JOIN (SELECT a FROM dbo.f_split(@billnumberid,',')) ids ON idx.BillNumberId=ids.a
                                                                    LEFT JOIN  Bill_MulAccount m  ON  Idx.BillNumberId=m.BillNumberId AND idx.Billtype=m.BillType
                                                                    LEFT JOIN Ac_Items a ON m.AID=a.AId
                                                                    WHERE idx.BillType=@billtype", param).ToList();
                var provider = new QueryBillUserDefineDataProvider();
                var uddto = new QueryBillSelectorIndexDto { BillNumberId = billnumberid, BillType = orderIDs.OrderBillType };
                // Binds user-defined header fields for the first order onto the result.
                provider.UserDefineIndexDataBind(uddto, equips);

                return equips;
            }
        }
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            // A new BillAuditRedWord handles each call; this service adds nothing to its result.
            return new BillAuditRedWord().RedWord(redWordParamsInput, skipconfirm);
        }
        #region Private
        /// <summary>
        /// Order matters: the summary uses TotalMoney, so it must follow CaculateMoney. Details[0]
        /// needs at least one detail row; otherwise this throws, which Save and Pass turn into a
        /// failure result.
        /// </summary>
        private void PrepareData(PreSettlePayBillInput input)
        {
            DealChecke(input);
            CaculateMoney(input);
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].fullname, input.TotalMoney, input.EFullName);//自动生成摘要
        }
        //自动生成摘要
        private string AutoCreateComment(string comment, string fullname, decimal TotalMoney, string efullname)
        {
            //单据摘要为空时，单据保存后，自动创建摘要
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // Example: fullname "A", TotalMoney 1500.00 and efullname "B" give
                // "预付【A】等1500.00人民币：B". An empty comment with the setting off becomes
                // string.Empty, and a null comment is also returned as empty.
                return string.Format("预付【{0}】等{1}人民币：{2}",fullname, TotalMoney,efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return   comment; 
            }
            else return string.Empty;
            
        }
        private void DealChecke(PreSettlePayBillInput input)
        {
            //处理单据制单人
            if (!string.IsNullOrEmpty(input.makername))
            {
                // FetchCheckeId resolves the maker by name through ref parameters; both Maker and
                // makername are overwritten with what it returns. An empty makername leaves Maker
                // as sent.
                int checkeid = 0;
                string checkeName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.makername, ref checkeid, ref checkeName);
                input.Maker = checkeid;
                input.makername = checkeName;
            }
        }

        private void CaculateMoney(PreSettlePayBillInput input)
        {//获取汇率
            // Derives PreferenceMoney from NPreferenceMoney using currency CID and the rate; null
            // inputs count as 0.
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0m, input.Rate ?? 0m, "0");
            // Totals are reset before summing because PrepareData can run twice on the same input
            // (Auditing, then Pass); without this the amounts would double.
            input.TotalMoney = 0m;
            input.NTotalMoney = 0m;
            foreach (var item in input.Details)
            {//单据金额四舍五入处理
                // Each amount is rounded by ToTotal before it is added, so the totals are sums of
                // rounded values; null detail amounts add 0.
                if (item.Total != null) { item.Total = System.Convert.ToDecimal(item.Total).ToTotal(); }
                if (item.NTotal != null) { item.NTotal = System.Convert.ToDecimal(item.NTotal).ToTotal(); }
                input.TotalMoney += item.Total != null ? System.Convert.ToDecimal(item.Total) : 0m;
                input.NTotalMoney += item.NTotal != null ? System.Convert.ToDecimal(item.NTotal) : 0m;
            }
        }
        #endregion

        #region 新审核
        /// <summary>
        /// Flow: guard checks, recompute amounts, save the audit request, log it, submit as maker,
        /// then either auto-post or return a message that describes the audit state.
        /// </summary>
        public BillResultOutput Auditing(PreSettlePayBillInput input)
        {
            if (null == input) { return new BillResultOutput(new BillHandleResult { Type = MsgType.WithError, Message = string.Format("数据异常：{0}", nameof(PreSettlePayBillInput)) }); }
            // Only a saved bill can be submitted: a null or non-positive BillNumberId is rejected.
            if ((input.BillNumberId ?? 0) <= 0) { return new BillResultOutput(new BillHandleResult { Type = MsgType.WithError, Message = "提交审核的单据必须已经保存" }); }

            //重新计算金额
            PrepareData(input);

            //把输入参数，转换为保存审核参数
            var mc = new MapperConfiguration(configExpression =>
            {
                ///把当前的保存输入参数序时簿添加到配置转成审核转换
                configExpression.CreateMap<PreSettlePayBillInput, AuditingReasonParams>();
                configExpression.CreateMap<PreSettlePayBillInputDetail, AuditingReasonDetailsParams>();
            });
            // This local mapper hides the shared field and is built on each call just for audit
            // parameters.
            IMapper mapper = mc.CreateMapper();
            var savingParams = mapper.Map<AuditingReasonParams>(input);
            // User-defined data is copied separately from the AutoMapper conversion.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, savingParams.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, savingParams.UserDefineDetail);
            //保存审核
            var techProcessCourseAuditingprovider = IocManager.Resolve<IBillAuditingProvider>();
            var result = techProcessCourseAuditingprovider.SaveAuditingVerify(savingParams);

            // On an audit error the bill stays saved as a draft, and the returned error message
            // says so together with the provider's reason.
            if (result.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = savingParams.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, result.Msg)
                });
            }

            //记录保存日志
            RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0,
                input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, BillOperationLog.BillOperationType.Auditing, true);

            var oper = IocManager.Resolve<IBillAuditingActionManager>();

            // A null Maker is sent as 0.
            var submitResult = oper.MakerAudit(new AuditingWayOfMakerParams { BillNumberID = input.BillNumberId ?? 0, BillType = input.BillType, Maker = input.Maker ?? 0 });
            // Posting is considered only when the save and the maker submission both succeed and
            // the bill comes back already approved.
            if (result.IsSuccess() && (submitResult.IsSuccess() && submitResult.IfAudit == IfAuditStatus.AuditedPass))
            {
                //记录提交日志
                RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0,
               input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, BillOperationLog.BillOperationType.AuditedPass, true);

                // Auto-posting needs a non-draft bill and the auto-pass limit switched on.
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Pass repeats validation, ValueHandler and PrepareData on the same input,
                    // then posts.
                    var pass = this.Pass(input);
                    if (pass.Result.Type == MsgType.WithOk)
                    {
                        //记录自动过账日记
                        RecordBillOperationLog(input.BillNumberId ?? pass.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate,
                              input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, BillOperationLog.BillOperationType.AutoPass, false);
                    }
                    // Audit status and bill id are set on the pass result whether or not posting
                    // succeeded, and this result is returned directly.
                    pass.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    pass.Result.BillNumberid = input.BillNumberId ?? 0;
                    return pass;
                }
            }

            // NotMatchConditions means no audit was needed; "audit complete" is reached only when
            // auto-pass did not return above; every other case reports the bill as submitted.
            var auditResult = result.Result(AuditingResult.NotMatchConditions) ? "\n 单据无需审核！" : ((!input.Draft && (result.IsSuccess() && submitResult.IsSuccess() && submitResult.IfAudit == IfAuditStatus.AuditedPass)) ? "\n 单据审核完成！" : "\n 单据已经提交审核！");
            // The success result carries the audit provider's message as MetaData.
            return new BillResultOutput(new BillHandleResult { BillNumberid = savingParams.BillNumberId, State = BillHandleState.Success, Type = MsgType.WithOk, MetaData = result.Msg, Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + auditResult });
        }
        #endregion
    }
}
