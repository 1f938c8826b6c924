/*
 * Holds the input shapes for saving a bargain-price promotion rule bill. The header carries the
 * schedule and config fields plus one list per kind of detail row. Each class is marked with
 * CreateMapTo so it maps to its entity counterpart. The app service registers these maps before it
 * maps the header together with its lists.
 */
using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos
{
    /// <summary>
    /// The mapping uses this attribute once BargainPricePromoRuleBillAppService calls
    /// CreateAutoAttributeMaps for this type.
    /// </summary>
    [CreateMapTo(typeof(BargainPricePromoRuleBillEntity))]
    public class BargainPricePromoRuleBillInput
    {
        public int ID { get; set; }
        public string BillCode { get; set; }

        public string FullName { get; set; }

        public int VIPConfig { get; set; }
        public int KConfig { get; set; }
        public int EConfig { get; set; }
        public int PConfig { get; set; }
        public int BConfig { get; set; }
        public int DBConfig { get; set; }
        public int BillStatus { get; set; }
        public int Maker { get; set; }
        public int Auditor { get; set; }
        public DateTime AuditDate { get; set; }
        public DateTime CreateDate { get; set; }
        public int InvalidMan { get; set; }
        public DateTime InvalidDate { get; set; }

        /// <summary>
        /// These dates are DateTime values here, while the output DTO holds them as yyyy-MM-dd
        /// strings, so the two shapes differ in type.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int SID { get; set; }

        /// <summary>
        /// The times are strings such as "00:00:00" or "23:59:00", which are the values NewBill
        /// fills in.
        /// </summary>
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int PromoType { get; set; }//单据类型

        /// <summary>
        /// Each weekday flag is an int, while the output also offers week1 to week7 as bools.
        /// </summary>
        public int EveryMon { get; set; }
        public int EveryTue { get; set; }
        public int EveryWed { get; set; }
        public int EveryThur { get; set; }
        public int EveryFri { get; set; }

        public int EverySat { get; set; }
        public int EverySun { get; set; }

        public int WhichDay { get; set; }
        public string WhichDayOfWeek { get; set; }
        public string Comment { get; set; }//备注
        /// <summary>
        /// This is spelled UIDType here, while the output DTO uses UidType.
        /// </summary>
        public int UIDType { get; set; }
        public int IsTaxPrice { get; set; }
        public int WhichWeek { get; set; }
        /// <summary>
        /// PromotionType 区分市场商品和分类商品  0:市场商品 1 品牌配送 2:分类商品
        /// </summary>
        public int PromotionType { get; set; }

        /// <summary>
        /// The detail lists are public fields, not properties, and each starts as an empty list, so
        /// it is null only if something assigns null.
        /// </summary>
        public List<PromoRuleBill_VipInput> VipDetails = new List<PromoRuleBill_VipInput>();
        public List<PromoRuleBill_KTypeInput> KTypeDetails = new List<PromoRuleBill_KTypeInput>();

        public List<PromoRuleBill_ETypeInput> ETypeDetails = new List<PromoRuleBill_ETypeInput>();

        public List<PromoRuleBill_PTypeInput> PTypeDetails = new List<PromoRuleBill_PTypeInput>();
        public List<PromoRuleBill_BTypeInput> BTypeDetails = new List<PromoRuleBill_BTypeInput>();
        /// <summary>
        /// DBTypeDetails reuses the B-type row class, so its rows have the same shape as the
        /// BTypeDetails rows.
        /// </summary>
        public List<PromoRuleBill_BTypeInput> DBTypeDetails = new List<PromoRuleBill_BTypeInput>();
        public List<PromoRuleBill_STypeInput> STypeDetails = new List<PromoRuleBill_STypeInput>();
    }

    [CreateMapTo(typeof(PromoRuleBill_VipEntity))]
    public class PromoRuleBill_VipInput
    {
        /// <summary>
        /// Every detail row carries __RowIndex next to PromoRuleID, which refers to the rule it
        /// belongs to.
        /// </summary>
        public int __RowIndex { get; set; }
        public int PromoRuleID { get; set; }
        public int VipTypeID { get; set; }
        public string Comment { get; set; }
    }
    [CreateMapTo(typeof(PromoRuleBill_KTypeEntity))]
    public class PromoRuleBill_KTypeInput
    {
        public int __RowIndex { get; set; }
        public int PromoRuleID { get; set; }
        public int KID { get; set; }
        public string Comment { get; set; }
    }
    [CreateMapTo(typeof(PromoRuleBill_ETypeEntity))]
    public class PromoRuleBill_ETypeInput
    {
        public int __RowIndex { get; set; }
        public int PromoRuleID { get; set; }
        public int EID { get; set; }
        public string Comment { get; set; }
    }
    [CreateMapTo(typeof(PromoRuleBill_PTypeEntity))]
    public class PromoRuleBill_PTypeInput
    {
        public int __RowIndex { get; set; }
        public int PromoRuleID { get; set; }

        public int PID { get; set; }
      
        /// <summary>
        /// The product is given both as the int PID and as the string PTypeID.
        /// </summary>
        public string PTypeID { get; set; }

        public int UID { get; set; }

       /// <summary>
       /// This is the promotion price for the row, held as a decimal.
       /// </summary>
       public decimal BargainPrice { get; set; }

        public string Comment { get; set; }
    
    }
    /// <summary>
    /// The map target is PromoRuleBill_PTypeDetailEntity, and this type is not in the list of types
    /// the app service registers for mapping.
    /// </summary>
    [CreateMapTo(typeof(PromoRuleBill_PTypeDetailEntity))]
    public class PromoRuleBill_PTypeDetailInput
    {
        public int __RowIndex { get; set; }
        public int PromoRuleID { get; set; }

        public int PromoStylePtype { get; set; }
        public int PromoStyleDiscount { get; set; }
        public decimal BuyTotal { get; set; }

        public decimal BuyQty { get; set; }
        public int InDatesNum { get; set; }

        public decimal DisCount { get; set; }
        public int PID { get; set; }
        public int BindPID { get; set; }
        public decimal Qty { get; set; }
        public decimal OtherTotal { get; set; }
        public int GiftTypeID { get; set; }
    }
    [CreateMapTo(typeof(PromoRuleBill_BTypeEntity))]
    public class PromoRuleBill_BTypeInput
    {
        public int __RowIndex { get; set; }
        public int PromoRuleID { get; set; }
        public int BID { get; set; }
        public string Comment { get; set; }
    }
    [CreateMapTo(typeof(PromoRuleBill_STypeEntity))]
    public class PromoRuleBill_STypeInput
    {
        public int __RowIndex { get; set; }
        public int PromoRuleID { get; set; }
        public int SID { get; set; }
        public string Comment { get; set; }
    }




}
