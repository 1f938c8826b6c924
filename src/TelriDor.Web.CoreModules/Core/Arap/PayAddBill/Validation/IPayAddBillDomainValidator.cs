using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Validation
{
    /// <summary>
    /// The payable-add bill's domain checks (save and pass).
    /// </summary>
    public interface IPayAddBillDomainValidator : IDomainValidator
    {
    }
}
