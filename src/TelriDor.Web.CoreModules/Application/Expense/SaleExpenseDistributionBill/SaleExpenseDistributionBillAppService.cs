/*
 * Saves, posts and loads sale expense distribution bills, sitting between the client Dtos and the
 * domain service. Save and Pass run the same steps: return AsResult if the input is not valid, and
 * let the optional ValueHandler process the input. Next, PrepareData fills Maker and recomputes
 * TotalMoney in place, the input and both row lists are mapped to
 * SaleExpenseDistributionBillEntity, and the entity goes to the domain service. Whatever comes
 * back is wrapped in a BillResultOutput. A BillHandleResultException becomes a result built from
 * its HandleResult; any other exception is logged and reported as a failure carrying the log id.
 * LoadBill only fetches and maps.
 */
using System;
using Galbenia.Dependency;
using Galbenia.AutoMappers;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill.Dtos;
using TelriDor.Web.Core.Billings.Exceptions;
using AutoMapper;
using Castle.Core;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Languages;

namespace TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill
{
    /// <summary>
    ///销售运费分摊单AppService实现
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class SaleExpenseDistributionBillAppService : ISaleExpenseDistributionBillAppService, ITransientDependency
    {
        #region Service

        /// <summary>
        /// Does the actual save, post and load; this class only prepares the input and shapes the
        /// results.
        /// </summary>
        public ISaleExpenseDistributionBillDomainService SaleExpenseDistributionBillDomainService { get; }

        /// <summary>
        /// Used by DealChecke to turn makername into a maker id and full name.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        #endregion

        #region prop

        /// <summary>
        /// Set by the constructor but also publicly settable, so replacing it changes how every
        /// later Save, Pass and LoadBill call maps.
        /// </summary>
        public ICreateMapper mapper { get; set; }

        /// <summary>
        /// May stay null; Save and Pass skip the HandleObject step in that case.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }
        /// <summary>
        /// Defaults to IocInstance.Log. Its Error call returns an id string, which the general
        /// exception paths add to the failure message.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        #endregion

        #region ctor

        public SaleExpenseDistributionBillAppService(ISaleExpenseDistributionBillDomainService saleExpenseDistributionBillDomainService
        , IPublicAppCaculator publicAppCaculator, ICreateMapper mapper)
        {
            SaleExpenseDistributionBillDomainService = saleExpenseDistributionBillDomainService;
            PublicAppCaculator = publicAppCaculator;
	        this.mapper = mapper;
        }

        #endregion

        #region public api
        /// <summary>
        ///保存销售运费分摊单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(SaleExpenseDistributionBillInput input)
        {
            BillResultOutput result = null;

            // Checked before the try block, so invalid input is returned without logging and
            // without being changed.
            if (!input.IsValid)
                return input.AsResult();

            try
            {
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);

                // Runs before mapping so that the entity receives the looked-up Maker and the
                // recomputed TotalMoney and ShareFee values.
                PrepareData(input);

                // The callback creates attribute-based maps for the header and both row types, so
                // the detailsin and detailsout lists map along with the header.
                var entity = mapper.Map<SaleExpenseDistributionBillEntity>(input, cfg =>
                {
                    cfg.CreateAutoAttributeMaps(typeof(SaleExpenseDistributionBillInput));
                    cfg.CreateAutoAttributeMaps(typeof(SaleExpenseDistributionBillFeeInputDetail));
                    cfg.CreateAutoAttributeMaps(typeof(SaleExpenseDistributionBillSaleInputDetail));
                });

                var handleResult = SaleExpenseDistributionBillDomainService.Save(entity);
                // A null result from the domain service is treated as failure: it is logged with
                // the bill code and reported with a fixed message.
                if (handleResult != null)
                    result = new BillResultOutput(handleResult);
                else
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    result = BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                // This exception carries its own HandleResult, which goes back to the caller as-is
                // instead of a generic failure.
                Logger.Error(input.BillCode, ex);
                result = new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an id. When the id is non-empty it is appended after 异常ID：;
                // otherwise the message ends after the fixed text.
                var id = this.Logger.Error($"单据保存异常，billcode：{input.BillCode}", ex);
                result = BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty));
            }

            return result;
        }

        /// <summary>
        ///过账销售运费分摊单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Pass(SaleExpenseDistributionBillInput input)
        {
            BillResultOutput result = null;

            if (!input.IsValid)
                return input.AsResult();

            try
            {
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);

                PrepareData(input);

                var entity = mapper.Map<SaleExpenseDistributionBillEntity>(input, cfg =>
                {
                    cfg.CreateAutoAttributeMaps(typeof(SaleExpenseDistributionBillInput));
                    cfg.CreateAutoAttributeMaps(typeof(SaleExpenseDistributionBillFeeInputDetail));
                    cfg.CreateAutoAttributeMaps(typeof(SaleExpenseDistributionBillSaleInputDetail));
                });

                // Same steps as Save, except that the mapped entity goes to the domain service's
                // Pass.
                var handleResult = SaleExpenseDistributionBillDomainService.Pass(entity);
                if (handleResult != null)
                    result = new BillResultOutput(handleResult);
                else
                {
                    this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    result = BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                result = new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var id = this.Logger.Error($"单据过账异常，billcode：{input.BillCode}", ex);
                result = BillResultOutput.Failed("单据过账失败！" + (!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty));
            }

            return result;
        }

        /// <summary>
        ///加载销售运费分摊单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public SaleExpenseDistributionBillOutput LoadBill(long billNumberID)
        {
            // No null check; whatever the domain service returns is handed straight to the mapper.
            var entity = SaleExpenseDistributionBillDomainService.LoadBill(billNumberID);

            // Uses the overload without a config callback, unlike Save and Pass.
            return mapper.Map<SaleExpenseDistributionBillOutput>(entity);
        }
        #endregion

        #region private 

        /// <summary>
        ///准备单据保存前需要的数据
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(SaleExpenseDistributionBillInput input)
        {
            // Both steps change the input in place: DealChecke touches Maker and makername, and
            // CaculateMoney touches ShareFee and TotalMoney.
            DealChecke(input);
            CaculateMoney(input);
        }

        /// <summary>
        ///自动生成摘要
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="afullname"></param>
        /// <param name="ntotalinmoney"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string afullname, decimal ntotalinmoney, string efullname)
        {
            // There are three outcomes. An empty comment with UserConfigSetting.AutoCreateResume
            // on yields the generated text, so afullname A, 100 and efullname E give 【A】等费用100元：E.
            // A non-empty comment is returned unchanged, and an empty comment with the setting off
            // yields an empty string.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return $"【{afullname}】等费用{ntotalinmoney}元：{efullname}";
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }

            return string.Empty;
        }

        /// <summary>
        ///处理审核人
        /// </summary>
        private void DealChecke(SaleExpenseDistributionBillInput input)
        {
            if (!string.IsNullOrEmpty(input.makername))
            {
                // Start values for the ref lookup. Whatever FetchCheckeId leaves in them is
                // written back, so a lookup that sets nothing gives Maker 0 and an empty
                // makername.
                int pid = 0;
                string fullname = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.makername, ref pid, ref fullname);
                input.Maker = pid;
                input.makername = fullname;
            }
        }

        /// <summary>
        ///明细行金额计算
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(SaleExpenseDistributionBillInput input)
        {
            // Reset first so that any TotalMoney sent by the client is discarded.
            input.TotalMoney = 0m;

            foreach (var item in input.detailsout)
            {
                // Null fees stay null and count as 0 in the sum; fees of 10 and null give
                // TotalMoney 10 if ToTotal leaves 10 unchanged.
                if (item.ShareFee != null) item.ShareFee = item.ShareFee.Value.ToTotal();
                input.TotalMoney = input.TotalMoney + (item.ShareFee ?? 0m);
            }
        }
        #endregion
    }
}
