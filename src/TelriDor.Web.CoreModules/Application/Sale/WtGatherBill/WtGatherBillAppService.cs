/*
 * Gathers what the sales collection bill service works with, taking the domain service and shared
 * calculator through the constructor as read-only properties.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Sale.WtGatherBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.WtGatherBill.Domain;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Application.Sale.WtGatherBill
{
    public class WtGatherBillAppService : IWtGatherBillAppService, ITransientDependency
    {
        /// <summary>
        /// Defaults to the container-wide log but stays settable.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public IWtGatherBillDomainService WtGatherBillDomainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Not assigned in the constructor, so it is null until set from outside.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }


     

        /// <summary>
        /// Stores both arguments as given, without null checks.
        /// </summary>
        public WtGatherBillAppService(
            IWtGatherBillDomainService wtGatherBillDomainService,
            IPublicAppCaculator publicAppCaculator)
        {
            WtGatherBillDomainService = wtGatherBillDomainService;
            PublicAppCaculator = publicAppCaculator;
        }
    }
}
