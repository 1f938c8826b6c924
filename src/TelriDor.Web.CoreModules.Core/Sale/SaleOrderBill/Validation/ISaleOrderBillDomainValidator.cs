/*
 * Extends IDomainValidator with two parameterless checks, VipValidation and
 * ValidateVirtualStockAfterSave, for sale orders.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Validation
{
    /// <summary>
    /// 验证器接口
    /// </summary>
    public interface ISaleOrderBillDomainValidator : IDomainValidator
    {
        void VipValidation();

        /// <summary>
        /// 保存后可用库存校验
        /// </summary>
        void ValidateVirtualStockAfterSave();
  }
}
