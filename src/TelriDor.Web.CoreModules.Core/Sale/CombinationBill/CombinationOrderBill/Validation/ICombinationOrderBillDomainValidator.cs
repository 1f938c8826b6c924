/*
 * Extends the shared IDomainValidator steps with two parameterless checks, VipValidation and
 * ValidateVirtualStockAfterSave, for combination order bills.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Validation
{
    /// <summary>
    /// 验证器接口
    /// </summary>
    public interface ICombinationOrderBillDomainValidator : IDomainValidator
    {
        void VipValidation();

        /// <summary>
        /// 保存后可用库存校验
        /// </summary>
        void ValidateVirtualStockAfterSave();
  }
}
