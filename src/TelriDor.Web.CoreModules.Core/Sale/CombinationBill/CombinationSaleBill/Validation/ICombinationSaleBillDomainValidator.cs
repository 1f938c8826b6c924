/*
 * Extends IDomainValidator with VIP, promotion-filter and post-save virtual-stock checks.
 * DoPromoCheckFilter here takes no argument, while the service method of the same name takes the
 * bill entity.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Validation
{
    /// <summary>
    /// 验证器接口
    /// </summary>
    public interface ICombinationSaleBillDomainValidator : IDomainValidator
    {
        void VipValidation();

        void DoPromoCheckFilter();

        /// <summary>
        /// 保存后可用库存校验
        /// </summary>
        void ValidateVirtualStockAfterSave();
  }
}
