/*
 * Saves and loads combination sales order bills by turning an incoming header-with-rows input into
 * a domain entity and back. Save returns early when the input failed validation, optionally runs a
 * null-value handler, and then has PrepareData rewrite the input in place (comment, multi-account
 * data, maker, totals). Only after that does the mapper build the entity, so the entity carries
 * the recomputed values. The domain service does the persisting, and Save returns every failure,
 * thrown or not, as a BillResultOutput. LoadBill goes the other way, from the stored entity to an
 * output DTO.
 */
namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill
{
    using System;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.FrameWorks.Dtos;
    using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
    using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain;
    using TelriDor.Repository;
    using TelriDor.Web.BillPublicService.UserDefine;
    using TelriDor.Web.BillPublicService.UserDefine.Dto;
    using TelriDor.Web.Config;
    using Galbenia.AutoMappers;
    using TelriDor.Web.CoreModules.Application.Common.Caculator;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.Core.Billings.ValueHandlers;
    using TelriDor.Web.Core.Billings.Validation;
    using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill.Dtos;
    using Galbenia;
    using Galbenia.Dependency;
    using Castle.Core;

    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class CombinationOrderBillAppService : ICombinationOrderBillAppService, ITransientDependency
    {
        public ICombinationOrderBillDomainService CombinationOrderBillDomainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Defaults to null, and Save calls it only when something has assigned it.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; } = null;

        /// <summary>
        /// Its Error calls return an id string, which Save appends to the failure message when it
        /// is not empty.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        public ICreateMapper mapper { get; set; }
        public CombinationOrderBillAppService(ICombinationOrderBillDomainService combinationOrderBillDomainService, IPublicAppCaculator publicAppCaculator, ICreateMapper mapper)
        {
            this.CombinationOrderBillDomainService = combinationOrderBillDomainService;
            this.PublicAppCaculator = publicAppCaculator;
            this.mapper = mapper;
        }

        public BillResultOutput Save(CombinationOrderBillInput input)
        {
            // A failed validation returns before any input data is changed, with the result that
            // AsResult builds from the input.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                if (this.ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                // PrepareData mutates input, so it must run before mapping. An empty
                // DetailsCombination or a null Details throws inside it, and the general catch
                // below turns that into a failed result.
                PrepareData(input);
                // The config registers attribute-based maps for the header, both row types and the
                // two user-define DTOs, so nested rows and user-defined data are converted along
                // with the header.
                CombinationOrderBillEntity bill = mapper.Map<CombinationOrderBillEntity>(input, new MapperconfigExpression(expression => {
                    expression.CreateAutoAttributeMaps(typeof(CombinationOrderBillInput));
                    expression.CreateAutoAttributeMaps(typeof(CombinationOrderBillDetailCombineInput));
                    expression.CreateAutoAttributeMaps(typeof(CombinationOrderBillDetailInput));
                    expression.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                    expression.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));

                }));
                
                var result = this.CombinationOrderBillDomainService.Save(bill);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }

                this.Logger.Error("单据保存失败，billcode：" + input.Billcode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.Billcode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // The logger's id is appended only when it is non-empty; otherwise the message is
                // the plain failure text.
                var logIds = this.Logger.Error($"单据保存异常，billcode：{input.Billcode}", ex);
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(logIds) ? $"异常ID：{logIds}" : string.Empty));
            }
        }

        public CombinationOrderBillOutput LoadBill(long billNumberID)
        {
            // This method has no try/catch, so unlike Save, exceptions from loading or mapping
            // reach the caller.
            var entity = CombinationOrderBillDomainService.LoadBill(billNumberID);
            var output = mapper.Map<CombinationOrderBillOutput>(entity);
            return output;
        }


        private void PrepareData(CombinationOrderBillInput input)
        {
            // Reads only the first combination row's FullName, so DetailsCombination needs at
            // least one entry here.
            input.Comment = AutoCreateComment(input.Comment, input.DetailsCombination[0].FullName, input.DealBName, input.EFullName);
            this.CaculateMultAtype(input);
            this.DealChecke(input);
            this.CaculateMoney(input);
        }

        /// <summary>
        /// A non-empty comment is always kept. A null or empty one becomes a summary built from the
        /// first product name, DealBName and EFullName when AutoCreateResume is on, and an empty
        /// string otherwise, so the result is never null.
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("组合品销售订货【{0}】等给【{1}】：{2}", fullname, dealbname, efullname);
            }
            if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        private void CaculateMultAtype(CombinationOrderBillInput input)
        {
            // AID is nullable, and a null AID also satisfies != 0. The conversion is skipped only
            // when MultAType is null and AID is exactly 0.
            if (input.MultAType != null || input.AID != 0)
            {
                decimal totalInMoney = 0;
                // A null CID or Rate is passed as 0. ConvertAtype returns the new list and leaves
                // an accumulated amount in totalInMoney, which becomes TotalinMoney.
                input.MultAType = this.PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref totalInMoney);
                input.TotalinMoney = totalInMoney;
            }
        }

        private void DealChecke(CombinationOrderBillInput input)
        {
            // Both Maker and MakerName are overwritten with whatever FetchCheckeId leaves in the
            // ref variables, which start as 0 and an empty string.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int piD = 0;
                string userName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref piD, ref userName);
                input.Maker = piD;
                input.MakerName = userName;
            }
        }

        private void CaculateMoney(CombinationOrderBillInput input)
        {
            // The totals are reset first, so client-sent totals are discarded and rebuilt from
            // Details only; DetailsCombination rows are never summed.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            foreach (var item in input.Details)
            {
                // Convert.ToDecimal on a null decimal? gives 0, so missing values add nothing. For
                // example, rows with Qty 2 and 3 and TaxTotal 10 and null give TotalQty 5 and
                // TotalMoney 10.
                input.TotalQty += Convert.ToDecimal(item.Qty);
                input.TotalMoney += Convert.ToDecimal(item.TaxTotal);
                input.NTotalMoney += Convert.ToDecimal(item.NTaxTotal);
            }
        }
    }
}
