using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Validation
{
    /// <summary>
    /// 校验器接口
    /// </summary>
    public interface ILoseBillDomainValidator : IDomainValidator
    {
        /// <summary>
        /// 保存后的可用库存校验
        /// </summary>
        void ValidateVirtualStockAfterSave();
  }
}
