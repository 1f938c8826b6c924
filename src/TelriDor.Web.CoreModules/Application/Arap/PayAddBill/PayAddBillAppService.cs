/*
 * Saves, posts, loads and submits for audit one kind of bill, and also runs a few lookup queries
 * against the bill tables. Save and Pass follow the same pipeline: they check the input, run it
 * through ValueHandler and PrepareData, map it to PayAddBillEntity and hand it to the domain
 * service. Along that path, handled and unexpected exceptions are turned into BillResultOutput
 * results. Auditing runs PrepareData, submits the bill to the auditing provider and logs
 * operations; under certain conditions it then calls Pass. LoadBill maps the stored bill to
 * PayAddBillOutput and binds user-defined fields onto it, while each query helper opens its own
 * connection from IDbContextFactory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using Castle.Core;
using Castle.Windsor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Application.Arap.PayAddBill
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class PayAddBillAppService : BillBaseAppService, IPayAddBillAppService, Galbenia.Dependency.ITransientDependency
    {
        public IPayAddBillDomainService PayAddBillDomainService { get; }
        private readonly ICreateMapper mapper;
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// Built in the constructor from the base class's logger, define manager, DB factory and
        /// session. Within this class, only Auditing uses it, to copy user-defined index and detail
        /// data into the audit parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;

        #region 构造函数
        /// <summary>
        /// The base constructor runs first, so Configuration and IocManager must already be set
        /// when this body pulls the mapper and resolves the calculator and domain service.
        /// </summary>
        public PayAddBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            this.mapper = Configuration.Maper;
            this.PublicAppCaculator = this.IocManager.Resolve<IPublicAppCaculator>();
            PayAddBillDomainService = this.IocManager.Resolve<IPayAddBillDomainService>();
            this.billAppUtils = new BillAppUtils(Logger, defineManager, this.Configuration.DBFactory, this.session);
        }
        #endregion

        #region 保存单据
        /// <summary>
        /// An input that fails its own check is returned as its validation result. A null result
        /// from the domain service is logged and reported as a failure, and a
        /// BillHandleResultException returns the result it carries. Any other exception becomes an
        /// Exception result, and the logger's error id is appended to its message only when the
        /// logger returned a non-empty one.
        /// </summary>
        public BillResultOutput Save(PayAddBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                // ValueHandler may be null, in which case this step is skipped. PrepareData must
                // run before mapping because it rewrites the totals, Comment, Maker and MultAType
                // that the entity is built from.
                this.ValueHandler?.HandleObject(input);
                this.PrepareData(input);
                PayAddBillEntity addebtBillEntity = mapper.Map<PayAddBillEntity>(input);
                BillHandleResult result = PayAddBillDomainService.Save(addebtBillEntity);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException handleEx)
            {
                Logger.Error(input.BillCode, handleEx);
                return new BillResultOutput(handleEx.HandleResult);
            }
            catch (Exception ex)
            {
                string errId = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (string.IsNullOrEmpty(errId) ? string.Empty : "异常ID：" + errId));
            }
        }
        #endregion

        #region 过账(综合业务单据记账)
        /// <summary>
        /// Follows the same pipeline as Save but ends in the domain service's Pass. Auditing calls
        /// this method after already running PrepareData, so the preparation runs twice on that
        /// path. The totals are zeroed before summing, so they are not doubled, and by the second
        /// run the comment is already non-empty, so it is kept.
        /// </summary>
        public BillResultOutput Pass(PayAddBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                this.ValueHandler?.HandleObject(input);
                this.PrepareData(input);
                PayAddBillEntity addebtBillEntity = mapper.Map<PayAddBillEntity>(input);
                BillHandleResult result = PayAddBillDomainService.Pass(addebtBillEntity);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                Logger.Error("单据过账失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException handleEx)
            {
                Logger.Error(input.BillCode, handleEx);
                return new BillResultOutput(handleEx.HandleResult);
            }
            catch (Exception ex)
            {
                string errId = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);

                return BillResultOutput.Exception("单据过账失败！" + (string.IsNullOrEmpty(errId) ? string.Empty : "异常ID：" + errId));
            }
        }
        #endregion

        #region 加载单据
        /// <summary>
        /// Maps the stored bill, then binds user-defined index fields with KId fixed at 0. It
        /// fetches user-defined detail data once and reuses that one result for every detail row.
        /// </summary>
        public PayAddBillOutput LoadBill(long billNumberID)
        {
            PayAddBillOutputEntity acquire = PayAddBillDomainService.LoadBill(billNumberID);
            var allot = mapper.Map<PayAddBillOutput>(acquire);

            List<AddebtBillDetailOutput> detailList = allot.Details;

            QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
            // The database context scope wraps only the index binding; the detail data is fetched
            // after it has been disposed.
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                QueryBillSelectorIndexDto stockInIndex = new QueryBillSelectorIndexDto()
                {
                    BId = allot.BID,
                    BillNumberId = allot.BillNumberID,
                    BillType = allot.BillType,
                    DealBId = allot.DealBID,
                    DId = allot.DID,
                    EId = allot.EID,
                    KId = 0
                };

                provider.UserDefineIndexDataBind(stockInIndex, allot);
            }

            QueryBillUserDefineDetailsDto billUserDefineDetailsDto = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = allot.BillNumberID,
                BillType = allot.BillType,
            };

            var getDetails = provider.GetDetailsData(billUserDefineDetailsDto);

            // With no detail rows, the fetched detail data is simply not used.
            if (detailList.Count > 0)
            {
                detailList.ForEach(item =>
                {
                    provider.SetUserDefineDetailsDataBinder(getDetails, item);
                });
            }

            return allot;
        }
        #endregion

        #region 获取过胀的单据
        /// <summary>
        /// Joins the ids into one comma-separated string, and the SQL splits it back apart with
        /// dbo.f_split, so any number of ids travels as a single parameter. For example, ids 101
        /// and 205 are sent as "101,205". Only bills of the given type whose index row has draft=0
        /// come back.
        /// </summary>
        public List<long> GetPassBillByBillnumberIds(BillType biltype, params long[] billnumberids)
        {
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                string sql = @"select billnumberid from Bill_ARAPIndex where billnumberid in (select a from dbo.f_split(@billnumberids,',')) and billtype =@biltype and draft=0";
                var result = conn.Query<long>(sql, new { billnumberids = string.Join(",", billnumberids), biltype = biltype }).ToList();
                return result;
            }
        }
        #endregion

        #region 记账成本单根据单据id和客户Id获取明细Id
        /// <summary>
        /// Looks up the Bill_AddebtBill row matching the bill number, bid and bill type; if several
        /// rows match, QueryFirstOrDefault takes the first. When no row is found,
        /// BillHandleResultException.ThrowError is called with a message. The dynamic id is cast to
        /// int, so the column's value must unbox as int.
        /// </summary>
        public int GetBillIdByBidAndBillnumberId(long billnumberid, BillType biltype, int bid)
        {
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                string sql = @"select id from Bill_AddebtBill where billnumberid = @billnumberid and bid=@bid and billtype =@biltype";
                var result = conn.QueryFirstOrDefault(sql, new { billnumberid = billnumberid, bid = bid, biltype = biltype });
                if (result == null)
                    BillHandleResultException.ThrowError(true, "获取明细ID失败");
                var id = (int)result.id;
                return id;
            }
        }
        #endregion

        #region 获取关联的收款单据
        /// <summary>
        /// Returns the number and type of each money bill linked to the given goods bill through
        /// Bill_CompleteTotal. Because of the inner join, links whose money bill has no
        /// Bill_ARAPIndex row are dropped.
        /// </summary>
        public IHashObjectList GetQuoteMoneyBill(long billnumberid)
        {
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                string sql = @"select b.BillNumberId,b.billtype from Bill_CompleteTotal a inner join Bill_ARAPIndex b on a.MoneyBillNumberID = b.BillNumberId where a.GoodsBillNumberID=@billnumberid";
                var result = conn.Select(sql, new { billnumberid = billnumberid }, commandType: System.Data.CommandType.Text);
                return result;
            }
        }
        #endregion

        #region 私有方法定义
        #region 数据预处理
        /// <summary>
        /// The order matters. CaculateMoney fills NTotalMoney before the comment text uses it.
        /// Details[0] supplies the name in the comment, so the input needs at least one detail row.
        /// </summary>
        private void PrepareData(PayAddBillInput input)
        {
            this.CaculateMoney(input);

            input.Comment = this.AutoCreateComment(input.Comment, input.Details[0].FullName, input.NTotalMoney, input.CFullName, input.EFullName);

            this.DealChecke(input);

            this.CaculateMultAtype(input);
        }

        #region 自动填充备注
        /// <summary>
        /// A non-empty comment is kept as it is. An empty one is generated only when
        /// AutoCreateResume is on; otherwise the result is an empty string. Example: name A, amount
        /// 50 and a blank CName produce text containing A and 50 with a fixed default currency
        /// label in place of CName, followed by efullname.
        /// </summary>
        private string AutoCreateComment(string comment, string FullName, decimal nTotalMoney, string CName, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                string money = !string.IsNullOrWhiteSpace(CName) ? CName : "人民币";
                return string.Format("调账：在【{0}】等的往来账上亏损{1}{2}：{3}", FullName, nTotalMoney, money, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        #endregion 自动填充备注
        /// <summary>
        /// Skipped when MultAType is null, and a missing CID or Rate is passed as 0. The rate
        /// returned by reference is thrown away; only the converted MultAType is kept.
        /// </summary>
        private void CaculateMultAtype(PayAddBillInput input)
        {
            if (input.MultAType != null)
            {
                decimal rate = 0;
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref rate);
            }
        }

        /// <summary>
        /// An empty maker name leaves Maker as it was sent. Otherwise, Maker and makername are
        /// overwritten with whatever the lookup writes back, which stays 0 and empty if the lookup
        /// fills in nothing.
        /// </summary>
        private void DealChecke(PayAddBillInput input)
        {
            if (!string.IsNullOrEmpty(input.makername))
            {
                int mmid = 0;
                string mmname = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.makername, ref mmid, ref mmname);
                input.Maker = mmid;
                input.makername = mmname;
            }
        }

        #region 公共金额计算

        /// <summary>
        /// Rebuilds the header totals from zero on every call. Each row's non-null amounts are
        /// rounded with ToTotal and then summed, with nulls counted as zero. When IsIni is set,
        /// each row's CompleteTotal is converted from its NCompleteTotal, and SettleStyle and
        /// SettleState are derived from the header totals.
        /// </summary>
        private void CaculateMoney(PayAddBillInput input)
        {
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.NCompleteTotal = 0;

            foreach (var item in input.Details)
            {
                if (item.Total != null)
                {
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

                //优惠金额原币
                input.PreferenceMoney = this.PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");

                //单据原币金额
                input.TotalMoney += Convert.ToDecimal(item.Total ?? decimal.Zero);
                //单据本位币金额
                input.NTotalMoney += Convert.ToDecimal(item.NTotal ?? decimal.Zero);
                //核销金额
                input.NCompleteTotal = input.NCompleteTotal + (item.NCompleteTotal ?? decimal.Zero);

                if (input.IsIni)
                {
                    //核销金额原币
                    item.CompleteTotal = this.PublicAppCaculator.Currency(input.CID ?? 0, item.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
                    //价核销金额原币
                    item.IniCompleteTotal = item.CompleteTotal;
                    //价内核销金额本位币
                    item.IniNCompleteTotal = item.NCompleteTotal;
                }
            }

            // Example with NTotalMoney 100: NCompleteTotal 0 gives style 0 and state 0, 40 gives
            // style 1 and state 1, and 100 gives style 1 and state 2. If NCompleteTotal is above
            // NTotalMoney, style becomes 1 and SettleState keeps whatever value it already had.
            if (input.IsIni)
            {
                //入账方式
                if (input.NCompleteTotal == 0)
                {
                    input.SettleStyle = 0;
                    input.SettleState = 0;
                }
                else
                {
                    input.SettleStyle = 1; //已核销

                    if (input.NCompleteTotal < input.NTotalMoney)
                    {
                        input.SettleState = 1; //部分核销
                    }
                    else if (input.NCompleteTotal == input.NTotalMoney)
                    {
                        input.SettleState = 2; //全额核销
                    }
                }
            }

            if (input.IsIni)
            {
                // The header amount is converted from the summed base-currency total, after the
                // loop has finished.
                input.CompleteTotal = this.PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
            }
        }
        #endregion
        #endregion 数据预处理
        #endregion 私有方法定义

        #region 单据审核

        #region 单据审核，未审核直接过账，已审核单据不做跳转

        /// <summary>
        /// 单据保存并审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(PayAddBillInput input)
        {
            // Rejects a null input, and also a BillNumberId that is null, zero or negative,
            // because only a saved bill can be submitted for audit.
            if (input == null)
                return new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = string.Format("数据异常：{0}", nameof(PayAddBillInput)) });


            if ((input.BillNumberId ?? 0) <= 0)
                return new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = "提交审核的单据必须已经保存" });

            //数据预处理
            this.PrepareData(input);

            // Each call builds a separate mapper configuration, which maps the input and its
            // detail rows onto the audit parameter types. This local mapper hides the injected
            // field of the same name.
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<PayAddBillInput, AuditingReasonParams>();
                configExpression.CreateMap<PayAddBillInputDetail, AuditingReasonDetailsParams>();
            });

            var mapper = config.CreateMapper();
            var aduitInput = mapper.Map<AuditingReasonParams>(input);

            //账表自定义索引填充审核参数
            this.billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, aduitInput.UserDefineIndex);

            //账表自定义的明细数据填充审核参数
            this.billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, aduitInput.UserDefineDetail);

            // An Error result from this verification stops the method here, and the bill stays as
            // the draft that was already saved.
            var setAuditResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(aduitInput);


            if (setAuditResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = aduitInput.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, setAuditResult.Msg)
                });
            }

            //记录operationLog
            this.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, BillOperationType.Auditing, true);

            // The Auditing operation has already been logged at this point, whatever the
            // maker-audit outcome turns out to be.
            var auditingManager = IocManager.Resolve<IBillAuditingActionManager>();

            //获取单据的审核方式
            var auditMakerResult = auditingManager.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberId ?? 0,
                BillType = input.BillType,
                Maker = input.Maker ?? 0
            });

            if (setAuditResult.IsSuccess() && auditMakerResult.IsSuccess())
            {
                // The bill is posted only when both results succeed, the maker's audit has already
                // passed, the input is not a draft and LIMIT_AUDIT_BILL_AUTO_PASS is on.
                if (auditMakerResult.IfAudit == IfAuditStatus.AuditedPass)
                {
                    //已经存在审核通过的数据，代表此单据是综合业务单据，直接过账
                    this.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, BillOperationType.AuditedPass, true);

                    //单据记账
                    if (input.Draft == false && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        var passResult = this.Pass(input);

                        // The Pass operation is logged only when posting returned an OK result.
                        // The returned result then gets its audit status and bill number
                        // overwritten either way.
                        if (passResult.Result.Type == MsgType.WithOk)
                            this.RecordBillOperationLog(input.BillNumberId ?? passResult.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate,
                                input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney, BillOperationType.Pass, false);

                        passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                        passResult.Result.BillNumberid = input.BillNumberId ?? 0;

                        return passResult;
                    }
                }
            }

            // NotMatchConditions means the bill needs no audit. The "completed" text requires the
            // auto-pass conditions except the limit setting, so when that setting is off, an
            // already-passed non-draft bill is reported as audited without having been posted.
            var auditMessage = setAuditResult.Result(AuditingResult.NotMatchConditions) ? "\n 单据无需审核！" : (input.Draft == false && setAuditResult.IsSuccess() && auditMakerResult.IsSuccess() && auditMakerResult.IfAudit == IfAuditStatus.AuditedPass ? "\n 单据审核完成！" : "\n 单据已经提交审核！");
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = aduitInput.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = setAuditResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + auditMessage
            });
        }

        #endregion

        #endregion
    }
}
