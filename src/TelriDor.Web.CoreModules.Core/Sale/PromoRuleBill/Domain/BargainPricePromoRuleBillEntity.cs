/*
 * Plain data types for bargain price promo rule bills, with no behaviour.
 * BargainPricePromoRuleBillEntity carries the header fields and seven detail lists. Each list's
 * row type holds at least a PromoRuleID, an ID and a comment.
 * BargainPricePromoRuleBillOutputEntity and its output rows mirror that shape, but use names
 * instead of person IDs and strings for some dates. All output row types except the VIP one add
 * user codes, full names and a Sonnum.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain
{
    public class BargainPricePromoRuleBillEntity
    {
        public int ID { get; set; }

        public String BillCode { get; set; }

        public String FullName { get; set; }

        /// <summary>
        /// The six Config integers are plain ints with no range check, so any value reaches the
        /// code that reads them, including 0 when unset.
        /// </summary>
        public int VIPConfig { get; set; }

        public int KConfig { get; set; }

        public int EConfig { get; set; }

        public int PConfig { get; set; }

        public int BConfig { get; set; }

        public int DBConfig { get; set; }

        public int BillStatus { get; set; }

        public int Maker { get; set; }

        public int Auditor { get; set; }

        /// <summary>
        /// These dates are non-nullable DateTime, so a bill that was never audited or invalidated
        /// still carries default(DateTime), 0001-01-01 00:00:00, unless a value is assigned.
        /// </summary>
        public DateTime AuditDate { get; set; }

        public DateTime CreateDate { get; set; }

        public int InvalidMan { get; set; }

        public DateTime InvalidDate { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// StartTime and EndTime are strings, not TimeSpan, so this type does not check their
        /// format; only the date parts above are typed.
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

        /// <summary>
        /// WhichDay and WhichWeek are ints but WhichDayOfWeek is a string, so moving it to the
        /// output entity's int whichdayofweek needs an explicit conversion.
        /// </summary>
        public int WhichDay { get; set; }

        public String WhichDayOfWeek { get; set; }

        public String Comment { get; set; }

        public int UIDType { get; set; }

        public int IsTaxPrice { get; set; }
        public int WhichWeek { get; set; }

        public int PromotionType { get; set; }
        /// <summary>
        /// The detail lists are public fields initialised to empty lists, so a newly created bill
        /// never has a null list and rows can be added at once; a caller can still assign null.
        /// </summary>
        public List<PromoRuleBill_VipEntity> VipDetails = new List<PromoRuleBill_VipEntity>();

        public List<PromoRuleBill_KTypeEntity> KTypeDetails = new List<PromoRuleBill_KTypeEntity>();

        public List<PromoRuleBill_ETypeEntity> ETypeDetails = new List<PromoRuleBill_ETypeEntity>();

        public List<PromoRuleBill_PTypeEntity> PTypeDetails = new List<PromoRuleBill_PTypeEntity>();

        public List<PromoRuleBill_BTypeEntity> BTypeDetails = new List<PromoRuleBill_BTypeEntity>();

        /// <summary>
        /// DBTypeDetails reuses PromoRuleBill_BTypeEntity, so its rows carry a BID just as
        /// BTypeDetails rows do; only the list that holds a row tells the two apart.
        /// </summary>
        public List<PromoRuleBill_BTypeEntity> DBTypeDetails = new List<PromoRuleBill_BTypeEntity>();

        public List<PromoRuleBill_STypeEntity> STypeDetails = new List<PromoRuleBill_STypeEntity>();

    }

    /// <summary>
    /// PromoRuleID links each row to a bill, but nothing in these types keeps it equal to the
    /// parent's ID, so the code that fills the lists must set it.
    /// </summary>
    public class PromoRuleBill_VipEntity
    {
        public int PromoRuleID { get; set; }

        public int VipTypeID { get; set; }

        public string Comment { get; set; }

    }

    public class PromoRuleBill_KTypeEntity
    {

        public int PromoRuleID { get; set; }

        public int KID { get; set; }

        public string Comment { get; set; }

    }

    public class PromoRuleBill_ETypeEntity
    {
        public int PromoRuleID { get; set; }

        public int EID { get; set; }

        public string Comment { get; set; }

    }

    public class PromoRuleBill_PTypeEntity
    {
        /// <summary>
        /// __RowIndex appears only on the P type rows and the P type detail rows.
        /// </summary>
        public int __RowIndex { get; set; }

        public int PromoRuleID { get; set; }

        public int PID { get; set; }

        public string PTypeID { get; set; }

        public int UID { get; set; }

        public decimal BargainPrice { get; set; }

        public string Comment { get; set; }


    }


    public class PromoRuleBill_BTypeEntity
    {
        public int PromoRuleID { get; set; }

        public int BID { get; set; }

        public string Comment { get; set; }

    }
    public class PromoRuleBill_STypeEntity
    {
        public int PromoRuleID { get; set; }

        public int SID { get; set; }

        public string Comment { get; set; }

    }

    /// <summary>
    /// Per-row condition and reward figures for a rule, tied to it by PromoRuleID.
    /// </summary>
    public class PromoRuleBill_PTypeDetailEntity
    {
        public int __RowIndex { get; set; }

        public int PromoRuleID { get; set; }

        //购物单据情形类型 1数量 2金额
        public int PromoStylePtype { get; set; }

        /// <summary>
        /// 整单优惠类型 1 打折  2 按金额优惠
        /// </summary>
        public int PromoStyleDiscount { get; set; }

        //满XXX
        public decimal BuyTotal { get; set; }

        //购物数量
        public decimal BuyQty { get; set; }

        //过去天数
        public int InDatesNum { get; set; }
        //折扣 
        public decimal DisCount { get; set; }

        public int PID { get; set; }

        public int BindPID { get; set; }

        public decimal Qty { get; set; }

        public decimal OtherTotal { get; set; }

        public int GiftTypeID { get; set; }
    }





    /// <summary>
    /// AuditDate, CreateDate and InvalidDate are strings here, so their format is fixed by whoever
    /// fills the entity, while StartDate and EndDate stay typed.
    /// </summary>
    public class BargainPricePromoRuleBillOutputEntity
    {
        public int ID { get; set; }

        public String BillCode { get; set; }

        public String FullName { get; set; }

        public int VIPConfig { get; set; }

        public int KConfig { get; set; }

        public int EConfig { get; set; }

        public int PConfig { get; set; }

        public int BConfig { get; set; }

        public int DBConfig { get; set; }

        public int BillStatus { get; set; }

        public String MakerName { get; set; }

        public String AuditorName { get; set; }

        public String AuditDate { get; set; }

        public String CreateDate { get; set; }

        public String InvalidManName { get; set; }

        public String InvalidDate { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public int PromoType { get; set; }

        /// <summary>
        /// PriceDay is a single string with no counterpart in the input entity, which stores one
        /// int flag per weekday instead.
        /// </summary>
        public String PriceDay { get; set; }

        public int WhichDay { get; set; }

        public String WhichDayOfWeek { get; set; }

        public String Comment { get; set; }

        /// <summary>
        /// Both UnitType and UidType are declared here, while the input entity has only UIDType;
        /// the two are independent properties.
        /// </summary>
        public int UnitType { get; set; }

        /// <summary>
        /// rad1, rad2, rad3, rad31 and rad32 have no counterpart in the input entity; each is false
        /// until set.
        /// </summary>
        public bool rad1 { get; set; }

        public bool rad2 { get; set; }

        public bool rad3 { get; set; }

        public bool rad31 { get; set; }

        public bool rad32 { get; set; }
        /// <summary>
        /// Sid and SFullName hold a single ID and name on the header, separate from the
        /// STypeDetails rows.
        /// </summary>
        public int Sid { get; set; }

        public String SFullName { get; set; }


        /// <summary>
        /// These differ from WhichDay and WhichDayOfWeek only by case; C# treats them as distinct
        /// members, and whichdayofweek is an int while WhichDayOfWeek is a string.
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

        public int UidType { get; set; }
        /// <summary>
        /// As in the input entity, a new output entity starts with seven empty lists, and
        /// DBTypeDetails again reuses the B type row.
        /// </summary>
        public List<PromoRuleBill_VipOutputEntity> VipDetails = new List<PromoRuleBill_VipOutputEntity>();

        public List<PromoRuleBill_KTypeOutputEntity> KTypeDetails = new List<PromoRuleBill_KTypeOutputEntity>();

        public List<PromoRuleBill_ETypeOutputEntity> ETypeDetails = new List<PromoRuleBill_ETypeOutputEntity>();

        public List<PromoRuleBill_PTypeOutputEntity> PTypeDetails = new List<PromoRuleBill_PTypeOutputEntity>();

        public List<PromoRuleBill_BTypeOutputEntity> BTypeDetails = new List<PromoRuleBill_BTypeOutputEntity>();

        public List<PromoRuleBill_BTypeOutputEntity> DBTypeDetails = new List<PromoRuleBill_BTypeOutputEntity>();

        public List<PromoRuleBill_STypeOutputEntity> STypeDetails = new List<PromoRuleBill_STypeOutputEntity>();

    }

    public class PromoRuleBill_VipOutputEntity
    {
        public int PromoRuleID { get; set; }

        public int VipTypeID { get; set; }

        public string Comment { get; set; }

    }

    public class PromoRuleBill_KTypeOutputEntity
    {

        public int PromoRuleID { get; set; }

        public int KID { get; set; }

        /// <summary>
        /// KUserCode and KFullName, like the matching pairs on the other output rows, are display
        /// values the input rows do not carry.
        /// </summary>
        public string KUserCode { get; set; }

        public string KFullName { get; set; }

        public string Comment { get; set; }

        public int Sonnum { get; set; }

    }

    public class PromoRuleBill_ETypeOutputEntity
    {
        public int PromoRuleID { get; set; }

        public int EID { get; set; }

        public string EUserCode { get; set; }

        public string EFullName { get; set; }

        public string Comment { get; set; }

        public int Sonnum { get; set; }

    }

    public class PromoRuleBill_PTypeOutputEntity
    {
        public int PromoRuleID { get; set; }

        public int PID { get; set; }

        public string PTypeID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int UID { get; set; }

        /// <summary>
        /// Unit is a display string, while UID keeps the numeric ID from the input row.
        /// </summary>
        public string Unit { get; set; }

        public decimal BargainPrice { get; set; }

        public string Comment { get; set; }

        public decimal RetailPrice { get; set; }

        public int Sonnum { get; set; }

    }


    public class PromoRuleBill_BTypeOutputEntity
    {
        public int PromoRuleID { get; set; }

        public int BID { get; set; }

        public string BUserCode { get; set; }

        public string BFullName { get; set; }

        public string Comment { get; set; }

        public int Sonnum { get; set; }
    }

    public class PromoRuleBill_STypeOutputEntity
    {
        public int PromoRuleID { get; set; }

        public int SID { get; set; }

        public string SUserCode { get; set; }

        public string SFullName { get; set; }

        public string Comment { get; set; }

        public int Sonnum { get; set; }
    }
}
