using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Validation
{
    /// <summary>
    /// The sale invoice's domain checks (save).
    /// </summary>
    public interface ISaleInvoiceBillDomainValidator : IDomainValidator
    {
    }
}
