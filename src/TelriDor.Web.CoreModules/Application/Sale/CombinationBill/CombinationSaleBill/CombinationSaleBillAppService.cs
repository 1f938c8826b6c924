/*
 * Turns a combination-product sale bill input into a domain entity for the domain service to save,
 * post or store as a pre-promotion copy, and maps loaded entities back to output DTOs. Each write
 * path follows the same steps. It checks IsValid, lets the optional value handler process the
 * input, runs PrepareData, maps the input with explicit auto maps and calls the domain service.
 * PrepareData changes the input in place, in a fixed order: it fills the comment, converts
 * MultAType, resolves the maker, then rebuilds the header totals and, for opening bills, the
 * received amounts and settlement fields. Inside the try block, failures come back as
 * BillResultOutput values instead of propagating.
 */
using TelriDor;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using System;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill
{
    /// <summary>
    /// 组合品销售单应用服务派生类
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class CombinationSaleBillAppService : ICombinationSaleBillAppService, ITransientDependency
    {
        #region 业务工厂
        /// <summary>
        /// Domain service that does the actual save, post, load and promotion work; every public
        /// method here delegates to it.
        /// </summary>
        public ICombinationSaleBillDomainService CombinationSaleDomainService { get; }
        /// <summary>
        /// Supplies currency conversion, MultAType conversion and maker lookup to the PrepareData
        /// steps.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// Builds entities from inputs and outputs from entities; the write paths pass a
        /// configuration lambda, while the load and promotion-check paths call it without one.
        /// </summary>
        public ICreateMapper mapper { get; set; }
        /// <summary>
        /// The constructor never sets this, so it stays null unless assigned from outside, and each
        /// write path then skips it.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }
        /// <summary>
        /// Defaults to IocInstance.Log. Its Error overloads return a log ID string that the generic
        /// failure message can include.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        #endregion

        #region 业务方法
        /// <summary>
        /// ValueHandler and Logger are not parameters, so they keep their property values.
        /// </summary>
        public CombinationSaleBillAppService(ICombinationSaleBillDomainService combinationSaleDomainService, IPublicAppCaculator publicAppCaculator, ICreateMapper mapper)
        {
            this.CombinationSaleDomainService = combinationSaleDomainService;
            this.PublicAppCaculator = publicAppCaculator;
            this.mapper = mapper;
        }
        /// <summary>
        ///保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(CombinationSaleBillInput input)
        {
            // Runs before the try, so a failed IsValid returns its own result without logging, and
            // a null input throws here instead of being caught.
            if (!input.IsValid) return input.AsResult();

            try
            {
                // The handler sees the raw input before PrepareData changes it.
                if (ValueHandler != null) ValueHandler.HandleObject(new object[] { input });

                //数据预处理
                PrepareData(input);

                // Registers auto attribute maps for the header input, both detail input types and
                // the two user-defined DTO types, so the nested collections are configured for
                // this mapping.
                var combinationSaleBill = mapper.Map<CombinationSaleBillEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps<CombinationSaleBillInput>();
                    expression.CreateAutoAttributeMaps<CombinationSaleBillDetailCombineInput>();
                    expression.CreateAutoAttributeMaps<CombinationSaleBillDetailInput>();
                    expression.CreateAutoAttributeMaps<UserDefineBillIndexDto>();
                    expression.CreateAutoAttributeMaps<UserDefineBillDetailDto>();
                });

                //调用业务保存
                var handleResult = CombinationSaleDomainService.Save(combinationSaleBill);
                // A null result from the domain service is treated as failure: it is logged with
                // the bill code and a generic message is returned.
                if (handleResult != null) return new BillResultOutput(handleResult);

                Logger.Error($"单据保存失败，billcode：{input.BillCode}");
                return BillResultOutput.Failed($"单据保存失败！");
            }
            #region 单据保存异常处理

            catch (BillHandleResultException ex)
            {
                // This exception already carries a HandleResult, which is passed to the caller as
                // is, after logging with the bill code as the message.
                var logID = Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var logID = Logger.Error($"单据保存异常，billcode：{input.BillCode}", ex);
                // Adds the log ID only when one was returned; for example, ID "X" gives
                // "单据保存失败！异常ID：X", and with no ID the suffix is empty.
                return BillResultOutput.Failed($"单据保存失败！{(string.IsNullOrEmpty(logID) ? string.Empty : $"异常ID：{logID}")}");
            }

            #endregion
        }
        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Pass(CombinationSaleBillInput input)
        {
            // Same steps as Save; only the domain call (Pass) and the message wording differ.
            if (!input.IsValid) return input.AsResult();

            try
            {
                if (ValueHandler != null) ValueHandler.HandleObject(new object[] { input });

                //数据预处理
                PrepareData(input);

                // Same map configuration as Save, so any new nested DTO type must be added to all
                // three write paths.
                var combinationSaleBill = mapper.Map<CombinationSaleBillEntity>(input, expression => 
                {
                    expression.CreateAutoAttributeMaps<CombinationSaleBillInput>();
                    expression.CreateAutoAttributeMaps<CombinationSaleBillDetailCombineInput>();
                    expression.CreateAutoAttributeMaps<CombinationSaleBillDetailInput>();
                    expression.CreateAutoAttributeMaps<UserDefineBillIndexDto>();
                    expression.CreateAutoAttributeMaps<UserDefineBillDetailDto>();
                });

                //调用业务过账
                var handleResult = CombinationSaleDomainService.Pass(combinationSaleBill);
                // A null posting result is logged and turned into a generic posting failure.
                if (handleResult != null) return new BillResultOutput(handleResult);

                Logger.Error($"单据过账失败，billcode：{input.BillCode}");
                return BillResultOutput.Failed($"单据过账失败！");
            }
            #region 单据过账异常处理

            catch (BillHandleResultException ex)
            {
                var logID = Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var logID = Logger.Error($"单据过账异常，billcode：{input.BillCode}", ex);
                return BillResultOutput.Failed($"单据过账失败！{(string.IsNullOrEmpty(logID) ? string.Empty : $"异常ID：{logID}")}");
            }

            #endregion
        }
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public CombinationSaleBillOutput LoadBill(long billNumberID)
        {
            // The entity is mapped without a null check; what a missing bill produces depends on
            // the domain service and mapper.
            var entity = CombinationSaleDomainService.LoadBill(billNumberID);
            var result = mapper.Map<CombinationSaleBillOutput>(entity);
            return result;
        }
        /// <summary>
        /// 加载促销前单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public CombinationSaleBillOutput LoadBeforePromoBill(long billNumberID)
        {
            // Loads the stored pre-promotion copy of the bill instead of the current one, mapped
            // to the same output type.
            var entity = CombinationSaleDomainService.LoadBeforePromoBill(billNumberID);
            var result = mapper.Map<CombinationSaleBillOutput>(entity);
            return result;
        }
        /// <summary>
        /// 促销检查
        /// </summary>
        /// <param name="saleBill">单据</param>
        /// <returns></returns>
        public BillHandleResult DoPromoCheckFilter(CombinationSaleBillInput saleBill)
        {
            // Unlike the write paths, this skips IsValid, the value handler and PrepareData, and
            // maps without the explicit auto-map configuration, so the check sees the input
            // exactly as received.
            var entity = mapper.Map<CombinationSaleBillEntity>(saleBill);
            var res = CombinationSaleDomainService.DoPromoCheckFilter(entity);
            return res;
        }
        /// <summary>
        /// 保存促销前单据
        /// </summary>
        /// <param name="input">单据</param>
        /// <returns></returns>
        public BillResultOutput SaveBeforePromoteData(CombinationSaleBillInput input)
        {
            // Same steps as Save, but the domain call stores the pre-promotion version.
            if (!input.IsValid) return input.AsResult();

            try
            {
                if (ValueHandler != null) ValueHandler.HandleObject(new object[] { input });

                //数据预处理
                PrepareData(input);

                var combinationSaleBill = mapper.Map<CombinationSaleBillEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps<CombinationSaleBillInput>();
                    expression.CreateAutoAttributeMaps<CombinationSaleBillDetailCombineInput>();
                    expression.CreateAutoAttributeMaps<CombinationSaleBillDetailInput>();
                    expression.CreateAutoAttributeMaps<UserDefineBillIndexDto>();
                    expression.CreateAutoAttributeMaps<UserDefineBillDetailDto>();
                });

                //调用业务保存
                var handleResult = CombinationSaleDomainService.SaveBeforePromoteData(combinationSaleBill);
                // A null result is logged and reported with the same wording as Save.
                if (handleResult != null) return new BillResultOutput(handleResult);

                Logger.Error($"单据保存失败，billcode：{input.BillCode}");
                return BillResultOutput.Failed($"单据保存失败！");
            }
            #region 单据保存异常处理

            catch (BillHandleResultException ex)
            {
                var logID = Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var logID = Logger.Error($"单据保存异常，billcode：{input.BillCode}", ex);
                return BillResultOutput.Failed($"单据保存失败！{(string.IsNullOrEmpty(logID) ? string.Empty : $"异常ID：{logID}")}");
            }

            #endregion
        }
        /// <summary>
        /// 删除促销前单据
        /// </summary>
        /// <param name="beforePromoBillnumberID"></param>
        public void DoDeletePromoBillHis(long beforePromoBillnumberID)
        {
            // Passes the ID straight through; no result or error handling happens here.
            CombinationSaleDomainService.DoDeletePromoBillHis(beforePromoBillnumberID);
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 数据预处理
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(CombinationSaleBillInput input)
        {
            // Reads DetailsCombination[0], so an empty or null combination list throws. Inside the
            // write paths that exception reaches the general catch and becomes a failure result.
            // The comment step runs first, before any amounts are changed.
            input.Comment = AutoCreateComment(input.Comment, input.DetailsCombination[0].FullName, input.DealBName, input.EFullName);
            //表头税种转换数组
            CaculateMultAtype(input);
            //核对制单人
            DealChecke(input);
            //计算金额
            CaculateMoney(input);
            //其他预处理
            OtherPrepare(input);
        }
        /// <summary>
        /// 生成注释
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="fullname"></param>
        /// <param name="dealbname"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            // A generated comment is used only when none was given and the user setting allows it.
            // For example, names "A", "B" and "C" give "组合品销售【A】等给【B】：C".
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("组合品销售【{0}】等给【{1}】：{2}", fullname, dealbname, efullname);
            }

            if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }

            // A null comment with the setting off becomes an empty string.
            return string.Empty;
        }
        /// <summary>
        /// 其他预处理
        /// </summary>
        /// <param name="input"></param>
        private void OtherPrepare(CombinationSaleBillInput input)
        {
            input.AlertDay = input.AlertDay;
        }
        /// <summary>
        /// 表头税种转换数组
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMultAtype(CombinationSaleBillInput input)
        {
            // Converts when either a MultAType value or a non-zero AID is present; otherwise
            // TotalInMoney keeps its incoming value.
            if (input.MultAType != null || input.AID != 0)
            {
                decimal oTaxTotal = 0;
                // Missing CID or Rate are passed as 0. The converter reports the tax total through
                // the ref argument.
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref oTaxTotal);
                // The tax total from the conversion overwrites TotalInMoney.
                input.TotalInMoney = oTaxTotal;
            }
        }
        /// <summary>
        /// 核查制单人是否存在
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(CombinationSaleBillInput input)
        {
            // An empty maker name leaves Maker and MakerName as sent.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int id = 0;
                string outname = string.Empty;
                // The lookup fills id and outname by ref; if it leaves them unchanged, Maker
                // becomes 0 and MakerName becomes empty.
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref id, ref outname);
                input.Maker = id;
                input.MakerName = outname;
            }
        }
        /// <summary>
        /// 计算单据上的所有金额
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(CombinationSaleBillInput input)
        {
            //折后金额本币
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
            // Sums detail CompleteQTY values, which are quantities rather than money, and is used
            // only for the opening-bill settlement checks. Because it is nullable, a single null
            // CompleteQTY makes the whole sum null.
            decimal? completeTotal = 0;

            //期初累计收款
            if (input.IsIni)
            {
                //期初累计收款
                input.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
                // The header foreign amount is kept as given, while the local amount is converted
                // with the header CID and Rate.
                input.IniNCompleteTotal = input.NCompleteTotal;
                
            }
            //表头各种总数
            input.TotalQty = 0;
            // The totals are reset before summing, so running PrepareData again on the same input
            // gives the same totals instead of doubling them.
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.ServiceDiscountMoney = 0;
            input.NServiceDiscountMoney = 0;
            input.DiscountMoney = 0;
            input.NDiscountMoney = 0;
            input.TaxMoney = 0;
            input.NTaxMoney = 0;
            //计算表体总数
            foreach (var detail in input.Details)
            {
                // Null detail values count as 0 in each header sum.
                input.TotalQty += detail.Qty ?? 0;
                input.TotalMoney += detail.TaxTotal ?? 0;
                input.NTotalMoney += detail.NTaxTotal ?? 0;


                //期初累计收款
                if (input.IsIni)
                {
                    // For opening bills the detail received amount is rebuilt from quantity times
                    // foreign price, e.g. 3 completed at 20.00 gives 60.00 foreign, then converted
                    // with the header CID and Rate. The foreign and converted results are written to
                    // NCompleteTotal and CompleteTotal, overwriting whatever the caller sent.
                    detail.IniCompleteQTY = detail.CompleteQTY;
                    // If CompleteQTY or NMPrice is null, the product is null and the conversion
                    // below receives 0.
                    detail.IniNCompleteTotal = detail.CompleteQTY * detail.NMPrice;
                    detail.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, detail.IniNCompleteTotal ?? 0, input.Rate ?? 0, "0");
                    // From this point the foreign received amount holds the foreign value and the
                    // local received amount holds the converted value.
                    detail.NCompleteTotal = detail.IniNCompleteTotal;
                    detail.CompleteTotal = detail.IniCompleteTotal;
                    // With a null sum, none of the completeTotal comparisons below match, so
                    // SettleStyle and SettleState keep their incoming values.
                    completeTotal += detail.CompleteQTY;
                }


                //计算服务折扣/折扣
                if (detail.IsService == true)
                {
                    // Only an explicit true counts as service; false or null go to the ordinary
                    // discount totals.
                    input.ServiceDiscountMoney += detail.DiscountTotal ?? 0;
                    input.NServiceDiscountMoney += detail.NDiscountTotal ?? 0;
                }
                else
                {
                    input.DiscountMoney += detail.DiscountTotal ?? 0;
                    input.NDiscountMoney += detail.NDiscountTotal ?? 0;
                }

                #region 指标拆分的税额
                // Tax is summed for every detail, whether or not it is a service line.
                input.TaxMoney += detail.TaxMoney ?? 0;
                input.NTaxMoney += detail.NTaxMoney ?? 0;
                #endregion
            }

            #region 期初总数,判断单据是当前结算状态
            if (input.IsIni)
            {
                // Compares the header foreign received amount and the detail quantity sum against
                // 0. A negative quantity sum matches no branch.
                if (input.NCompleteTotal == 0 && completeTotal == 0)
                {
                    // Nothing received at header or detail level gives style 0 and state 0.
                    input.SettleStyle = 0;
                    input.SettleState = 0;
                }
                else if (input.NCompleteTotal != 0 && completeTotal == 0)
                {
                    // A header received amount with no detail quantities gives style 1. A null
                    // NCompleteTotal also lands here, because null != 0, but then neither state
                    // comparison matches.
                    input.SettleStyle = 1;
                    // State 1 means less than NTotalMoney was received and state 2 means exactly
                    // that amount; a larger amount leaves SettleState unchanged. For example, 100
                    // received on 100 gives state 2.
                    if (input.NCompleteTotal < input.NTotalMoney)
                    {
                        input.SettleState = 1;
                    }
                    else if (input.NCompleteTotal == input.NTotalMoney)
                    {
                        input.SettleState = 2;
                    }
                }
                else if (completeTotal > 0)
                {
                    // Any positive detail quantity gives style 2, whatever the header amount. For
                    // example, NCompleteTotal 40, NTotalMoney 100 and one detail with CompleteQTY
                    // 2 give style 2 and state 1.
                    input.SettleStyle = 2;
                    // The same state rules as style 1 apply, again compared against the header
                    // NTotalMoney.
                    if (input.NCompleteTotal < input.NTotalMoney)
                    {
                        input.SettleState = 1;
                    }
                    else if (input.NCompleteTotal == input.NTotalMoney)
                    {
                        input.SettleState = 2;
                    }
                }
            }
            #endregion
        }
        #endregion
    }
}
