/*
 * Handles the advance-receipt bill: save, post, load, load linked sale orders, reverse with a red
 * entry, and submit for audit. Save and Pass share one pipeline: validate the input, run the
 * optional ValueHandler hook, normalise the input with PrepareData, map it to PreSettleBillEntity,
 * and pass it to the domain service. Auditing runs PrepareData, verifies the audit, and may then
 * call Pass on the same input object, so PrepareData must give the same result when it runs twice.
 * LoadBill and LoadOrder read data and attach user-defined fields through
 * QueryBillUserDefineDataProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Core;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Models.Auditing;
using AutoMapper;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Arap.PreSettleBill
{
    /// <summary>
    /// 预收应用服务
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]//服务端数据验证
    public class PreSettleBillAppService : BillBaseAppService, IPreSettleBillAppService, ITransientDependency
    {
        #region IOC
        /// <summary>
        /// 领域服务
        /// </summary>
        public IPreSettleBillDomainService PreSettleBillDomainService { get; }
        /// <summary>
        /// 计算服务
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Used only by LoadOrder to open a database context; LoadBill resolves its own factory.
        /// </summary>
        private IDbContextFactory _dbConnectionFacotry;

        /// <summary>
        /// Shared mapper used by Save, Pass and LoadBill; Auditing builds a separate local mapper
        /// that hides this field.
        /// </summary>
        private readonly ICreateMapper mapper;

        /// <summary>
        /// Binds user-defined header and detail values onto audit parameters in Auditing.
        /// </summary>
        protected BillPublicService.AppServices.BillAppUtils billAppUtils;
        #endregion

        #region 构造函数

        /// <summary>
        /// 服务对象构造函数
        /// </summary>
        public PreSettleBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            // Every dependency is pulled from the base configuration or IocManager here rather
            // than passed in, so each must be registered before this transient service is built.
            mapper = Configuration.Maper;
            _dbConnectionFacotry = (IDbContextFactory)IocManager.Resolve<IDbContextFactory>();
            PreSettleBillDomainService = (IPreSettleBillDomainService)IocManager.Resolve<IPreSettleBillDomainService>();
            PublicAppCaculator = (IPublicAppCaculator)IocManager.Resolve<IPublicAppCaculator>();
            // Built from base-class members (Logger, defineManager, session), so it carries
            // whatever session the base set up at construction.
            billAppUtils = new BillPublicService.AppServices.BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
        }
        #endregion

        #region 实现接口
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input">预收输入参数</param>
        /// <returns>
        /// 单据保存结果.
        /// </returns>
        public BillResultOutput Save(PreSettleBillInput input)
        {
            //入参验证
            if (!input.IsValid) return input.AsResult();
            // Validation failures return before this try, so only errors from the hook,
            // preparation, mapping or domain save are turned into results.
            try
            {

                #region 前置事件[可扩展]
                // Optional extension hook; it can change the input before totals and the summary
                // are worked out.
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);
                #endregion

                // Fixes the maker, money totals and summary on the input itself before mapping, so
                // the entity gets the computed values.
                PrepareData(input);

                //映射
                var data = mapper.Map<PreSettleBillEntity>(input);

                // A null return from the domain service means the bill was not saved, with no
                // exception raised.
                var result = PreSettleBillDomainService.Save(data);

                //预置失败结果
                if (result == null)
                {
                    Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    // Short failure message; the bill code is written only to the log.
                    return BillResultOutput.Failed("单据保存失败！");
                }

                // Wraps the domain result unchanged.
                return new BillResultOutput(result);
            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException already holds a ready result, so it is logged and
                // that result is passed back to the caller.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // When the logger returns an id, it is added to the message so the user can quote
                // it; an empty id adds nothing.
                var logid = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(logid) ? "异常ID：" + logid : string.Empty));
            }
        }

        /// <summary>
        /// 过账单据
        /// </summary>
        /// <param name="input">预收输入参数</param>
        /// <returns>
        /// 单据保存结果
        /// </returns>
        public BillResultOutput Pass(PreSettleBillInput input)
        {
            //入参验证
            if (!input.IsValid) return input.AsResult();
            // Same pipeline as Save, but it ends in the domain Pass call. Auditing calls this on
            // an input that PrepareData has already processed.
            try
            {
                #region 前置事件[可扩展]
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                #endregion

                PrepareData(input);

                //映射
                var data = mapper.Map<PreSettleBillEntity>(input);

                // Null is treated as a failed posting, in the same way as in Save.
                var result = PreSettleBillDomainService.Pass(data);
                //预置失败结果
                if (result == null)
                {
                    Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }

                return new BillResultOutput(result);

            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var logid = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(logid) ? "异常ID：" + logid : string.Empty));
            }
        }

        /// <summary>
        /// 加载指定账单数据
        /// </summary>
        /// <param name="billNumberID">单据号</param>
        public PreSettleBillOutput LoadBill(long billNumberID)
        {
            // The stored entity is mapped to the output DTO before the balances and user-defined
            // fields are filled in on it.
            var data = PreSettleBillDomainService.LoadBill(billNumberID);
            var result = mapper.Map<PreSettleBillOutput>(data);
            // Fetches the outstanding receivable and advance-receipt totals for the bill's BID,
            // SID and CID under the configured bill type. These are not stored on the bill.
            var nArapInfo = appService.GetBtypeNArapInfo(result.BID, result.SID, result.CID, Configuration.BillType);
            result.NARTotal = nArapInfo.NARTotal;
            result.NPreARTotal = nArapInfo.NPreARTotal;
            #region 附加字段(UserDefine)

            // The reference is taken here, and the user-defined detail values are bound onto these
            // rows at the end.
            var details = result.Details;

            var QueryBillUserDefineDataProvider = new QueryBillUserDefineDataProvider();
            // Opens a context from a freshly resolved factory only for binding the header
            // user-defined fields; the detail query below runs after it is disposed.
            using (((IDbContextFactory)IocManager.Resolve<IDbContextFactory>()).Create())
            {
                // 索引区的赋值
                QueryBillSelectorIndexDto queryIndex = new QueryBillSelectorIndexDto();
                queryIndex.BId = result.BID;
                queryIndex.BillNumberId = result.BillNumberID;
                queryIndex.BillType = result.BillType;
                queryIndex.DealBId = result.DealBID;
                queryIndex.DId = result.DID;
                queryIndex.EId = result.EID;
                // KId is fixed at 0, so the header lookup does not depend on any K dimension for
                // this bill type.
                queryIndex.KId = 0;
                QueryBillUserDefineDataProvider.UserDefineIndexDataBind(queryIndex, result);
            }

            // 明细区的赋值
            QueryBillUserDefineDetailsDto queryDetails = new QueryBillUserDefineDetailsDto();
            queryDetails.BillNumberId = result.BillNumberID;
            queryDetails.BillType = result.BillType;
            // All detail user-defined rows for the bill are read once, and each detail line then
            // picks its own values from this list.
            IList<BillUserDefineEntity> getDetails = QueryBillUserDefineDataProvider.GetDetailsData(queryDetails);
            // A bill with no detail lines skips the binding loop.
            if (details.Count > 0)
            {
                details.ForEach(item =>
                {
                    QueryBillUserDefineDataProvider.SetUserDefineDetailsDataBinder<PreSettleBillDetailOutput>(getDetails, item);
                });
            }
            #endregion

            return result;
        }

        /// <summary>
        /// 预收引用时加载关联订单
        /// </summary>
        /// <param name="orderIDs">订单ID集合（多个用‘，’隔开）</param>
        /// <returns>预收订单(orders)、订单明细(Details)、订单整单附加字段(UserDefine0-9)</returns>
        public MoneyBill_LoadOrderIndex LoadOrder(OrderBillQueryParamsDto orderIDs)
        {
            #region 加载关联订单
            // Joins the requested ids into one comma string, for example [101, 102] gives
            // "101,102". An empty list gives "" and returns an empty result.
            string ordersStr = string.Join(",", orderIDs.BillNumberId);
            if (ordersStr.IsNullOrWhiteSpace())
                return new MoneyBill_LoadOrderIndex();
            // Overwrites any bill type the caller sent, so only sale orders are ever loaded.
            orderIDs.OrderBillType = BillType.SALEORDER_VCHTYPE;
            using (var db = _dbConnectionFacotry.Create())
            {
                // Only the first order id is used for the header user-defined fields, so with
                // several orders those fields come from the first one.
                long billNumberId = orderIDs.BillNumberId.First();
                MoneyBill_LoadOrderIndex orderData = new MoneyBill_LoadOrderIndex();
                var billParamSql = new SqlDbParameters();
                 // The whole id list goes in as one string parameter and is split in SQL by
                 // dbo.f_split.
                 billParamSql.Add("@billnumberid", ordersStr);
                 billParamSql.Add("@BillType", orderIDs.OrderBillType);

                // The inner join keeps only the requested ids. The left joins keep an order even
                // when it has no account rows, in which case the account columns come back null.
                orderData.Details = db.Query<MoneyBill_LoadOrderDetails>(@"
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
                                                                    WHERE idx.BillType=@billtype", billParamSql).ToList();
                #endregion
                #region 加载关联订单整单附加字段
                var provider = new QueryBillUserDefineDataProvider();
                var queryIndex = new QueryBillSelectorIndexDto
                {
                    BillNumberId = billNumberId,
                    BillType = orderIDs.OrderBillType
                };
                // Copies the first order's header user-defined fields onto the returned object;
                // the detail rows are not given user-defined values here.
                provider.UserDefineIndexDataBind<MoneyBill_LoadOrderIndex>(queryIndex, orderData);
                #endregion
                //通用返回值
                return orderData;
            }
        }

        /// <summary>
        /// 预收红冲
        /// </summary>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            // A new BillAuditRedWord is created for each call; skipconfirm is passed through as
            // given.
            return new BillAuditRedWord().RedWord(redWordParamsInput, skipconfirm);
        }
        #endregion
        #region 业务操作

        /// <summary>
        /// 数据预处理
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(PreSettleBillInput input)
        {

            //处理核算类
            DealChecke(input);

            //计算赋值主表主要字段
            CaculateMoney(input);

            // Needs at least one detail line, because the summary uses the first line's fullname
            // and the TotalMoney computed just above.
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].fullname, input.TotalMoney, input.EFullName);
        }
        /// <summary>
        /// 自动生成摘要
        /// </summary>
        /// <param name="comment">单据摘要</param>
        /// <param name="fullname">往来单位名称</param>
        /// <param name="TotalMoney">总金额</param>
        /// <param name="efullname">收款账户名称</param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string fullname, decimal TotalMoney, string efullname)
        {
            // A summary is generated only when none was entered and the user setting allows it.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // For example fullname "A", total 150 and account "B" give "预收【A】等150人民币：B".
                return string.Format("预收【{0}】等{1}人民币：{2}", fullname, TotalMoney, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            // An empty comment with auto-summary turned off comes back as string.Empty, so a null
            // comment becomes empty.
            return string.Empty;
        }

        /// <summary>
        /// 处理核算类
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(PreSettleBillInput input)
        {
            // With no maker name, Maker is left as the caller set it.
            if (!string.IsNullOrEmpty(input.makername))
            {
                int checkeid = 0;
                string checkeName = string.Empty;
                // The lookup starts from 0 and an empty name, and both Maker and makername are
                // replaced with what it returns, so the name is normalised to the looked-up value.
                PublicAppCaculator.FetchCheckeId(input.makername, ref checkeid, ref checkeName);
                input.Maker = checkeid;
                input.makername = checkeName;
            }
        }
        /// <summary>
        /// 计算各种金额
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(PreSettleBillInput input)
        {
            // Converts NPreferenceMoney into PreferenceMoney using the currency CID and Rate; a
            // null value in any of them counts as 0.
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");

            // Totals are reset before summing so that a second PrepareData on the same input
            // (Auditing followed by Pass) does not double them.
            input.TotalMoney = 0;
            input.NTotalMoney = 0;

            #region 计算明细各类金额

            // For each line, the amounts are normalised with ToTotal first, and the normalised
            // values are then added up, so the header total matches the stored line amounts.
            foreach (var dput in input.Details)
            {
                // Null amounts stay null and add 0; for example lines of 100, null and 50 give
                // TotalMoney 150.
                if (dput.Total != null)
                    dput.Total = ((decimal)dput.Total).ToTotal();
                if (dput.NTotal != null)
                    dput.NTotal = ((decimal)dput.NTotal).ToTotal();

                input.TotalMoney += dput.Total != null ? Convert.ToDecimal(dput.Total) : 0;
                input.NTotalMoney += dput.NTotal != null ? Convert.ToDecimal(dput.NTotal) : 0;

            }
            #endregion
        }


        #endregion

        /// <summary>
        /// 预收提交审核
        /// <param name="input"></param>
        /// </summary>
        /// <returns></returns>
        public BillResultOutput Auditing(PreSettleBillInput input)
        {
            // Returns an error result instead of throwing when no input is given.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "PreSettleBillInput")
                });
            }
            // Only a bill that has already been saved (BillNumberId > 0) can be submitted; null
            // counts as 0.
            if ((input.BillNumberId ?? 0) <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }
            // Works out totals, maker and summary before the values are copied into the audit
            // parameters.
            PrepareData(input);
            //实例化映射
            MapperConfiguration config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<PreSettleBillInput, AuditingReasonParams>();
                configExpression.CreateMap<PreSettleBillInputDetail, AuditingReasonDetailsParams>();
            });
            // Local mapper with only the two audit maps, separate from the shared mapper field.
            IMapper mapper = config.CreateMapper();
            //构造单据对象
            AuditingReasonParams reason = mapper.Map<AuditingReasonParams>(input);
            // User-defined values are bound explicitly, since the AutoMapper maps above set up no
            // rules for them.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reason.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reason.UserDefineDetail);
            // Checks the audit conditions and records the submission; the result controls both the
            // error path and the final message.
            var result = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(reason);
            // On an error the bill stays a saved draft, and the returned message includes the
            // verifier's reason.
            if (result.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = reason.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, result.Msg)
                });
            }
            //写入预收审核操作日志
            this.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, BillOperationType.Auditing, true);
            //提交单据审核动作管理服务
            var provider = IocManager.Resolve<IBillAuditingActionManager>();
            //审核动作管理服务来处理各种情况
            MakerAuditResult bill = provider.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberId ?? 0,
                BillType = input.BillType,
                Maker = input.Maker ?? 0
            });
            // Goes further only when both verification and the maker audit succeed and the maker
            // is allowed to approve directly.
            if (result.IsSuccess() && bill.IsSuccess() && bill.IfAudit == IfAuditStatus.AuditedPass)//单据有权限审核
            {
                //写入预收审核的操作日志
                this.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, BillOperationType.AuditedPass, true);
                // Posting happens automatically only for a non-draft bill when the auto-pass limit
                // is on; otherwise the code falls through to the submitted message.
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Reuses Pass on the already-prepared input; PrepareData runs again, keeping
                    // the summary and working out the same totals.
                    BillResultOutput passResult = this.Pass(input);
                    // The AutoPass log is written only when posting actually succeeded.
                    if (passResult.Result.Type == MsgType.WithOk)
                    {
                        //记录备用：用于产生下推后硬缓存的关系
                        this.RecordBillOperationLog(input.BillNumberId ?? passResult.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, BillOperationType.AutoPass, false);
                    }
                    // The pass result is marked as approved whether or not posting succeeded, so
                    // the caller can see that the audit itself passed.
                    passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    // input.BillNumberId is known to be positive here because of the earlier
                    // check.
                    passResult.Result.BillNumberid = input.BillNumberId ?? 0;
                    return passResult;
                }
            }
            // NotMatchConditions reports that no audit was needed. A non-draft bill that was
            // approved but not auto-posted reports the audit as complete. Every other case reports
            // it as submitted.
            string Msg = result.Result(AuditingResult.NotMatchConditions) ? "\n 单据无需审核！" : (!input.Draft && result.IsSuccess() && bill.IsSuccess() && bill.IfAudit == IfAuditStatus.AuditedPass) ? "\n 单据审核完成！" : "\n 单据已经提交审核！";
            // Success is returned even when only submission happened, and the verifier's message
            // is passed on in MetaData.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = reason.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = result.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + Msg
            });
        }
    }
}
