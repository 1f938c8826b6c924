/*
 * Holds one discount promotion rule bill as the input model: header values keep user references as
 * int IDs and dates as DateTime, and detail rows sit in seven lists. The bill's PTypeDetails list
 * holds the PromotionDiscount_PTypeEntity rows declared below. The other lists use element types
 * from the PromoRuleBill.Domain namespace. Both classes only carry data and have no methods, so
 * all behaviour depends on the code that fills and reads them.
 */
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;
using System;
using System.Collections.Generic;


namespace TelriDor.Web.CoreModules.Core.Sale.DiscountPromoRuleBill
{
    public class DiscountPromoRuleBillEntity
    {
        public int ID { get; set; }
        public string BillCode { get; set; }
        public string FullName { get; set; }
        public int VIPConfig { get; set; }
        public int KConfig { get; set; }
        public int EConfig { get; set; }
        public int BConfig { get; set; }
        public int DBConfig { get; set; }
        public int BillStatus { get; set; }        
        public int Maker { get; set; }        
        public int Auditor { get; set; }        
        /// <summary>
        /// AuditDate, CreateDate, InvalidDate, StartDate and EndDate are non-nullable DateTime
        /// values, so a date never assigned holds DateTime.MinValue rather than null.
        /// </summary>
        public DateTime AuditDate { get; set; }        
        public DateTime CreateDate { get; set; }        
        public int InvalidMan { get; set; }        
        public DateTime InvalidDate { get; set; }   
        public DateTime StartDate { get; set; }        
        public DateTime EndDate { get; set; }        
        /// <summary>
        /// StartTime and EndTime are plain strings kept apart from the DateTime dates, so this
        /// class checks no time-of-day format.
        /// </summary>
        public string StartTime { get; set; }       
        public string EndTime { get; set; }        
        public int PromoType { get; set; }        
        /// <summary>
        /// The seven weekday markers are ints rather than bools, so any integer is accepted, and
        /// their meaning rests on the code that reads them.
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
        public string Comment { get; set; }        
        public int WhichWeek { get; set; }                
        public int PromotionType { get; set; }        
        public decimal Discount { get; set; }        
        public int PConfig { get; set; }
        public int NotIncludeBargains { get; set; }
        /// <summary>
        /// The detail collections are public fields that start as empty lists, so a new bill can be
        /// appended to without a null check. Because they are fields rather than properties, they
        /// can still be reassigned, including to null.
        /// </summary>
        public List<PromoRuleBill_VipEntity> VipDetails = new List<PromoRuleBill_VipEntity>();
        public List<PromoRuleBill_KTypeEntity> KTypeDetails = new List<PromoRuleBill_KTypeEntity>();
        public List<PromoRuleBill_ETypeEntity> ETypeDetails = new List<PromoRuleBill_ETypeEntity>();
        public List<PromotionDiscount_PTypeEntity> PTypeDetails = new List<PromotionDiscount_PTypeEntity>();
        public List<PromoRuleBill_BTypeEntity> BTypeDetails = new List<PromoRuleBill_BTypeEntity>();
        /// <summary>
        /// DBTypeDetails reuses the element type of BTypeDetails, so both lists hold rows of the
        /// same shape.
        /// </summary>
        public List<PromoRuleBill_BTypeEntity> DBTypeDetails = new List<PromoRuleBill_BTypeEntity>();
        public List<PromoRuleBill_STypeEntity> STypeDetails = new List<PromoRuleBill_STypeEntity>();
    }

    public class PromotionDiscount_PTypeEntity
    {
        /// <summary>
        /// __RowIndex appears only on this input row, and the output row carries Sonnum instead.
        /// </summary>
        public int __RowIndex { get; set; }

        public int PromoRuleID { get; set; }
        public int PID { get; set; }
        public string PTypeID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public decimal Discount { get; set; }
        public string Comment { get; set; }
        public decimal RetailPrice { get; set; }
    }
}
