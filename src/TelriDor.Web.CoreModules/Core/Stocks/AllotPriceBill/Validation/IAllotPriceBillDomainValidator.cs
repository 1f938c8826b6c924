/*
 * Adds one parameterless virtual stock check to IDomainValidator for allot price bills.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Validation
{
    public interface IAllotPriceBillDomainValidator : IDomainValidator
    {
        void ValidateVirtualStockAfterSave();
    }
}
