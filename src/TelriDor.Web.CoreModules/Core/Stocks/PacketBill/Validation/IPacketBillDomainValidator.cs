/*
 * Adds two parameterless stock checks to IDomainValidator for packet bills:
 * ValidateVirtualStockAfterSave and CheckVirtualStock.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Validation
{
    public interface IPacketBillDomainValidator : IDomainValidator
    {
        void ValidateVirtualStockAfterSave();

        /// <summary>
        /// 柜台库存检查
        /// </summary>
        void CheckVirtualStock();

    }
}
