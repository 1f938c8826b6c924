/*
 * Application service for adjustment bills: it validates incoming bill data, recomputes amounts
 * and related fields, and hands the result to the domain service to save, post or load, wrapping
 * every outcome in a BillResultOutput. Save, Pass and Auditing all run the same preparation step
 * (PrepareData) before any mapping, so the stored entity always carries recalculated totals, the
 * generated summary, the resolved maker and converted auxiliary-currency values. Auditing stores
 * the audit verification, runs the maker audit and, when the bill passes and auto-posting is
 * enabled, calls Pass on the same input. LoadBill maps the domain result back and attaches
 * user-defined header and detail field values, and two SQL helpers look up posted bills and bill
 * row ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Domain;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;

namespace TelriDor.Web.CoreModules.Application.Arap.GatherAddBill
{
    /// <summary>
    /// 调账单(调账单)服务
    /// </summary>
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class GatherAddBillAppService : BillBaseAppService, IGatherAddBillAppService, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// 映射构建器
        /// </summary>
        private readonly Galbenia.AutoMappers.ICreateMapper mapper;

        /// <summary>
        /// 单据工具类
        /// </summary>
        protected TelriDor.Web.BillPublicService.AppServices.BillAppUtils billAppUtils;
        
        /// <summary>
        /// 调账单（调账单）领域服务
        /// </summary>
        public IGatherAddBillDomainService GatherAddBillDomainService
        {
            get;
        }

        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// 调账单（调账单）服务类
        /// </summary>
        public GatherAddBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            // Every dependency comes from the base class configuration or the IoC container, so
            // this constructor takes only the bill configuration; billAppUtils is built after the
            // base constructor has set Logger, defineManager and session.
            mapper = this.Configuration.Maper;
            this.GatherAddBillDomainService = IocManager.Resolve<IGatherAddBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            //实例化单据工具类
            billAppUtils = new TelriDor.Web.BillPublicService.AppServices.BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="input">单据实体参数</param>
        /// <returns>单据操作结果</returns>
        public BillResultOutput Save(GatherAddBillInput input)
        {
            // Invalid input returns its own validation result at once, before ValueHandler,
            // PrepareData or the domain service are touched.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                // ValueHandler may be null, in which case the input goes to PrepareData as
                // received.
                ValueHandler?.HandleObject(input);
                // PrepareData must run before mapping: it rewrites totals, Comment, Maker and
                // MultAType on the input, and the mapper copies those values into the entity. It
                // reads Details[0].FullName, so the input needs at least one detail line.
                PrepareData(input);
                var entity = mapper.Map<GatherAddBillEntity>(input);
                // A null result is treated as a failure and logged with the bill code; any
                // non-null result, success or error, is passed through unchanged.
                BillHandleResult result = GatherAddBillDomainService.Save(entity);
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
                // A BillHandleResultException carries a prepared BillHandleResult, so its result
                // is returned to the caller as is rather than turned into a generic message.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns a log id; when it is non-empty it is appended to the
                // message, e.g. "单据保存失败！异常ID：<id>", so users can quote it. An empty id leaves only
                // the base text.
                var errLogId = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception(
                    $"单据保存失败！{(!string.IsNullOrEmpty(errLogId) ? "异常ID：" + errLogId : string.Empty)}");
            }
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="input">单据实体参数</param>
        /// <returns>单据过账结果</returns>
        public BillResultOutput Pass(GatherAddBillInput input)
        {
            // Same flow as Save, except the entity goes to the domain Pass operation and the
            // messages speak of posting. Auditing also calls this method on input that PrepareData
            // has already processed, so the preparation runs a second time on those values.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                ValueHandler?.HandleObject(input);
                PrepareData(input);
                var entity = mapper.Map<GatherAddBillEntity>(input);
                BillHandleResult result = GatherAddBillDomainService.Pass(entity);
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
                var errLogId = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception(
                    $"单据过账失败！{(!string.IsNullOrEmpty(errLogId) ? "异常ID：" + errLogId : string.Empty)}");
            }
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID">单据ID</param>
        /// <returns>单据操作结果(单据实体)</returns>
        public GatherAddBillOutput LoadBill(long billNumberID)
        {
            // The domain service loads the bill, which is then mapped to the output DTO; the
            // user-defined fields below are filled on the mapped result, not on the domain object.
            var output = GatherAddBillDomainService.LoadBill(billNumberID);
            GatherAddBillOutput result = mapper.Map<GatherAddBillOutput>(output);
            List<AddebtBillDetailOutput> details = result.Details;
            TelriDor.Web.BillPublicService.UserDefine.QueryBillUserDefineDataProvider queryBillUserDefineDataProvider = new TelriDor.Web.BillPublicService.UserDefine.QueryBillUserDefineDataProvider();

            // 查询并加载表头自定义字段数据
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                // The header query is keyed by the bill's own identifiers, with KId fixed at 0;
                // the binding runs inside a database context created just for this lookup.
                var queryUseryDefiedEntity = new TelriDor.Web.BillPublicService.UserDefine.QueryBillSelectorIndexDto()
                {
                    BId = result.BID,
                    BillNumberId = result.BillNumberID,
                    BillType = result.BillType,
                    DealBId = result.DealBID,
                    DId = result.DID,
                    EId = result.EID,
                    KId = 0
                };
                queryBillUserDefineDataProvider.UserDefineIndexDataBind(queryUseryDefiedEntity, result);
            }
            // 查询并加载表体自定义字段数据
            var queryBillUserDefineDetailsDto = new TelriDor.Web.BillPublicService.UserDefine.QueryBillUserDefineDetailsDto()
            {
                BillNumberId = result.BillNumberID,
                BillType = result.BillType,
            };
            // All user-defined detail rows for the bill are fetched once, by bill number and type,
            // and then matched to each detail line below instead of querying once per line.
            IList<TelriDor.Web.BillPublicService.UserDefine.BillUserDefineEntity> getDetails = queryBillUserDefineDataProvider.GetDetailsData(queryBillUserDefineDetailsDto);

            // With no detail lines the fetched data is simply not bound.
            if (details.Count > 0)
            {
                details.ForEach(item =>
                {
                    queryBillUserDefineDataProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                });
            }

            return result;
        }

        /// <summary>
        /// 根据BillNumberId获取审核通过的过账后单据。
        /// </summary>
        public List<long> GetPassBillByBillnumberIds(long[] billnumberids, TelriDor.Web.Models.BillType biltype)
        {
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                // The ids go in as one comma-joined string split by dbo.f_split, so an input of
                // {5, 9} becomes "5,9". Ids that are missing, still drafts (draft=0 filter) or of
                // another bill type are left out of the returned list, and SQL gives no row order
                // here.
                string sql = "select billnumberid from Bill_ARAPIndex where billnumberid in (select a from dbo.f_split(@billnumberids,',')) and billtype =@biltype and draft=0";
                List<long> lstbillnumberids = conn.Query<long>(sql, new
                {
                    billnumberids = string.Join(",", billnumberids),
                    biltype
                }).ToList();
                return lstbillnumberids;
            }
        }

        /// <summary>
        /// 根据BillNumverId，Bid获取单据id
        /// </summary>
        public int GetBillIdByBidAndBillnumberId(long billnumberid, TelriDor.Web.Models.BillType biltype, int bid)
        {
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                string sql = "select id from Bill_AddebtBill where billnumberid = @billnumberid and bid=@bid and billtype =@biltype";
                // QueryFirstOrDefault takes the first matching row if several exist; a null result
                // means no row matched the bill number, bid and bill type.
                dynamic id = conn.QueryFirstOrDefault(sql, new { billnumberid, bid, biltype });
                // With no match, BillHandleResultException.ThrowError is called with the message
                // 获取明细ID失败 before the id column is read.
                if (id == null) BillHandleResultException.ThrowError(true, "获取明细ID失败");
                return (int)id.id;
            }
        }

        /// <summary>
        /// 保存前置准备
        /// </summary>
        private void PrepareData(GatherAddBillInput input)
        {
            //重新计算（随主单位）
            CaculateMoney(input);
            //自动生成摘要
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.NTotalMoney, input.CFullName, input.EFullName);
            //处理审核人
            DealChecke(input);
            // 计算辅币
            CaculateMultAtype(input);
        }

        /// <summary>
        /// 自动生成摘要
        /// </summary>
        private string AutoCreateComment(string comment, string FullName, decimal nTotalMoney, string CName, string efullname)
        {
            // An existing comment always wins. A generated summary is built only when the comment
            // is empty and AutoCreateResume is on; e.g. FullName "A", total 100 gives
            // "调账：在【A】等的往来账上盈利100…" followed by the two names. Otherwise the result is an empty
            // string.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return $"调账：在【{FullName}】等的往来账上盈利{nTotalMoney}{CName}：{efullname}";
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
        /// 辅币计算
        /// </summary>
        private void CaculateMultAtype(GatherAddBillInput input)
        {
            if (input.MultAType != null)
            {
                decimal Fix = default(decimal);
                // Null CID and Rate are passed as 0; the Fix value filled by the conversion is not
                // kept, only the converted MultAType is.
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref Fix);
            }
        }

        /// <summary>
        /// 处理审核人
        /// </summary>
        private void DealChecke(GatherAddBillInput input)
        {
            // Only a non-empty maker name is looked up. Both the id and the name are replaced by
            // what FetchCheckeId returns, so the input ends up with the name as the lookup reports
            // it.
            if (!string.IsNullOrEmpty(input.makername))
            {
                int Checke = 0;
                string CheckeName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.makername, ref Checke, ref CheckeName);
                input.Maker = Checke;
                input.makername = CheckeName;
            }
        }

        /// <summary>
        /// 处理修改人
        /// </summary>
        private void DealReviser(GatherAddBillInput input)
        {
            // Same lookup as DealChecke, applied to the reviser id and name.
            if (!string.IsNullOrEmpty(input.ReviserName))
            {
                int Reviser = 0;
                string ReviserName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.ReviserName, ref Reviser, ref ReviserName);
                input.Reviser = Reviser;
                input.ReviserName = ReviserName;
            }
        }

        /// <summary>
        /// 计算金额
        /// </summary>
        private void CaculateMoney(GatherAddBillInput input)
        {
            // The three header totals are reset first so that running this again, as Auditing
            // followed by Pass does, rebuilds them from the lines instead of adding to earlier
            // sums.
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.NCompleteTotal = 0;
            foreach (var item in input.Details)
            {
                if (item.Total != null)
                {
                    // Each non-null line amount is passed through DigitConfigExtension.ToTotal
                    // before it is summed, so the header totals are built from the adjusted line
                    // values.
                    item.Total = DigitConfigExtension.ToTotal(Convert.ToDecimal(item.Total));
                }
                if (item.NTotal != null)
                {
                    item.NTotal = DigitConfigExtension.ToTotal(Convert.ToDecimal(item.NTotal));
                }
                if (item.NCompleteTotal != null)
                {
                    item.NCompleteTotal = DigitConfigExtension.ToTotal(Convert.ToDecimal(item.NCompleteTotal));
                }
                //转优惠币
                input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
                //合计
                input.TotalMoney += item.Total.ToString() != null ? Convert.ToDecimal(item.Total) : 0;
                input.NTotalMoney += item.NTotal.ToString() != null ? Convert.ToDecimal(item.NTotal) : 0;
                // A line with no settled amount counts as zero in the running settled total.
                input.NCompleteTotal = (input.NCompleteTotal ?? 0) + (item.NCompleteTotal ?? 0);
                //期初计算
                if (input.IsIni)
                {
                    //结算金额（期初）
                    item.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, item.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
                    //默认期初结算金额
                    item.IniCompleteTotal = item.CompleteTotal;
                    // For opening-balance bills both settled amounts of a line start equal to its
                    // computed settled amounts, CompleteTotal being converted from NCompleteTotal
                    // with the bill's CID and Rate.
                    item.IniNCompleteTotal = item.NCompleteTotal;
                }
            }
            //结算方式（期初）
            if (input.IsIni)
            {
                // Worked cases for opening-balance bills with NTotalMoney 100: a settled total of
                // 0 gives style 0 and state 0; 40 gives style 1 and state 1 (partial); 100 gives
                // style 1 and state 2 (full).
                if (input.NCompleteTotal == 0)
                {
                    input.SettleStyle = 0;//0未收款付款
                    input.SettleState = 0;//表头结算状态  0未结算
                }
                else
                {
                    input.SettleStyle = 1;//收款付款
                    // When the settled total exceeds the bill total, neither branch matches and
                    // SettleState keeps the value it already had, while SettleStyle is still set
                    // to 1.
                    if (input.NCompleteTotal < input.NTotalMoney)
                    {
                        input.SettleState = 1;//表头结算状态  1部分结算
                    }
                    else if (input.NCompleteTotal == input.NTotalMoney)
                    {
                        input.SettleState = 2;//表头结算状态  2全额结算
                    }
                }
            }

            //结算金额（期初）
            if (input.IsIni)
            {
                // The header settled amount is converted only after the loop, from the finished
                // NCompleteTotal sum; a null sum converts as 0.
                input.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
            }
        }
        #region 单据审核和驳回

        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="input">单据实体参数</param>
        /// <returns>单据操作结果</returns>
        public BillResultOutput Auditing(GatherAddBillInput input)
        {
            // A null input and an unsaved bill (BillNumberId null or not above 0) are both
            // rejected with an error result before any preparation or audit call.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "GatherAddBillInput")
                });
            }
            if ((input.BillNumberId ?? 0) <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }
            // Preparation runs before mapping so the audit parameters carry the recalculated
            // amounts and resolved maker.
            PrepareData(input);

            // A separate AutoMapper configuration maps the input and its detail lines to the audit
            // parameter types; the local mapper hides the class field inside this method only.
            var config = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos.GatherAddBillInput, TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>();
                configExpression.CreateMap<TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos.GatherAddBillInputDetail, TelriDor.Web.BillPublicService.Auditing.AuditingReasonDetailsParams>();
            });

            var mapper = config.CreateMapper();

            TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams auditingParam = mapper.Map<TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>(input);
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditingParam.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditingParam.UserDefineDetail);
            // User-defined header and detail values are copied onto the audit parameters first,
            // because the verification is saved from auditingParam.
            var auditsaveResult = IocManager.Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>().SaveAuditingVerify(auditingParam);

            // An Error verification ends the call here with an error result naming the bill code
            // and the provider's message; no log entry or maker audit follows.
            if (auditsaveResult.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.Error))
            {
                //审核加载不出来，单据保存为草稿退出
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = auditingParam.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditsaveResult.Msg),
                });
            }
            //记录提交审核日志
            RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.Auditing, true);
            //执行提交审核
            var auditingManager = IocManager.Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingActionManager>();
            // The maker audit runs for every verification result other than Error, including one
            // where the bill needs no audit.
            var makerResult =
                auditingManager.MakerAudit(new TelriDor.Web.BillPublicService.Auditing.AuditingWayOfMakerParams
                {
                    BillNumberID = input.BillNumberId ?? 0,
                    BillType = input.BillType,
                    Maker = input.Maker ?? 0
                });
            // Pass is tried only when both the verification and the maker audit succeed and the
            // status is AuditedPass; in every other case the method falls through to the plain
            // success message.
            if (auditsaveResult.IsSuccess())
            {
                if (makerResult.IsSuccess() && makerResult.IfAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass)
                {
                    //记录审核通过日志
                    RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.AuditedPass, true);
                    // Auto-posting needs a non-draft bill and the LIMIT_AUDIT_BILL_AUTO_PASS
                    // setting; a draft that passes audit is logged as approved but not posted.
                    if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        // The posting result is returned whatever its outcome, but the AutoPass
                        // log entry is written only when it reports WithOk.
                        BillResultOutput passresult = this.Pass(input);
                        if (passresult.Result.Type == MsgType.WithOk)
                        {
                            //记录过账日志
                            RecordBillOperationLog(input.BillNumberId ?? passresult.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.AutoPass, false);
                        }
                        // The returned result is stamped as audited and given the input's bill
                        // number, or 0 when it has none.
                        passresult.Result.AuditStatu = TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass;
                        passresult.Result.BillNumberid = input.BillNumberId ?? 0;
                        return passresult;
                    }
                }
            }
            // Message choice: NotMatchConditions gives "no audit needed"; a non-draft bill that
            // passed both steps gives "audit completed"; anything else gives "submitted for
            // audit". The result is reported as success in all three cases.
            var auditMessage =
                auditsaveResult.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.NotMatchConditions)
                ? "\n 单据无需审核！"
                : (!input.Draft &&
                   auditsaveResult.IsSuccess() &&
                   makerResult.IsSuccess() &&
                   makerResult.IfAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass)
                    ? "\n 单据审核完成！"
                    : "\n 单据已经提交审核！";
            return
                new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = auditingParam.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithOk,
                    MetaData = auditsaveResult.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + auditMessage
                });
        }

        #endregion
    }
}
