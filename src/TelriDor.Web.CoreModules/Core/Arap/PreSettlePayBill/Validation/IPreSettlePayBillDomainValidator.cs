using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Validation
{
    /// <summary>
    /// The advance payment's domain checks (save and pass).
    /// </summary>
    public interface IPreSettlePayBillDomainValidator : IDomainValidator
    {
    }
}
