/*
 * Saves and loads purchase invoice bills by preparing input for the domain service and mapping its
 * results back. Save returns the input's own validation result when it is invalid. Otherwise it
 * lets the optional ValueHandler fill defaults, rebuilds the comment and totals in PrepareData,
 * maps the input to BuyInvoiceBillEntity and hands it to BuyInvoiceBillDomainService.Save. A null
 * result or any exception is logged and turned into a BillResultOutput, so Save reports failures
 * instead of throwing. LoadBill maps the loaded entity to BuyInvoiceBillOutput and throws
 * MessageException when nothing is found.
 */
using Castle.Core;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.CoreModules.Application.Arap.BuyInvoiceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System;

namespace TelriDor.Web.CoreModules.Application.Arap.BuyInvoiceBill
{
    /// <summary>
    /// 采购发票应用层服务接口的实现。
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class BuyInvoiceBillAppService : IBuyInvoiceBillAppService, ITransientDependency
    {

        #region 构造函数。
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="buyInvoiceBillDomainService"></param>
        /// <param name="publicAppCaculator"></param>
        /// <param name="mapper"></param>
        public BuyInvoiceBillAppService(IBuyInvoiceBillDomainService buyInvoiceBillDomainService, IPublicAppCaculator publicAppCaculator, ICreateMapper mapper)
        {
            this.BuyInvoiceBillDomainService = buyInvoiceBillDomainService;
            this.PublicAppCaculator = publicAppCaculator;
            this.mapper = mapper;
        }
        #endregion

        #region IBuyInvoiceBillAppService接口的实现。
        /// <summary>
        /// 保存采购发票单据。
        /// </summary>
        /// <param name="input"></param>
        public BillResultOutput Save(BuyInvoiceBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();

            try
            {
                //赋于默认值
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);

                // Runs after the defaults so the comment and totals use filled-in values, and
                // before mapping so the entity receives the recalculated sums rather than those
                // sent by the client.
                PrepareData(input);

                var entity = mapper.Map<BuyInvoiceBillEntity>(input, expression =>
                {
                    // Registers maps for the header, the detail lines and both user-defined dto
                    // types, matching the Details, UserDefineIndex and UserDefineDetail members
                    // nested in the input.
                    expression.CreateAutoAttributeMaps(typeof(BuyInvoiceBillInput));
                    expression.CreateAutoAttributeMaps(typeof(BuyInvoiceBillDetailInput));
                    expression.CreateAutoAttributeMaps(typeof(BillPublicService.UserDefine.Dto.UserDefineBillIndexDto));
                    expression.CreateAutoAttributeMaps(typeof(BillPublicService.UserDefine.Dto.UserDefineBillDetailDto));
                });

                BillHandleResult result = BuyInvoiceBillDomainService.Save(entity);

                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                // A null result counts as a failure: it is logged with the bill code, and only a
                // generic message reaches the caller.
                Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException handleException)
            {
                Logger.Error(input.BillCode, handleException);
                // The exception carries the domain's own handle result, which is returned as-is so
                // its details are not replaced by the generic message.
                return new BillResultOutput(handleException.HandleResult);
            }
            catch (Exception ex)
            {
                var instId = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                // Logger.Error returns an instance id. When that id is non-empty it is appended
                // after the failure text so the log entry can be found; otherwise only the failure
                // text is returned.
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(instId) ? "异常ID：" + instId : string.Empty));
            }
        }

        /// <summary>
        /// 加载单据。
        /// </summary>
        /// <param name="billNumberID"></param>
        public BuyInvoiceBillOutput LoadBill(long billNumberID)
        {

            var outputentity = BuyInvoiceBillDomainService.LoadBill(billNumberID);

            // Unlike Save, a missing bill is signalled by throwing rather than by a result object.
            if (outputentity == null) throw new MessageException("单据不存在");

            var output = mapper.Map<BuyInvoiceBillOutput>(outputentity);

            return output;
        }
        #endregion

        #region 单据业务功能。

        /// <summary>
        /// Reads Details[0], so the input must carry at least one line; with none, the exception is
        /// caught by Save's general handler and reported as a failure.
        /// </summary>
        private void PrepareData(BuyInvoiceBillInput input)
        {
            // 自动创建备注
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.DealBName, input.EFullName);
            CaculateMoney(input);
        } 
        #endregion

        #region 私有函数。
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            // A non-empty comment is kept. An empty one becomes the generated text only when
            // AutoCreateResume is on, and otherwise an empty string, so a null comment never
            // reaches the mapper.
            if (string.IsNullOrEmpty(comment) && Config.UserConfigSetting.AutoCreateResume)
            {
                return string.Format("开具采购发票【{0}】等给【{1}】：{2}", fullname, dealbname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        private void CaculateMoney(BuyInvoiceBillInput input)
        {
            // The totals are reset and then summed from the lines, so values sent by the client
            // are overwritten. For example, lines with Qty 2 and 3 and TaxTotal 10 and 15 give
            // TotalQty 5 and TotalMoney 25. TotalMoney takes the tax-inclusive TaxTotal and
            // NTotalMoney takes NTaxTotal, while TaxTotalMoney, NTaxTotalMoney and NTotalInMoney
            // are left as sent.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            foreach (var d in input.Details)
            {
                input.TotalQty += d.Qty;
                input.TotalMoney += d.TaxTotal;
                input.NTotalMoney += d.NTaxTotal;
            }
        }
        #endregion

        #region 依赖服务属性。
        public IBuyInvoiceBillDomainService BuyInvoiceBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }

        public ICreateMapper mapper { get; set; }

        /// <summary>
        /// 默认值处理器，会根据单据类型赋与不同的默认值。
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// 日志处理。
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        #endregion
    }
}
