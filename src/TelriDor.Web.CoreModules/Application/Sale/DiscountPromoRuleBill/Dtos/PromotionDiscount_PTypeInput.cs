/*
 * Holds one participating product row as submitted in DiscountPromoRuleBillInput.PTypeDetails,
 * which Save maps to PromotionDiscount_PTypeEntity through the auto attribute maps it configures
 * for this type.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Sale.DiscountPromoRuleBill;
using System;

namespace TelriDor.Web.CoreModules.Application.Sale.DiscountPromoRuleBill.Dtos
{
    [CreateMapTo(typeof(PromotionDiscount_PTypeEntity))]
    public class PromotionDiscount_PTypeInput
    {
        /// <summary>
        /// __RowIndex has no counterpart in the output row, so LoadBill does not return it.
        /// </summary>
        public Int32 __RowIndex { get; set; }

        public Int32 PromoRuleID { get; set; }

        public Int32 PID { get; set; }

        public string PTypeID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public decimal Discount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        public Decimal RetailPrice { get; set; }
    }
}
