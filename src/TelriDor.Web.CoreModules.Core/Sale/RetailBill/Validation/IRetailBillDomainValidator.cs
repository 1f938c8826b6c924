/*
 * Extends IDomainValidator with VIP, promotion-filter and post-save virtual-stock checks. Its
 * DoPromoCheckFilter takes no argument, while the service method takes the entity.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBill.Validation
{
    /// <summary>
    /// 验证器接口
    /// </summary>
    public interface IRetailBillDomainValidator : IDomainValidator
    {
        void VipValidation();

        void DoPromoCheckFilter();

        /// <summary>
        /// 保存后可用库存校验
        /// </summary>
        void ValidateVirtualStockAfterSave();
  }
}
