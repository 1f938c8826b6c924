/*
 * Saves and loads sale invoice bills. Save validates the input, lets the base ValueHandler process
 * it, fills Comment and the header totals from the rows, and maps the input to
 * SaleInvoiceBillEntity for the domain service. Every outcome of a save, exceptions included, is
 * turned into a BillResultOutput. LoadBill reads through the same domain service and maps the
 * result to SaleInvoiceBillOutput.
 */
using System;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.CoreModules.Application.Arap.SaleInvoiceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;

namespace TelriDor.Web.CoreModules.Application.Arap.SaleInvoiceBill
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class SaleInvoiceBillAppService : BillBaseAppService, ISaleInvoiceBillAppService
    {
        public ISaleInvoiceBillDomainService SaleInvoiceBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        public ICreateMapper mapper { get; set; }
        public ILogger Logger { get; set; } = IocInstance.Log;

        public SaleInvoiceBillAppService(ISaleInvoiceBillDomainService saleInvoiceBillDomainService, IBillAppConfiguration billAppConfig, IPublicAppCaculator publicAppCaculator) : base(billAppConfig)
        {
            SaleInvoiceBillDomainService = saleInvoiceBillDomainService;
            PublicAppCaculator = publicAppCaculator;
            // The mapper comes from the base Configuration and is shared by Save and LoadBill.
            this.mapper = Configuration.Maper;
        }
        public BillResultOutput Save(SaleInvoiceBillInput input)
        {
            // Input that fails the attribute validators returns at once, without reaching the
            // domain service.
            if (!input.IsValid)
                return input.AsResult();

            try
            {
                ValueHandler?.HandleObject(input);
                // Must run before mapping so that the entity receives the rebuilt Comment and
                // totals. It also throws when Details is empty, and the generic catch below
                // reports that as a failed save.
                PrepareData(input);
                var entity = mapper.Map<SaleInvoiceBillEntity>(input, expression => {
                    expression.CreateAutoAttributeMaps(typeof(SaleInvoiceBillInput));
                    expression.CreateAutoAttributeMaps(typeof(SaleInvoiceBillDetailInput));
                });
                var handleResult = this.SaleInvoiceBillDomainService.Save(entity);
                // A null result from the domain save counts as a failure and is logged with the
                // bill code.
                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
   
                this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException ex)
            {
                // A bill-handling failure carries its own HandleResult, which is returned as is.
                this.Logger.Error(input.BillCode,ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var logId =this.Logger.Error("单据保存异常，billcode：" + input.BillCode,ex);
                // The log id is appended to the message only when Logger.Error returned a
                // non-empty one.
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(logId) ? "异常ID：" + logId : string.Empty));
            }
        }

        public SaleInvoiceBillOutput LoadBill(long billNumberID)
        {
            var data = SaleInvoiceBillDomainService.LoadBill(billNumberID);

            var result = mapper.Map<SaleInvoiceBillOutput>(data);

            return result;
        }

        private void PrepareData(SaleInvoiceBillInput input)
        {
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.DealBName, input.EFullName);

            this.CaculateMoney(input);
        }

        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            // There are three cases. With no comment and AutoCreateResume on, it builds a summary:
            // row name A, DealBName B and EFullName C give 开具销售发票【A】等给【B】：C. A given comment is
            // kept. Otherwise the result is an empty string.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("开具销售发票【{0}】等给【{1}】：{2}", fullname, dealbname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        private void CaculateMoney(SaleInvoiceBillInput input)
        {
            // The totals restart at zero, so client-sent values never add to the sums.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            foreach (var row in input.Details)
            {
                input.TotalQty += Convert.ToDecimal(row.Qty);
                input.TotalMoney += Convert.ToDecimal(row.TaxTotal);
                input.NTotalMoney += Convert.ToDecimal(row.NTaxTotal);
            }
        }



    }
}
