/*
 * Extends IDomainValidator with one parameterless check, ValidateVirtualStockAfterSave, a name the
 * buy back bill validator also declares.
 */
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Validation
{
    public interface IBuyGoodsExchangeBillDomainValidator : IDomainValidator
    {
        void ValidateVirtualStockAfterSave();
    }
}
