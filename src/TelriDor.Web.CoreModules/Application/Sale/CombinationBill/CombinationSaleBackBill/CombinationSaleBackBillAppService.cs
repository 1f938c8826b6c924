/*
 * Validates and prepares a combination sale-return bill, then posts or saves it through the domain
 * service, and loads stored bills and details back as output DTOs. Pass and Save share one path.
 * An invalid input is returned as its own result. Otherwise the optional ValueHandler runs, then
 * PrepareData fills the comment, account amounts, maker and totals on the input in place. The
 * input is then mapped to a CombinationSaleBackBillEntity and handed to the domain. Domain results
 * and exceptions are both turned into a BillResultOutput, so callers get a result object rather
 * than an exception.
 */
using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBackBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using Castle.Core;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBackBill
{

    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class CombinationSaleBackBillAppService : ICombinationSaleBackBillAppService,
        ITransientDependency
    {
        /// <summary>
        /// Defaults to the shared log from IocInstance but can be replaced. Error returns an
        /// identifier, which the generic catch blocks add to the failure message only when it is
        /// non-empty.
        /// </summary>
        public ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;

        public ICombinationSaleBackBillDomainService CombinationSaleBackDomainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }

        public ICreateMapper mapper { get; set; }

        /// <summary>
        /// Optional: when null, Pass and Save skip null-value handling and go straight to
        /// PrepareData.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        public CombinationSaleBackBillAppService(ICombinationSaleBackBillDomainService combinationSaleBackDomainService, IPublicAppCaculator publicAppCaculator, ICreateMapper mapper)
        {
            CombinationSaleBackDomainService = combinationSaleBackDomainService;
            this.PublicAppCaculator = publicAppCaculator;
            this.mapper = mapper;
        }

        /// <summary>
        /// Posts the bill. A null domain result is logged and returned as a failure. A
        /// BillHandleResultException passes its own HandleResult back to the caller. Any other
        /// exception becomes a failure message that includes the log id when one was returned.
        /// </summary>
        public BillResultOutput Pass(CombinationSaleBackBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);
                // PrepareData changes the input in place, so it must run before mapping for the
                // derived comment, maker and totals to reach the entity.
                PrepareData(input);
                // The map configuration registers the header, combined-line, line and both
                // user-defined DTO types, so nested members are mapped along with the header.
                var entity = mapper.Map<CombinationSaleBackBillEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(CombinationSaleBackBillInput));
                    expression.CreateAutoAttributeMaps(typeof(CombinationSaleBackBillDetailCombineInput));
                    expression.CreateAutoAttributeMaps(typeof(CombinationSaleBackBillDetailInput));
                    expression.CreateAutoAttributeMaps(typeof(BillPublicService.UserDefine.Dto.UserDefineBillIndexDto));
                    expression.CreateAutoAttributeMaps(typeof(BillPublicService.UserDefine.Dto.UserDefineBillDetailDto));
                });
                var result = CombinationSaleBackDomainService.Pass(entity);
                if (result != null)
                    return new BillResultOutput(result);
                Logger.Error($"单据过账失败，billcode：{input.BillCode}");
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var id = Logger.Error($"单据过账异常，billcode：{input.BillCode}", ex);
                return BillResultOutput.Failed($"单据过账失败！{(!string.IsNullOrEmpty(id) ? $"异常ID：{id}" : string.Empty)}");
            }
        }

        /// <summary>
        /// Same flow as Pass except that the entity goes to the domain Save and the messages refer
        /// to saving. Preparation and mapping are identical, so both methods build the entity the
        /// same way.
        /// </summary>
        public BillResultOutput Save(CombinationSaleBackBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);
                PrepareData(input);
                var entity = mapper.Map<CombinationSaleBackBillEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(CombinationSaleBackBillInput));
                    expression.CreateAutoAttributeMaps(typeof(CombinationSaleBackBillDetailCombineInput));
                    expression.CreateAutoAttributeMaps(typeof(CombinationSaleBackBillDetailInput));
                    expression.CreateAutoAttributeMaps(typeof(BillPublicService.UserDefine.Dto.UserDefineBillIndexDto));
                    expression.CreateAutoAttributeMaps(typeof(BillPublicService.UserDefine.Dto.UserDefineBillDetailDto));
                });
                var result = CombinationSaleBackDomainService.Save(entity);
                if (result != null)
                    return new BillResultOutput(result);
                Logger.Error($"单据保存失败，billcode：{input.BillCode}");
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var id = Logger.Error($"单据保存异常，billcode：{input.BillCode}", ex);
                return BillResultOutput.Failed($"单据保存失败！{(!string.IsNullOrEmpty(id) ? $"异常ID：{id}" : string.Empty)}");
            }
        }

        /// <summary>
        /// Maps the loaded domain entity with the mapper's default configuration, with none of the
        /// attribute maps that Pass and Save register.
        /// </summary>
        public CombinationSaleBackBillOutput LoadBill(long billNumberID)
        {
            var entity = CombinationSaleBackDomainService.LoadBill(billNumberID);
            var item = mapper.Map<CombinationSaleBackBillOutput>(entity);
            return item;
        }

        [IgnoreValidationAttribute]
        public List<CombinationSaleBackBillDetailOutput> LoadDetail(string ids)
        {
            var entityResult = CombinationSaleBackDomainService.LoadDetail(ids);
            var resultdto = mapper.Map<List<CombinationSaleBackBillDetailOutput>>(entityResult);
            return resultdto;
        }

        /// <summary>
        /// Order matters: the comment uses names already on the input, account conversion sets
        /// TotalInMoney, and CaculateMoney then rebuilds header totals from the lines.
        /// DetailsCombination[0] is read first, so an empty list throws here and the callers' catch
        /// returns it as a failure.
        /// </summary>
        private void PrepareData(CombinationSaleBackBillInput input)
        {
            //自动生成备注
            input.Comment = AutoCreateComment(input.Comment, input.DetailsCombination[0].FullName, input.DealBName, input.EFullName);
            //计算多账户金额分摊
            CaculateMultAtype(input);
            //处理制单人
            DealChecke(input);
            //处理金额
            CaculateMoney(input);
            //其他
            OtherPrepare(input);
        }

        /// <summary>
        /// Keeps a non-empty comment. An empty or null one becomes a summary of the dealing unit,
        /// the first combined item and the handler only when AutoCreateResume is on; otherwise it
        /// comes back as an empty string.
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("【{0}】组合品销售退货【{1}】等：{2}", dealbname, fullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        private void CaculateMultAtype(CombinationSaleBackBillInput input)
        {
            // Runs when either a multi-account list or a single account id is present; null CID
            // and Rate are passed as 0.
            if (input.MultAType != null || input.AID != 0)
            {
                decimal curCurrency = 0;
                // ConvertAtype returns the converted account list and writes its total through
                // curCurrency, which becomes TotalInMoney.
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref curCurrency);
                input.TotalInMoney = curCurrency;
            }
        }

        //获取制单人id
        private void DealChecke(CombinationSaleBackBillInput input)
        {
            // With no maker name, Maker is left as supplied; otherwise both the id and the name
            // are replaced by what FetchCheckeId resolves.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int checkerID = 0;
                string checkerName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref checkerID, ref checkerName);
                input.Maker = checkerID;
                input.MakerName = checkerName;
            }
        }

        /// <summary>
        /// Rebuilds header totals from the detail lines. For opening bills it also fills the
        /// initial settled figures and derives SettleStyle and SettleState.
        /// </summary>
        private void CaculateMoney(CombinationSaleBackBillInput input)
        {
            //优惠金额原币
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
            decimal? totalComplete = 0;
            if (input.IsIni)
            {
                input.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
                input.IniNCompleteTotal = input.NCompleteTotal;
            }
            // Totals are reset before summing so a repeated preparation does not add onto old
            // values; null line amounts add 0.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.ServiceDiscountMoney = 0;
            input.NServiceDiscountMoney = 0;
            input.DiscountMoney = 0;
            input.NDiscountMoney = 0;
            input.TaxMoney = 0;
            input.NTaxMoney = 0;
            foreach (CombinationSaleBackBillDetailInput detail in input.Details)
            {
                input.TotalQty = input.TotalQty + Convert.ToDecimal(detail.Qty);
                input.TotalMoney = input.TotalMoney + Convert.ToDecimal(detail.TaxTotal == null ? 0 : detail.TaxTotal);
                input.NTotalMoney = input.NTotalMoney + Convert.ToDecimal(detail.NTaxTotal == null ? 0 : detail.NTaxTotal);
                if (input.IsIni)
                {
                    detail.IniCompleteQTY = detail.CompleteQTY;
                    // The opening settled amount of a line is CompleteQTY times NMPrice. For
                    // example, 3 and 12.5 give 37.5, which is then converted with the bill's CID
                    // and Rate.
                    detail.IniNCompleteTotal = detail.CompleteQTY * detail.NMPrice;
                    detail.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, detail.IniNCompleteTotal ?? 0, input.Rate ?? 0, "0");
                    // The opening amount is written to NCompleteTotal and its converted value to
                    // CompleteTotal of the line.
                    detail.NCompleteTotal = detail.IniNCompleteTotal;
                    detail.CompleteTotal = detail.IniCompleteTotal;
                    // Sums settled quantities; a positive sum later selects SettleStyle 2.
                    totalComplete = totalComplete + (detail.CompleteQTY ?? 0);
                }
                // Service lines add their discounts to the service discount totals and other lines
                // to the ordinary discount totals, while tax is summed for every line.
                if (detail.IsService)
                {
                    input.ServiceDiscountMoney = input.ServiceDiscountMoney + Convert.ToDecimal(detail.DiscountTotal == null ? 0 : detail.DiscountTotal);
                    input.NServiceDiscountMoney = input.NServiceDiscountMoney + Convert.ToDecimal(detail.NDiscountTotal == null ? 0 : detail.NDiscountTotal);
                }
                else
                {
                    input.DiscountMoney = input.DiscountMoney + Convert.ToDecimal(detail.DiscountTotal == null ? 0 : detail.DiscountTotal);
                    input.NDiscountMoney = input.NDiscountMoney + Convert.ToDecimal(detail.NDiscountTotal == null ? 0 : detail.NDiscountTotal);
                }
                input.TaxMoney = input.TaxMoney + Convert.ToDecimal(detail.TaxMoney == null ? 0 : detail.TaxMoney);
                input.NTaxMoney = input.NTaxMoney + Convert.ToDecimal(detail.NTaxMoney == null ? 0 : detail.NTaxMoney);
            }
            if (input.IsIni)
            {
                // Example: lines with NTaxTotal 60 and 40 give NTotalMoney 100. NCompleteTotal 30
                // with no settled quantity yields style 1 and state 1. NCompleteTotal 100 with a
                // settled quantity of 5 yields style 2 and state 2. NCompleteTotal 0 with no
                // quantity yields style 0 and state 0.
                if (input.NCompleteTotal == 0 && totalComplete == 0)
                {
                    input.SettleStyle = 0;
                    input.SettleState = 0;
                }
                else if (input.NCompleteTotal != 0 && totalComplete == 0)
                {
                    input.SettleStyle = 1;
                    if (input.NCompleteTotal < input.NTotalMoney)
                    {
                        input.SettleState = 1;
                    }
                    else if (input.NCompleteTotal == input.NTotalMoney)
                    {
                        input.SettleState = 2;
                    }
                }
                else if (totalComplete > 0)
                {
                    input.SettleStyle = 2;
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
        }


        private void OtherPrepare(CombinationSaleBackBillInput input)
        {
            input.AlertDay = input.AlertDay;
        }
    }
}
