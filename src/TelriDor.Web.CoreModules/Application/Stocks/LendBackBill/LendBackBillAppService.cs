/*
 * Exposes saving and posting of lend-back bills as an application service. Save and Pass each pass
 * five things to the shared StockIndexBillApp.Handle, typed to LendBackBillEntity, and return its
 * BillResultOutput: the input, the null-value handler, the logger, the matching domain-service
 * method and an operation label. The class is marked for ParameterValidationInterceptor, so calls
 * made through the container are intercepted before either method body runs.
 */
using Castle.Core;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Stocks.LendBackBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.LendBackBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;

namespace TelriDor.Web.CoreModules.Application.Stocks.LendBackBill
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class LendBackBillAppService : ILendBackBillAppService, ITransientDependency
    {
        public ILogger Logger { get; set; } = IocInstance.Log;
        public ILendBackBillDomainService LendBackBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// The constructor does not assign this, so it stays null unless its setter is used before
        /// Save or Pass hands it on.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        public LendBackBillAppService(ILendBackBillDomainService lendBackBillDomainService, IPublicAppCaculator publicAppCaculator)
        {
            this.LendBackBillDomainService = lendBackBillDomainService;
            this.PublicAppCaculator = publicAppCaculator;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public BillResultOutput Save(LendBackBillInput input) => StockIndexBillApp.Handle<LendBackBillEntity>(input, ValueHandler, Logger, LendBackBillDomainService.Save, "保存");

        /// <summary>
        /// 审核数据: saved and posted
        /// </summary>
        public BillResultOutput Pass(LendBackBillInput input) => StockIndexBillApp.Handle<LendBackBillEntity>(input, ValueHandler, Logger, LendBackBillDomainService.Pass, "过账");
    }
}
