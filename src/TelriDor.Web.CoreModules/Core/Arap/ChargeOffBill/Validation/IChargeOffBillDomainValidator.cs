using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Validation
{
    /// <summary>
    /// The charge-off bill's domain checks (save and pass).
    /// </summary>
    public interface IChargeOffBillDomainValidator : IDomainValidator
    {
    }
}
