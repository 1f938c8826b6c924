/*
 * Adds one parameterless virtual stock check to IDomainValidator for sale goods exchange bills.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Validation
{
    public interface ISaleGoodsExchangeBillDomainValidator : IDomainValidator
    {
        void ValidateVirtualStockAfterSave();
    }
}
