/*
 * Shapes a discount promotion rule bill for output. User references become names such as
 * MakerName, while audit, create and invalid dates become strings and StartDate/EndDate stay
 * DateTime. It also adds values absent from the input bill, such as PartialPConfig, Sid,
 * SFullName, PriceDay, the rad flags and lowercase whichday fields, and it drops WhichWeek and
 * PromotionType. Its detail lists hold output counterparts of the input rows, and product rows use
 * PromotionDiscount_PTypeOutputEntity declared below.
 */
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;
using System;
using System.Collections.Generic;


namespace TelriDor.Web.CoreModules.Core.Sale.DiscountPromoRuleBill
{
    
    public class DiscountPromoRuleBillOutputEntity
    {
        public int ID { get; set; }
        public string BillCode { get; set; }
        public string FullName { get; set; }
        public int VIPConfig { get; set; }
        public int KConfig { get; set; }
        public int EConfig { get; set; }
        public int BConfig { get; set; }
        public int DBConfig { get; set; }
        public decimal Discount { get; set; }
        public int PConfig { get; set; }
        public int PartialPConfig { get; set; }
        public int NotIncludeBargains { get; set; }
        public int BillStatus { get; set; }        
        public string MakerName { get; set; }        
        public string AuditorName { get; set; }        
        /// <summary>
        /// These dates are strings, so their format is set by whatever fills them. An unset one is
        /// null rather than DateTime.MinValue.
        /// </summary>
        public string AuditDate { get; set; }        
        public string CreateDate { get; set; }       
        public string InvalidManName { get; set; }        
        public string InvalidDate { get; set; }        
        public DateTime StartDate { get; set; }        
        public DateTime EndDate { get; set; }        
        public string StartTime { get; set; }       
        /// <summary>
        /// Sid and SFullName have no counterpart on the input bill.
        /// </summary>
        public int Sid { get; set; }       
        public string SFullName { get; set; }       
        public string EndTime { get; set; }        
        public int PromoType { get; set; }       
        public string PriceDay { get; set; }        
       
        public int WhichDay { get; set; }        
        public string WhichDayOfWeek { get; set; }        
        public string Comment { get; set; }        
        public int EveryTue { get; set; }        
        public int EveryWed { get; set; }        
        public int EveryThur { get; set; }        
        public int EveryFri { get; set; }        
        public int EverySat { get; set; }        
        public int EverySun { get; set; }        
        public int EveryMon { get; set; }        
        /// <summary>
        /// The rad flags are bools that default to false. Nothing in this class links them to the
        /// weekday or whichday values.
        /// </summary>
        public bool rad1 { get; set; }       
        public bool rad2 { get; set; }        
        public bool rad3 { get; set; }        
        public bool rad31 { get; set; }        
        public bool rad32 { get; set; }       
      
       
        /// <summary>
        /// C# names are case-sensitive, so whichday, whichweek and whichdayofweek are separate
        /// members from WhichDay and WhichDayOfWeek. whichdayofweek is an int while WhichDayOfWeek
        /// is a string, so each pair must be set on its own.
        /// </summary>
        public int whichday { get; set; }       
        public int whichweek { get; set; }        
        public int whichdayofweek { get; set; }
        /// <summary>
        /// Like the input bill, these lists start empty but stay public, reassignable fields.
        /// PTypeDetails comes last here, unlike on the input bill, which does not affect how its
        /// members are accessed.
        /// </summary>
        public List<PromoRuleBill_VipOutputEntity> VipDetails = new List<PromoRuleBill_VipOutputEntity>();
        public List<PromoRuleBill_KTypeOutputEntity> KTypeDetails = new List<PromoRuleBill_KTypeOutputEntity>();
        public List<PromoRuleBill_ETypeOutputEntity> ETypeDetails = new List<PromoRuleBill_ETypeOutputEntity>();
        public List<PromoRuleBill_BTypeOutputEntity> BTypeDetails = new List<PromoRuleBill_BTypeOutputEntity>();
        public List<PromoRuleBill_BTypeOutputEntity> DBTypeDetails = new List<PromoRuleBill_BTypeOutputEntity>();
        public List<PromoRuleBill_STypeOutputEntity> STypeDetails = new List<PromoRuleBill_STypeOutputEntity>();
        public List<PromotionDiscount_PTypeOutputEntity> PTypeDetails = new List<PromotionDiscount_PTypeOutputEntity>();
    }

    public class PromotionDiscount_PTypeOutputEntity
    {
        public int PromoRuleID { get; set; }
        public int PID { get; set; }
        public string PTypeID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public decimal Discount { get; set; }
        public string Comment { get; set; }
        public decimal RetailPrice { get; set; }
        /// <summary>
        /// Sonnum is the only member this row adds over the input product row, and it has no
        /// __RowIndex.
        /// </summary>
        public int Sonnum { get; set; }
    }
}
