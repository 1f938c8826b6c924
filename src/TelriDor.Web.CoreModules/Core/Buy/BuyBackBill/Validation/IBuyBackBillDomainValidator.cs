/*
 * Extends IDomainValidator with two parameterless checks, ValidateVirtualStockAfterSave and
 * CheckVirtualStock.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;


namespace TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Validation
{
    public interface IBuyBackBillDomainValidator : IDomainValidator
    {
        void ValidateVirtualStockAfterSave();
        void CheckVirtualStock();
    }
}
