/*
 * Extends IDomainValidator with a single ValidateVirtualStockAfterSave check that takes no
 * arguments and returns nothing.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Validation
{
    public interface IOtherOutBillDomainValidator : IDomainValidator
    {
        void ValidateVirtualStockAfterSave();
    }
}
