using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Validation
{
    /// <summary>
    /// The Wt send bill's domain checks (save and post).
    /// </summary>
    public interface IWtSendBillDomainValidator : IDomainValidator
    {
    }
}
