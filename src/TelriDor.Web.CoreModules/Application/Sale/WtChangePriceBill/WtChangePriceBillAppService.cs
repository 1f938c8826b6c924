/*
 * Gathers what the sales price adjustment bill service works with: the domain service and shared
 * calculator arrive through the constructor and stay read-only. The logger defaults to the
 * container-wide log and can be replaced, and the null-value handler is settable.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Sale.WtChangePriceBill.Domain;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Application.Sale.WtChangePriceBill
{
    public class WtChangePriceBillAppService : IWtChangePriceBillAppService, ITransientDependency
    {
        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 服务
        /// </summary>
        public IWtChangePriceBillDomainService WtChangePriceBillDomainService { get; }

        /// <summary>
        /// 计算器
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// The constructor does not assign this, so it remains null until something sets it.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }




        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="wtChangePriceBillDomainService">注入服务</param>
        /// <param name="publicAppCaculator"></param>
        public WtChangePriceBillAppService(
            IWtChangePriceBillDomainService wtChangePriceBillDomainService,
            IPublicAppCaculator publicAppCaculator)
        {
            // Get-only properties like this one can only be assigned here; both arguments are
            // stored as given, without null checks.
            WtChangePriceBillDomainService = wtChangePriceBillDomainService;

            PublicAppCaculator = publicAppCaculator;
        }
    }
}
