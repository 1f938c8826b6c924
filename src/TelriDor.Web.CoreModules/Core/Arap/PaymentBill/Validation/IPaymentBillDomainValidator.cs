/*
 * Extends IDomainValidator with one parameterless method named CheckGatheringBillReBalance, the
 * same name the gathering bill validator declares.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation
{
    public interface IPaymentBillDomainValidator : IDomainValidator
    {
        void CheckGatheringBillReBalance();
    }
}
