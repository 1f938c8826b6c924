/*
 * Adds CheckGatheringBillReBalance to the shared IDomainValidator checks, so payment-bill
 * validators carry one extra parameterless check.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation
{
    public interface IPaymentBillDomainValidator : IDomainValidator
    {
        /// <summary>
        /// 应付重平校验
        /// </summary>
        void CheckGatheringBillReBalance();
  }
}
