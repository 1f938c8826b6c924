/*
 * Holds one participating product row of a loaded discount promotion bill, which LoadBill maps
 * from PromotionDiscount_PTypeOutputEntity into DiscountPromoRuleBillOutput.PTypeDetails. Unlike
 * the input row, it carries Sonnum and has no __RowIndex.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Sale.DiscountPromoRuleBill;
using System;

namespace TelriDor.Web.CoreModules.Application.Sale.DiscountPromoRuleBill.Dtos
{
    /// <summary>
    /// 输入到界面
    /// </summary>
    [CreateMapFrom(typeof(PromotionDiscount_PTypeOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PromotionDiscount_PTypeDetailOutput
    {

        public Int32 PromoRuleID { get; set; }

        public Int32 PID { get; set; }

        public string PTypeID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// This per-row Discount is separate from the bill-level Discount, which NewBill sets to 1.
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        public decimal RetailPrice { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int Sonnum { get; set; }
    }
}
