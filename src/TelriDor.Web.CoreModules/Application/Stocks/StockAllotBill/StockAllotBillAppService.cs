/*
 * Application service for stock allot bills. Save and Pass each hand the input to
 * StockIndexBillApp.Handle, along with the null-value handler, the logger, a domain-service method
 * as a delegate and an action label. The two operations run through the same pipeline and differ
 * only in the domain call and the label.
 */
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Repository;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Stocks.StockAllotBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Domain;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockAllotBill
{
    /// <summary>
    /// Castle interceptor attribute: when the service comes from the container, calls are wrapped
    /// by the parameter validation interceptor.
    /// </summary>
    [Interceptor(typeof(FrameWorks.Runtime.Validation.Method.ParameterValidationInterceptor))]
    public class StockAllotBillAppService : IStockAllotBillAppService, ITransientDependency
    {
        public IStockAllotBillDomainService StockAllotBillDomainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; } 

        /// <summary>
        /// Defaults to the shared container log, but it can be replaced after construction.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// The constructor does not set this. It stays null unless assigned afterwards, and it is
        /// passed unchanged to Handle.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        public StockAllotBillAppService(IStockAllotBillDomainService stockAllotBillDomainService, IPublicAppCaculator publicAppCaculator)
        {
            StockAllotBillDomainService = stockAllotBillDomainService;
            PublicAppCaculator = publicAppCaculator;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public BillResultOutput Save(StockAllotBillInput input) => StockIndexBillApp.Handle<StockAllotBillEntity>(input, ValueHandler, Logger, StockAllotBillDomainService.Save, "保存");

        /// <summary>
        /// 审核数据: saved and posted
        /// </summary>
        public BillResultOutput Pass(StockAllotBillInput input) => StockIndexBillApp.Handle<StockAllotBillEntity>(input, ValueHandler, Logger, StockAllotBillDomainService.Pass, "过账");
    }
}
