/*
 * Runs Save and Pass through the same pipeline over a WtSendBillInput; the two differ only in the
 * domain call and their messages. An invalid input is returned as its own result. Otherwise an
 * optional null-value handler runs, and PrepareData rewrites the comment, resolves the maker and
 * recomputes the header totals from the details. The input is then mapped to WtSendBillEntity for
 * the domain service. A null domain result, a BillHandleResultException or any other exception
 * each becomes a BillResultOutput, so callers read the returned result instead of catching.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Sale.WtSendBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System;
using Castle.Core;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;


namespace TelriDor.Web.CoreModules.Application.Sale.WtSendBill
{
    /// <summary>
    /// The interceptor wraps calls on this service, but each method still checks IsValid itself.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class WtSendBillAppService : IWtSendBillAppService,ITransientDependency
    {
        public IWtSendBillDomainService WtSendBillDomainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }

        public ICreateMapper mapper { get; set; }

        /// <summary>
        /// Property-injected and optional; when it is null, the null-value pass is skipped.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// Defaults to the shared IocInstance.Log, so logging works without injection.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public WtSendBillAppService(IWtSendBillDomainService wtSendBillDomainService, IPublicAppCaculator publicAppCaculator, ICreateMapper mapper)
        {
            this.WtSendBillDomainService = wtSendBillDomainService;
            this.PublicAppCaculator = publicAppCaculator;
            this.mapper = mapper;
        }

        public BillResultOutput Save(WtSendBillInput input)
        {
            // Returns before any field is rewritten, so an invalid input reaches the caller
            // unchanged.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                if (ValueHandler != null)
                {
                    this.ValueHandler.HandleObject(new object[] { input });
                }

                // Must run before mapping, because the derived Comment, Maker and totals exist
                // only on the DTO until they are mapped onto the entity.
                PrepareData(input);

                // Maps are registered for both the header and the detail DTO, so the Details list
                // is mapped along with the header.
                var entity = mapper.Map<WtSendBillEntity>(input, new MapperconfigExpression(expression => {
                    expression.CreateAutoAttributeMaps(typeof(WtSendBillInput));
                    expression.CreateAutoAttributeMaps(typeof(WtSendBillInputDetail));
                }));

                var handleResult = WtSendBillDomainService.Save(entity);
                // A null result is treated as a failure and logged with the bill code.
                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                else
                {
                    this.Logger.Error("单据保存失败，billcode："+ input.BillCode);

                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException result)
            {
                // The domain reports business failures by throwing this exception, and its
                // HandleResult is returned as the bill result. This catch must come before the
                // general one, because C# requires the narrower type first.
                this.Logger.Error(input.BillCode,result);

                return new BillResultOutput(result.HandleResult);
            }
            catch (Exception ex)
            {
                // When the logger returns a non-empty id, it is appended to the message so the
                // failure can be matched with its log entry.
                var exceptionId = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty));

            }
        }


        /// <summary>
        /// Takes the same steps as Save but ends in the domain service's Pass.
        /// </summary>
        public BillResultOutput Pass(WtSendBillInput input)
        {
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                if (ValueHandler != null)
                {
                    this.ValueHandler.HandleObject(new object[] { input });
                }

                PrepareData(input);

                var entity = mapper.Map<WtSendBillEntity>(input, new MapperconfigExpression(expression => {
                    expression.CreateAutoAttributeMaps(typeof(WtSendBillInput));
                    expression.CreateAutoAttributeMaps(typeof(WtSendBillInputDetail));
                }));

                var handleResult = WtSendBillDomainService.Pass(entity);

                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                else
                {
                    this.Logger.Error("单据过账失败，billcode：" + input.BillCode);

                    return BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch (BillHandleResultException result)
            {
                this.Logger.Error(input.BillCode, result);

                return new BillResultOutput(result.HandleResult);
            }
            catch (Exception ex)
            {
                var exceptionId = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据过账失败！" + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty));

            }
        }

        /// <summary>
        /// Comment is built first and reads Details[0]. A null or empty Details list throws here,
        /// and the general catch of Save or Pass turns that into a failed result.
        /// </summary>
        private void PrepareData(WtSendBillInput input)
        {
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.BFullName, input.EFullName);

            DealChecke(input);
            CaculateMoney(input);
        }

        /// <summary>
        /// Three cases: a non-empty comment is kept; an empty one with AutoCreateResume on is
        /// filled from the fixed template using the first row's FullName, BFullName and EFullName;
        /// otherwise a null or empty comment becomes string.Empty.
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string bfullname, string efullname)
        {
            if (string.IsNullOrEmpty(comment)
                && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("委托【{0}】等给【{1}】：{2}", fullname, bfullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        private void DealChecke(WtSendBillInput input)
        {
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                // If FetchCheckeId leaves its ref arguments unchanged, Maker is stored as 0 and
                // MakerName as empty.
                int checker = 0;
                String checkername = String.Empty;
                this.PublicAppCaculator.FetchCheckeId(input.MakerName, ref checker, ref checkername);
                input.Maker = checker;
                input.MakerName = checkername;
            }
        }

        /// <summary>
        /// Resets each header sum to zero before adding, so calling this twice on the same input
        /// gives the same totals instead of doubling them.
        /// </summary>
        private void CaculateMoney(WtSendBillInput input)
        {

            // Null CID, NPreferenceMoney and Rate are passed to Currency as 0.
            input.PreferenceMoney = this.PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.ServiceDiscountMoney = 0;
            input.NServiceDiscountMoney = 0;
            input.DiscountMoney = 0;
            input.NDiscountMoney = 0;
            input.TaxMoney = 0;
            input.NTaxMoney = 0;

            // For example, rows (Qty 2, TaxTotal 100, DiscountTotal 5, service) and (Qty 1,
            // TaxTotal 50, DiscountTotal 3, not service) give TotalQty 3, TotalMoney 150,
            // ServiceDiscountMoney 5 and DiscountMoney 3.
            foreach (var detail in input.Details)
            {
                input.TotalQty += detail.Qty == null ? 0 : Convert.ToDecimal(detail.Qty);
                input.TotalMoney += (detail.TaxTotal == null ? 0 : Convert.ToDecimal(detail.TaxTotal));
                input.NTotalMoney += (detail.NTaxTotal == null ? 0 : Convert.ToDecimal(detail.NTaxTotal));
                if (detail.IsService)
                {
                    input.ServiceDiscountMoney += (detail.DiscountTotal == null ? 0 : Convert.ToDecimal(detail.DiscountTotal));
                    input.NServiceDiscountMoney += (detail.NDiscountTotal == null ? 0 : Convert.ToDecimal(detail.NDiscountTotal));
                }
                else
                {
                    input.DiscountMoney += (detail.DiscountTotal == null ? 0 : Convert.ToDecimal(detail.DiscountTotal));
                    input.NDiscountMoney += (detail.NDiscountTotal == null ? 0 : Convert.ToDecimal(detail.NDiscountTotal));
                }
                input.TaxMoney += (detail.TaxMoney == null ? 0 : Convert.ToDecimal(detail.TaxMoney));
                input.NTaxMoney += (detail.NTaxMoney == null ? 0 : Convert.ToDecimal(detail.NTaxMoney));
            }
        }

    }
}
