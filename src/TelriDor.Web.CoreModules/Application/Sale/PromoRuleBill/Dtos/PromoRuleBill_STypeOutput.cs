/*
 * Holds one SType range row of a loaded promotion bill, which LoadBill maps from
 * PromoRuleBill_STypeOutputEntity into DiscountPromoRuleBillOutput.STypeDetails, with its SID,
 * code, name, comment and Sonnum.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos
{
    [CreateMapFrom(typeof(PromoRuleBill_STypeOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PromoRuleBill_STypeOutput
    {
        public int PromoRuleID { get; set; }

        public int SID { get; set; }

        public string SUserCode { get; set; }

        public string SFullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        public int Sonnum { get; set; }
    }
}
