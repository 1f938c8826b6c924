/*
 * Adds VIP card and virtual stock checks to IDomainValidator for combination order bills.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Validation
{
    public interface ICombinationOrderBillDomainValidator : IDomainValidator
    {
        /// <summary>
        /// VIP卡验证（1、验证VIP卡有效性、合法性；2、验证VIP卡预付款是否足够支付）
        /// </summary>
        void VipValidation();

        /// <summary>
        /// Takes no arguments and returns nothing, so it checks state the validator already holds.
        /// </summary>
        void ValidateVirtualStockAfterSave();
    }
}
