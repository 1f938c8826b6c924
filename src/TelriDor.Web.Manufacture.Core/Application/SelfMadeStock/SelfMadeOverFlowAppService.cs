/*
 * Registers the shared self-made stock app service for overflow bills, with the same base class
 * and forwarded dependencies as SelfMadeLossAppService and no added members.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeStockIndex;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStock
{
    /// <summary>
    /// Matches the BillType member returned by SelfMadeOverFlowBillSaveObject; only this name sets
    /// it apart from the loss service.
    /// </summary>
    [IocServiceNamed("SELFMADE_OVERFLOW_VCHTYPE")]
    public class SelfMadeOverFlowAppService : SelfMadeStockAppService
    {
        public SelfMadeOverFlowAppService(IBillAppConfiguration configuration, ISelfMadeStockDomainService domainService, IPublicAppService publicAppService, SelfMadeStockBillSavePassProvider savePassProvider) : base(configuration, domainService, publicAppService, savePassProvider)
        {
        }
    }
}
