/*
 * Holds the shapes returned to the client for a cut-off promotion rule bill. It has a header DTO
 * with nested detail lists and a brand-level detail DTO. Each is marked for mapping from its
 * output entity and carries EntityClassAttribute with LowerCaseKey set. Dates and times are plain
 * strings here, while the input DTO uses DateTime for the same dates. NewBill fills the header for
 * a blank bill, and LoadBill fills it from storage.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Sale.CutOffPromoRuleBill;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelriDor.Web.CoreModules.Application.Sale.CutOffPromoRuleBill.Dtos
{
    /// <summary>
    /// 输出参数
    /// </summary>
    [CreateMapFrom(typeof(CutOffPromoRuleBillOutputEntity))]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class CutOffPromoRuleBillOutput
    {
        public CutOffPromoRuleBillOutput()
        {
        }
        public int ID { get; set; }
        public string BillCode { get; set; }
        public string FullName { get; set; }
        public int VIPConfig { get; set; }//是否为会员(本单指定)
        public int KConfig { get; set; }//款号范围
        public int EConfig { get; set; }//指定款号
        public int BConfig { get; set; }//品类范围
        public int DBConfig { get; set; }//排除品类
        public int BillStatus { get; set; }
        public string MakerName { get; set; }
        public string AuditorName { get; set; }
        public string AuditDate { get; set; }
        /// <summary>
        /// NewBill writes this as yyyy-MM-dd text with invariant culture, the same format it uses
        /// for StartDate and EndDate.
        /// </summary>
        public string CreateDate { get; set; }
        public string InvalidManName { get; set; }
        public string InvalidDate { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        /// <summary>
        /// When NewBill leaves the store unset because IfSType is on, this stays 0 and SFullName
        /// stays null.
        /// </summary>
        public int SID { get; set; }
        public string SFullName { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int PromoType { get; set; }//0类型不限制，1按日期轮换,2按周,3每天
        public string PriceDay { get; set; }
        public int WhichDay { get; set; }//1 周 2日轮换
        public string WhichDayOfWeek { get; set; }//1,2,3,4,5,6,7      
        /// <summary>
        /// Starts at zero, so a header built by the constructor alone carries no purchase
        /// threshold.
        /// </summary>
        public decimal CutOffPrice { get; set; } = decimal.Zero;//购物金额
        public int UidType { get; set; }//支付方式: 0:不限，1：指定，2：排除
        public int partialpconfig { get; set; }//店铺指定段 1全部：2区域，0店铺 3仓库
        public int PConfig { get; set; } //品牌范围       
        public int PartialPConfig { get; set; }//渠道指定段[渠道1，2分销（自建），3门店（专供），9大客户] 
        public string Comment { get; set; }
        /// <summary>
        /// All radio and week flags default to false; NewBill turns on only rad1 and rad31.
        /// </summary>
        public bool rad1 { get; set; } = false;
        public bool rad2 { get; set; } = false;
        public bool rad3 { get; set; } = false;
        public bool rad31 { get; set; } = false;
        public bool rad32 { get; set; } = false;
        public bool week1 { get; set; } = false;
        public bool week2 { get; set; } = false;
        public bool week3 { get; set; } = false;
        public bool week4 { get; set; } = false;
        public bool week5 { get; set; } = false;
        public bool week6 { get; set; } = false;
        public bool week7 { get; set; } = false;
        public int WhichWeek { get; set; }//1 周 2日轮换
        public int EveryTue { get; set; }
        public int EveryWed { get; set; }
        public int EveryThur { get; set; }
        public int EveryFri { get; set; }
        public int EverySat { get; set; }
        public int EverySun { get; set; }
        public int EveryMon { get; set; }

        /// <summary>
        /// The detail collections are public fields, not properties, and start as empty lists, so a
        /// fresh output never exposes null collections.
        /// </summary>
        public List<PromoRuleBill_VipOutput> VipDetails = new List<PromoRuleBill_VipOutput>();
        public List<PromoRuleBill_KTypeOutput> KTypeDetails = new List<PromoRuleBill_KTypeOutput>();
        public List<PromoRuleBill_ETypeOutput> ETypeDetails = new List<PromoRuleBill_ETypeOutput>();
        public List<PromoRuleBill_BTypeOutput> BTypeDetails = new List<PromoRuleBill_BTypeOutput>();
        /// <summary>
        /// Excluded categories reuse the category output type, so they share one shape with
        /// BTypeDetails.
        /// </summary>
        public List<PromoRuleBill_BTypeOutput> DBTypeDetails = new List<PromoRuleBill_BTypeOutput>();
        public List<PromoRuleBill_STypeOutput> STypeDetails = new List<PromoRuleBill_STypeOutput>();
        public List<CutOffPromotion_PTypeDetailOutput> PTypeDetails = new List<CutOffPromotion_PTypeDetailOutput>();
    }


    /// <summary>
    /// One brand-level row of the bill, mapped from CutOffPromotion_PTypeOutputEntity and listed in
    /// the header's PTypeDetails.
    /// </summary>
    [CreateMapFrom(typeof(CutOffPromotion_PTypeOutputEntity))]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class CutOffPromotion_PTypeDetailOutput
    {


        public int PromoRuleID { get; set; } // id
        public int PID { get; set; }//品牌ID
        public string PTypeID { get; set; }//品牌code
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int UID { get; set; } //品牌
        public string Unit { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Defaults to zero, so a row mapped without this value shows no amount.
        /// </summary>
        public decimal CutOffPrice { get; set; } = decimal.Zero;//购物金额

    }
}
