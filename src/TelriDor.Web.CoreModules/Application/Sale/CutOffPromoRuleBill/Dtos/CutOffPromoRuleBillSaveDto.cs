/*
 * Holds the shapes a client submits when saving a cut-off promotion rule bill. It has a header
 * input and a brand-level detail input, and each is marked for mapping onto its domain entity.
 * Save in the application service registers auto maps for these types and for the shared
 * promo-rule detail inputs, then maps the header and its lists together. Unlike the output DTO,
 * dates here are DateTime values, and it also carries PromotionType and NotIncludeBargains.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Sale.CutOffPromoRuleBill;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos;
using TelriDor.Web.Core.Billings;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelriDor.Web.CoreModules.Application.Sale.CutOffPromoRuleBill.Dtos
{
    [CreateMapTo(typeof(CutOffPromoRuleBillEntity))]
    public class CutOffPromoRuleBillInput
    {
        /// <summary>
        /// 输入参数
        /// </summary>
        public CutOffPromoRuleBillInput()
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
        public int Maker { get; set; }
        public int Auditor { get; set; }
        /// <summary>
        /// AuditDate, CreateDate, InvalidDate, StartDate and EndDate are non-nullable DateTime, so
        /// a field the client leaves out keeps DateTime.MinValue.
        /// </summary>
        public DateTime AuditDate { get; set; }
        public DateTime CreateDate { get; set; }
        public int InvalidMan { get; set; }
        public DateTime InvalidDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int PromoType { get; set; }//0类型不限制，1按日期轮换,2按周,3每天
        public int EveryMon { get; set; }
        public int EveryTue { get; set; }
        public int EveryWed { get; set; }
        public int EveryThur { get; set; }
        public int EveryFri { get; set; }
        public int EverySat { get; set; }
        public int EverySun { get; set; }
        public int WhichDay { get; set; }//1 周 2日轮换
        public string WhichDayOfWeek { get; set; }//1,2,3,4,5,6,7      
        public string Comment { get; set; }
        public int WhichWeek { get; set; }//1 周 2日轮换
        public int PromotionType { get; set; }//促销类型，1促销活动，2派样促销
        /// <summary>
        /// Starts at zero, so a header submitted without an amount carries a zero threshold into
        /// the entity.
        /// </summary>
        public decimal CutOffPrice { get; set; } = decimal.Zero;//购物金额
        public int UidType { get; set; }//支付方式: 0:不限，1：指定，2：排除
        public int PConfig { get; set; } //品牌范围    
        public int NotIncludeBargains { get; set; } //不包含特价货品 0:包含，1:不含

        /// <summary>
        /// The detail lists start empty, so a bill posted without details maps with empty lists
        /// unless the caller sets a list to null.
        /// </summary>
        public List<PromoRuleBill_VipInput> VipDetails = new List<PromoRuleBill_VipInput>();
        public List<PromoRuleBill_KTypeInput> KTypeDetails = new List<PromoRuleBill_KTypeInput>();
        public List<PromoRuleBill_ETypeInput> ETypeDetails = new List<PromoRuleBill_ETypeInput>();
        public List<PromoRuleBill_BTypeInput> BTypeDetails = new List<PromoRuleBill_BTypeInput>();
        /// <summary>
        /// Excluded categories reuse the category input type, so they go through the same auto map
        /// registered for BTypeDetails.
        /// </summary>
        public List<PromoRuleBill_BTypeInput> DBTypeDetails = new List<PromoRuleBill_BTypeInput>();
        public List<PromoRuleBill_STypeInput> STypeDetails = new List<PromoRuleBill_STypeInput>();
        public List<PromotionCutOff_PTypeInput> PTypeDetails = new List<PromotionCutOff_PTypeInput>();
    }

    /// <summary>
    /// One brand-level row submitted with the bill, gathered in the header's PTypeDetails and
    /// mapped onto PromotionCutOff_PTypeEntity.
    /// </summary>
    [CreateMapTo(typeof(PromotionCutOff_PTypeEntity))]
    public class PromotionCutOff_PTypeInput
    {
        public int __RowIndex { get; set; }
        public int PromoRuleID { get; set; } // id
        public int PID { get; set; }//品牌ID
        public string PTypeID { get; set; }//品牌code
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int Uid { get; set; } //品牌
        public string Comment { get; set; }
        /// <summary>
        /// Defaults to zero when the row is posted without an amount.
        /// </summary>
        public decimal CutOffPrice { get; set; } = decimal.Zero;//购物金额
    }
}
