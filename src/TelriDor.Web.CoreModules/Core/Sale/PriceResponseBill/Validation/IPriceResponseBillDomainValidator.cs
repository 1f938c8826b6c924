using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Validation
{
    /// <summary>
    /// The price response bill's domain checks (save).
    /// </summary>
    public interface IPriceResponseBillDomainValidator : IDomainValidator
    {
    }
}
