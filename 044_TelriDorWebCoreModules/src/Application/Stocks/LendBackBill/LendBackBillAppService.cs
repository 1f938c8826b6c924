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
    /// <summary>
    /// Parameter validation runs through the interceptor before each service method.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class LendBackBillAppService : ILendBackBillAppService, ITransientDependency
    {
        public ILogger Logger { get; set; } = IocInstance.Log;
        public ILendBackBillDomainService LendBackBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// Only the domain service and the calculator come through the constructor; Logger and
        /// ValueHandler are settable properties.
        /// </summary>
        public LendBackBillAppService(ILendBackBillDomainService lendBackBillDomainService, IPublicAppCaculator publicAppCaculator)
        {
            this.LendBackBillDomainService = lendBackBillDomainService;
            this.PublicAppCaculator = publicAppCaculator;
        }
    }
}
