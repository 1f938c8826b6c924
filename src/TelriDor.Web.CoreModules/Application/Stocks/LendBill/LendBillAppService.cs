/*
 * Exposes saving and posting of lend bills as an application service. Save and Pass each pass five
 * things to the shared StockIndexBillApp.Handle, typed to LendBillEntity, and return its
 * BillResultOutput: the input, the null-value handler, the logger, the matching domain-service
 * method and an operation label. The class is marked for ParameterValidationInterceptor, so calls
 * made through the container are intercepted first.
 */
using Castle.Core;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Stocks.LendBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.LendBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.FrameWorks;
using Galbenia.AutoMappers;

namespace TelriDor.Web.CoreModules.Application.Stocks.LendBill
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class LendBillAppService : ILendBillAppService, ITransientDependency
    {
        public ILogger Logger { get; set; } = IocInstance.Log;
        public ILendBillDomainService LendBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// The constructor does not assign this, so it stays null unless its setter is used before
        /// Save or Pass passes it along.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        public LendBillAppService(ILendBillDomainService lendBillDomainService, IPublicAppCaculator publicAppCaculator)
        {
            this.LendBillDomainService = lendBillDomainService;
            this.PublicAppCaculator = publicAppCaculator;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public BillResultOutput Save(LendBillInput input) => StockIndexBillApp.Handle<LendBillEntity>(input, ValueHandler, Logger, LendBillDomainService.Save, "保存");

        /// <summary>
        /// 审核数据: saved and posted
        /// </summary>
        public BillResultOutput Pass(LendBillInput input) => StockIndexBillApp.Handle<LendBillEntity>(input, ValueHandler, Logger, LendBillDomainService.Pass, "过账");
    }
}
