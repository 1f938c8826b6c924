/*
 * Extends the common domain validator contract with one extra step, an after-save virtual stock
 * check for packet bills.
 */
namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Validation
{
    public interface IPacketBillDomainValidator : Common.Validation.IDomainValidator
    {

        void ValidateVirtualStockAfterSave();
    }
}
