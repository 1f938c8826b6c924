using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Validation
{
    /// <summary>
    /// The receivable-reduce bill's domain checks (save and pass).
    /// </summary>
    public interface IGatherReduceBillDomainValidator : IDomainValidator
    {
    }
}
