/*
 * Adds two parameterless stock checks to IDomainValidator for other-out bills:
 * ValidateVirtualStockAfterSave and CheckVirtualStock.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Validation
{
    public interface IOtherOutBillDomainValidator : IDomainValidator
    {
        void ValidateVirtualStockAfterSave();

        /// <summary>
        /// 柜台库存检查
        /// </summary>
        void CheckVirtualStock();

    }
}
