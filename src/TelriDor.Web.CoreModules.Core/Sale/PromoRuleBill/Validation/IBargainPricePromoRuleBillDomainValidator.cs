using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Validation
{
    /// <summary>
    /// The bargain-price promotion rule's domain checks (save and post).
    /// </summary>
    public interface IBargainPricePromoRuleBillDomainValidator : IDomainValidator
    {
    }
}
