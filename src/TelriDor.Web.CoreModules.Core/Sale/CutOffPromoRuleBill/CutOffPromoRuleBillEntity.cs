/*
 * Defines plain data holders for a cut-off promotion rule bill, with no behavior of their own.
 * CutOffPromoRuleBillEntity holds the bill's header, audit and schedule values, plus one list for
 * each kind of detail row. PromotionCutOff_PTypeEntity is the row type for its PTypeDetails list,
 * and each row carries its own CutOffPrice beside the bill-level one.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Sale.CutOffPromoRuleBill
{
    public class CutOffPromoRuleBillEntity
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
        /// These dates are non-nullable, so an unset AuditDate, CreateDate or InvalidDate reads as
        /// DateTime.MinValue, not null.
        /// </summary>
        public DateTime AuditDate { get; set; }
        public DateTime CreateDate { get; set; }
        public int InvalidMan { get; set; }
        public DateTime InvalidDate { get; set; }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Times of day are plain strings, unlike StartDate and EndDate, so nothing here parses
        /// them or checks their range.
        /// </summary>
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int PromoType { get; set; }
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
        public Decimal CutOffPrice { get; set; }
        public int UidType { get; set; }
        public int PConfig { get; set; }
        /// <summary>
        /// Each detail list starts empty rather than null, so rows can be added at once; as public
        /// fields, they can still be replaced with null.
        /// </summary>
        public List<PromoRuleBill_VipEntity> VipDetails = new List<PromoRuleBill_VipEntity>();
        public List<PromoRuleBill_KTypeEntity> KTypeDetails = new List<PromoRuleBill_KTypeEntity>();
        public List<PromoRuleBill_ETypeEntity> ETypeDetails = new List<PromoRuleBill_ETypeEntity>();
        public List<PromotionCutOff_PTypeEntity> PTypeDetails = new List<PromotionCutOff_PTypeEntity>();
        public List<PromoRuleBill_BTypeEntity> BTypeDetails = new List<PromoRuleBill_BTypeEntity>();
        /// <summary>
        /// DBTypeDetails reuses the row type of BTypeDetails.
        /// </summary>
        public List<PromoRuleBill_BTypeEntity> DBTypeDetails = new List<PromoRuleBill_BTypeEntity>();
        public List<PromoRuleBill_STypeEntity> STypeDetails = new List<PromoRuleBill_STypeEntity>();
    }

    public class PromotionCutOff_PTypeEntity
    {
        /// <summary>
        /// __RowIndex is a plain settable int that nothing here keeps in step with the row's
        /// position in the list.
        /// </summary>
        public int __RowIndex { get; set; }

        public int PromoRuleID { get; set; }
        public int PID { get; set; }
        public string PTypeID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Comment { get; set; }
        public decimal CutOffPrice { get; set; }
        public int Uid { get; set; }
    }
}
