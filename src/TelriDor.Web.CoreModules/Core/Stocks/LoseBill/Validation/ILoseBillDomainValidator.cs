/*
 * Adds one parameterless virtual stock check to IDomainValidator for lose bills.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Validation
{
    public interface ILoseBillDomainValidator : IDomainValidator
    {
        void ValidateVirtualStockAfterSave();
    }
}
