/*
 * Holds the shapes returned to the bill form, whether filled by NewBill or mapped from the
 * domain's output entities through CreateMapFrom. Unlike the input, dates are strings and users
 * appear by name (MakerName, AuditorName). There are also form flags (rad*, week*) and style
 * fields that the input does not have. Each detail list is a property that starts empty, so a new
 * bill from NewBill has no detail rows.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos
{
    /// <summary>
    /// The mapping runs from BargainPricePromoRuleBillOutputEntity into this type.
    /// EntityClass(LowerCaseKey = true) is set on this class and on each detail output below.
    /// </summary>
    [CreateMapFrom(typeof(BargainPricePromoRuleBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class BargainPricePromoRuleBillOutput : BillEntityDto
    {
        public int ID { get; set; }
        public string BillCode { get; set; }
        public string FullName { get; set; }



        //促销方式指定方式
        public int PromoStylePtype { get; set; }
        //促销方式优惠方式
        public int PromoStyleDiscount { get; set; }
        public int VIPConfig { get; set; }
        public int KConfig { get; set; }
        public int EConfig { get; set; }
        public int PConfig { get; set; }
        public int BConfig { get; set; }
        public int DBConfig { get; set; }
        public int CalculateStyle { get; set; }
        public int BindType { get; set; }
        public int ReachCondition { get; set; }
        public int GiftsType { get; set; }
        public int AccumulatedProfits { get; set; }
        public int DoubleDiscount { get; set; }
        public int BillStatus { get; set; }
        /// <summary>
        /// Users appear here by name, while the input carries Maker, Auditor and InvalidMan as int
        /// ids.
        /// </summary>
        public string MakerName { get; set; }
        public string AuditorName { get; set; }
        public string AuditDate { get; set; }
        public string CreateDate { get; set; }
        public string InvalidManName { get; set; }
        public string InvalidDate { get; set; }

        /// <summary>
        /// NewBill writes these as yyyy-MM-dd, with EndDate seven days after StartDate.
        /// </summary>
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        /// <summary>
        /// NewBill fills SID and SFullName from the current user only when IfSType is false.
        /// </summary>
        public int SID { get; set; }
        public string SFullName { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int PromoType { get; set; }//单据类型
        public string PriceDay { get; set; }//优惠日期

        public int WhichDay { get; set; }
        public string WhichDayOfWeek { get; set; }
        public string Comment { get; set; }//备注

        public int IsTaxPrice { get; set; }
    
        /// <summary>
        /// NewBill sets rad1 and rad31 to true and leaves the other rad flags false.
        /// </summary>
        public bool rad1 { get; set; }
        public bool rad2 { get; set; }
        public bool rad3 { get; set; }
        public bool rad31 { get; set; }
        public bool rad32 { get; set; }
        /// <summary>
        /// week1 to week7 are bools that sit alongside the int Every* fields below.
        /// </summary>
        public bool week1 { get; set; }
        public bool week2 { get; set; }
        public bool week3 { get; set; }
        public bool week4 { get; set; }
        public bool week5 { get; set; }
        public bool week6 { get; set; }
        public bool week7 { get; set; }
        public int WhichWeek { get; set; }
        public int EveryTue { get; set; }
        public int EveryWed { get; set; }
        public int EveryThur { get; set; }
        public int EveryFri { get; set; }
        public int EverySat { get; set; }
        public int EverySun { get; set; }
        public int EveryMon { get; set; }
        /// <summary>
        /// NewBill sets UidType to 0. The input spells this field UIDType.
        /// </summary>
        public int UidType { get; set; }
        /// <summary>
        /// Each list starts empty, so callers can add rows without a null check.
        /// </summary>
        public List<PromoRuleBill_VipOutput> VipDetails { get; set; } = new List<PromoRuleBill_VipOutput>();
        public List<PromoRuleBill_KTypeOutput> KTypeDetails { get; set; } = new List<PromoRuleBill_KTypeOutput>();

        public List<PromoRuleBill_ETypeOutput> ETypeDetails { get; set; } = new List<PromoRuleBill_ETypeOutput>();

        public List<PromoRuleBill_PTypeOutput> PTypeDetails { get; set; } = new List<PromoRuleBill_PTypeOutput>();
        public List<PromoRuleBill_BTypeOutput> BTypeDetails { get; set; } = new List<PromoRuleBill_BTypeOutput>();
        /// <summary>
        /// DBTypeDetails reuses the B-type output row, matching the input's use of
        /// PromoRuleBill_BTypeInput.
        /// </summary>
        public List<PromoRuleBill_BTypeOutput> DBTypeDetails { get; set; } = new List<PromoRuleBill_BTypeOutput>();
        public List<PromoRuleBill_STypeOutput> STypeDetails { get; set; } = new List<PromoRuleBill_STypeOutput>();

    }

    /// <summary>
    /// These output rows map from the domain's output entities. Some rows add display fields, such
    /// as codes and full names, that the input rows do not have.
    /// </summary>
    [CreateMapFrom(typeof(PromoRuleBill_VipOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PromoRuleBill_VipOutput
    {
        public int PromoRuleID { get; set; }
        public int VipTypeID { get; set; }
        public string Comment { get; set; }
    }
    [CreateMapFrom(typeof(PromoRuleBill_KTypeOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PromoRuleBill_KTypeOutput
    {
        public int PromoRuleID { get; set; }
        public int KID { get; set; }
        public string KUserCode { get; set; }
        public string KFullName { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Sonnum is returned with the K-type row alongside its code and name.
        /// </summary>
        public int Sonnum { get; set; }
    }
    [CreateMapFrom(typeof(PromoRuleBill_ETypeOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PromoRuleBill_ETypeOutput
    {
        public int PromoRuleID { get; set; }
        public int EID { get; set; }
        public string EUserCode { get; set; }
        public string EFullName { get; set; }
        public string Comment { get; set; }
        public int Sonnum { get; set; }
    }
    [CreateMapFrom(typeof(PromoRuleBill_PTypeOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PromoRuleBill_PTypeOutput
    {
        public int PromoRuleID { get; set; }
        public int PID { get; set; }
        public string PTypeID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// BargainPrice is returned next to RetailPrice, so the form can show both prices for the
        /// product.
        /// </summary>
        public decimal BargainPrice { get; set; }

        public string Comment { get; set; }//备注
        public decimal RetailPrice { get; set; }
        public int Sonnum { get; set; }
    }

}
