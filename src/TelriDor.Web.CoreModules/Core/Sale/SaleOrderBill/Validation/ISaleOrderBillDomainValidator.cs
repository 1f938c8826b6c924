/*
 * Adds VIP card and virtual stock checks to IDomainValidator for sale order bills.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Validation
{
    public interface ISaleOrderBillDomainValidator : IDomainValidator
    {
        /// <summary>
        /// VIP卡验证（1、验证VIP卡有效性、合法性；2、验证VIP卡预付款是否足够支付）
        /// </summary>
        void VipValidation();
        /// <summary>
        /// Takes no arguments, so it works on state the validator already holds.
        /// </summary>
        void ValidateVirtualStockAfterSave();
    }
}
