/*
 * Adds only VipValidation to the shared IDomainValidator checks for combination sale-back bills.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Validation
{
    /// <summary>
    /// 验证器接口
    /// </summary>
    public interface ICombinationSaleBackBillDomainValidator : IDomainValidator
    {
        void VipValidation();
  }
}
