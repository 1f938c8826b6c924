using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Validation
{
    /// <summary>
    /// The receivable-add bill's domain checks (save and pass).
    /// </summary>
    public interface IGatherAddBillDomainValidator : IDomainValidator
    {
    }
}
