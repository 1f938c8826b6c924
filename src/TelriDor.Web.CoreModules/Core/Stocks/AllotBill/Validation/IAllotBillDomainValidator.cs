/*
 * Adds one parameterless virtual stock check to IDomainValidator for allot bills.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Validation
{
    public interface IAllotBillDomainValidator : IDomainValidator
    {
        void ValidateVirtualStockAfterSave();
    }
}
