/*
 * Registers the shared self-made stock app service for loss bills. The constructor only forwards
 * its four dependencies to the base.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeStockIndex;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStock
{
    /// <summary>
    /// This name matches the BillType member returned by SelfMadeLossBillSaveObject.
    /// </summary>
    [IocServiceNamed("SELFMADE_LOSS_VCHTYPE")]
    public class SelfMadeLossAppService : SelfMadeStockAppService
    {
        public SelfMadeLossAppService(IBillAppConfiguration configuration, ISelfMadeStockDomainService domainService, IPublicAppService publicAppService, SelfMadeStockBillSavePassProvider savePassProvider) : base(configuration, domainService, publicAppService, savePassProvider)
        {
        }
    }
}
