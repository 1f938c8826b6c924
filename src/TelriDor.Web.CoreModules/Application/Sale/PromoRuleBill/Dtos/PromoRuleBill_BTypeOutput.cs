/*
 * Holds one BType range row of a loaded promotion bill, mapped from
 * PromoRuleBill_BTypeOutputEntity. DiscountPromoRuleBillOutput uses this single type for both
 * BTypeDetails and DBTypeDetails.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos
{
    [CreateMapFrom(typeof(PromoRuleBill_BTypeOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PromoRuleBill_BTypeOutput
    {
        public int PromoRuleID { get; set; }

        public int BID { get; set; }

        public string BUserCode { get; set; }

        public string BFullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        public int Sonnum { get; set; }
    }
}
