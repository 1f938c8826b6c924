/*
 * Gives the BuyOrderBill checks their own validator type; it adds nothing to IDomainValidator.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Validation
{
    public interface IBuyOrderBillDomainValidator : IDomainValidator
    {
    }
}
