/*
 * Adds VIP card, promotion-filter and virtual stock checks to IDomainValidator for combination
 * sale bills.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Validation
{
    public interface ICombinationSaleBillDomainValidator : IDomainValidator
    {
        /// <summary>
        /// VIP卡验证（1、验证VIP卡有效性、合法性；2、验证VIP卡预付款是否足够支付）
        /// </summary>
        void VipValidation();

        /// <summary>
        /// 促销结果筛选
        /// </summary>
        void DoPromoCheckFilter();

        /// <summary>
        /// Like the other checks here, it takes no arguments and returns nothing, so it works on
        /// the validator's own state.
        /// </summary>
        void ValidateVirtualStockAfterSave();
    }
}
