using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Validation
{
    /// <summary>
    /// The purchase invoice's domain checks (save and pass).
    /// </summary>
    public interface IBuyInvoiceBillDomainValidator : IDomainValidator
    {
    }
}
