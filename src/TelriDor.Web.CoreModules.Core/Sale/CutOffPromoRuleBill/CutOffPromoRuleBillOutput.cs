/*
 * Defines CutOffPromoRuleBillOutputEntity, a second data-only shape of the cut-off promotion rule
 * bill, together with its product detail row. Unlike CutOffPromoRuleBillEntity, it gives the
 * maker, auditor and invalidating user as names, and the audit, creation and invalid dates as
 * strings. StartDate and EndDate stay DateTime. It adds members the other entity lacks, such as
 * Sid, SFullName, PriceDay, IsTaxPrice, PartialPConfig and the rad flags, and its detail lists use
 * output row types.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Sale.CutOffPromoRuleBill
{
    public class CutOffPromoRuleBillOutputEntity
    {
        public int ID { get; set; }
        public string BillCode { get; set; }
        public string FullName { get; set; }
        public int VIPConfig { get; set; }
        public int KConfig { get; set; }
        public int EConfig { get; set; }
        public int BConfig { get; set; }
        public int DBConfig { get; set; }
        public decimal CutOffPrice { get; set; }
        public int UidType { get; set; }
        public int PConfig { get; set; }
        public int PartialPConfig { get; set; }
        public int BillStatus { get; set; }
        public string MakerName { get; set; }
        public string AuditorName { get; set; }
        /// <summary>
        /// These dates are strings, so no DateTime parsing or MinValue default applies; unset
        /// values are null, and their format depends on whoever fills them.
        /// </summary>
        public string AuditDate { get; set; }
        public string CreateDate { get; set; }
        public string InvalidManName { get; set; }
        public string InvalidDate { get; set; }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string StartTime { get; set; }
        public int Sid { get; set; }
        public string SFullName { get; set; }
        public string EndTime { get; set; }
        public int PromoType { get; set; }
        public string PriceDay { get; set; }
        public int WhichDay { get; set; }
        public string WhichDayOfWeek { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// rad1 through rad32 are independent bools; nothing here makes them mutually exclusive, so
        /// more than one can be true at once.
        /// </summary>
        public bool rad1 { get; set; }
        public bool rad2 { get; set; }
        public bool rad3 { get; set; }
        public bool rad31 { get; set; }
        public bool rad32 { get; set; }
        /// <summary>
        /// whichday, whichweek and whichdayofweek are separate members from WhichDay and
        /// WhichDayOfWeek, because C# names are case-sensitive. Setting one never changes the
        /// other, and whichdayofweek is an int while WhichDayOfWeek is a string.
        /// </summary>
        public int whichday { get; set; }
        public int whichweek { get; set; }
        public int whichdayofweek { get; set; }
        public int IsTaxPrice { get; set; }

        public int EveryTue { get; set; }
        public int EveryWed { get; set; }
        public int EveryThur { get; set; }
        public int EveryFri { get; set; }
        public int EverySat { get; set; }
        public int EverySun { get; set; }
        public int EveryMon { get; set; }

        /// <summary>
        /// Detail lists start empty, not null, so results can be appended directly; DBTypeDetails
        /// shares its row type with BTypeDetails.
        /// </summary>
        public List<PromoRuleBill_VipOutputEntity> VipDetails = new List<PromoRuleBill_VipOutputEntity>();
        public List<PromoRuleBill_KTypeOutputEntity> KTypeDetails = new List<PromoRuleBill_KTypeOutputEntity>();
        public List<PromoRuleBill_ETypeOutputEntity> ETypeDetails = new List<PromoRuleBill_ETypeOutputEntity>();
        public List<PromoRuleBill_BTypeOutputEntity> BTypeDetails = new List<PromoRuleBill_BTypeOutputEntity>();
        public List<PromoRuleBill_BTypeOutputEntity> DBTypeDetails = new List<PromoRuleBill_BTypeOutputEntity>();
        public List<PromoRuleBill_STypeOutputEntity> STypeDetails = new List<PromoRuleBill_STypeOutputEntity>();
        public List<CutOffPromotion_PTypeOutputEntity> PTypeDetails = new List<CutOffPromotion_PTypeOutputEntity>();
    }

    /// <summary>
    /// Row type for PTypeDetails; compared with PromotionCutOff_PTypeEntity, it has no __RowIndex,
    /// names the user id UID instead of Uid, and adds a Unit string.
    /// </summary>
    public class CutOffPromotion_PTypeOutputEntity
    {
        public int PromoRuleID { get; set; }
        public int PID { get; set; }
        public string PTypeID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
        public string Comment { get; set; }
        public decimal CutOffPrice { get; set; }
    }
}
