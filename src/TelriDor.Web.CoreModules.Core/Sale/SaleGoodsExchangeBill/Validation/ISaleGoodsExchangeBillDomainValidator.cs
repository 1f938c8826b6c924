using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Validation
{
    /// <summary>
    /// 验证器接口
    /// </summary>
    public interface ISaleGoodsExchangeBillDomainValidator : IDomainValidator
    {
        /// <summary>
        /// 保存后可用库存校验
        /// </summary>
        void ValidateVirtualStockAfterSave();
  }
}
