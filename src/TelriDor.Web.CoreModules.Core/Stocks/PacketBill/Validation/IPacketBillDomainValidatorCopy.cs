/*
 * Has the same shape as the OtherOutBill validator: IDomainValidator plus a parameterless
 * ValidateVirtualStockAfterSave check.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Validation
{
    public interface IPacketBillDomainValidator : IDomainValidator
    {
        void ValidateVirtualStockAfterSave();
    }
}
