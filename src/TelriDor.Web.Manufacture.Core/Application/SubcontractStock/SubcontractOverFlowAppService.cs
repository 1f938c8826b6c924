/*
 * Supplies the subcontract-overflow bill service, registered under the name
 * SUBCONTRACT_OVERFLOW_VCHTYPE so that named lookups find it. Its behaviour is all inherited from
 * SubcontractStockAppService.
 */
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractStockIndex;
using TelriDor.Web.Models;
using Galbenia.Dependency;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStock
{
    /// <summary>
    /// 委外溢余
    /// </summary>
    [IocServiceNamed(nameof(BillType.SUBCONTRACT_OVERFLOW_VCHTYPE))]
    public class SubcontractOverFlowAppService : SubcontractStockAppService
    {
        /// <summary>
        /// Passes the configuration, domain service, public service and save-pass provider to the
        /// base class unchanged.
        /// </summary>
        public SubcontractOverFlowAppService(IBillAppConfiguration configuration
                               , ISubcontractStockDomainService domainService
            , IPublicAppService publicAppService, SubcontractStockBillSavePassProvider savePassProvider) : base(configuration, domainService, publicAppService, savePassProvider)
        {
        }

    }
    /// <summary>
    /// No members and only internal access; nothing here uses it.
    /// </summary>
    internal class SubcontractOverFlowBillSaveObject
    {
        /// <summary>
        /// The constructor is empty, so the type holds no state.
        /// </summary>
        public SubcontractOverFlowBillSaveObject()
        {
        }
    }
}
