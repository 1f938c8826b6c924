using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Validation
{
    /// <summary>
    /// The payable-reduce bill's domain checks (save and pass).
    /// </summary>
    public interface IPayReduceBillDomainValidator : IDomainValidator
    {
    }
}
