/*
 * Adds a post-save virtual stock check to the shared IDomainValidator steps, so implementers must
 * provide both sets.
 */
using TelriDor.Web.VipModules.Core.Common.Validation;

namespace TelriDor.Web.VipModules.Core.Billings.VipCreditsExchangeBill.Validation
{
    public interface IVipCreditsExchangeBillDomainValidator : IDomainValidator
    {
        void ValidateVirtualStockAfterSave();
    }
}
