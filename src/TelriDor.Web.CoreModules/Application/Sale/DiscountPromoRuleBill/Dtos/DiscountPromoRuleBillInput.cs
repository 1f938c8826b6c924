/*
 * Carries a submitted discount promotion bill into DiscountPromoRuleBillAppService.Save, which
 * first normalizes its schedule fields according to PromoType and then maps it, with all its
 * detail lists, to DiscountPromoRuleBillEntity. Dates here are DateTime values, while the output
 * shape filled by NewBill and LoadBill holds them as strings.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.DiscountPromoRuleBill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.DiscountPromoRuleBill.Dtos
{
    /// <summary>
    /// 输入类 
    /// </summary>
    [CreateMapTo(typeof(DiscountPromoRuleBillEntity))]
    public class DiscountPromoRuleBillInput
    {
        public int ID { get; set; }

        public string BillCode { get; set; }

        public string FullName { get; set; }

        /// <summary>取值会员范围类型（1代表全部会员客户,2代表批发商分组，3代表会员客户分组，4代表单位会员，5代表个人会员）,固定位 4</summary>
        public int VIPConfig { get; set; }

        /// <summary>取值供应商范围类型（1代表全部供应商,20代表仓管员分组，21代表供应商分组，3代表YG业务员，4代表UP业务员，2供应商分组,22代表单位,23代表个人），固定位2</summary>
        public int KConfig { get; set; }

        /// <summary>取值业务员范围类型（1代表全部业务员，2代表部门分组,3代表业务员）,固定位4</summary>
        public int EConfig { get; set; }

        /// <summary>取值商品范围类型（1代表全部商品,4代表商品类别,5代表商品品牌,6代表商品折扣分组,7代表商品返点分组，2是自定义商品，,3固定商品）,固定位2</summary>
        public int BConfig { get; set; }

        /// <summary>取值领导范围类型（1代表全部,2代表部门分组,3代表领导）,固定位4</summary>
        public int DBConfig { get; set; }

        public int BillStatus { get; set; }

        public int Maker { get; set; }

        public int Auditor { get; set; }

        public DateTime AuditDate { get; set; }

        public DateTime CreateDate { get; set; }

        public int InvalidMan { get; set; }

        public DateTime InvalidDate { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        /// <summary>
        /// 促销所属类型，0：满减促销；1：组合折让促销；2：每月促销；3：每周促销
        /// </summary>
        public int PromoType { get; set; }

        /// <summary>
        /// The seven weekday values are ints; PrepareData sets all of them to 0 for PromoType 0, 2
        /// and 3, so they reach the entity as sent only for PromoType 1.
        /// </summary>
        public int EveryMon { get; set; }

        public int EveryTue { get; set; }

        public int EveryWed { get; set; }

        public int EveryThur { get; set; }

        public int EveryFri { get; set; }

        public int EverySat { get; set; }

        public int EverySun { get; set; }

        /// <summary>
        /// PrepareData resets WhichDay to 1 for PromoType 0, 1 and 3; only PromoType 2 keeps the
        /// client value.
        /// </summary>
        public int WhichDay { get; set; }

        /// <summary>
        /// Kept as a string, unlike WhichDay and WhichWeek; PrepareData keeps it and WhichWeek only
        /// for PromoType 3 and resets them to "1" and 1 for types 0, 1 and 2.
        /// </summary>
        public string WhichDayOfWeek { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 几月第几周
        /// </summary>
        public int WhichWeek { get; set; }

        /// <summary>
        /// 促销类型 0满金额促销 1优惠促销 2满赠促销 3商品折扣
        /// </summary>
        public int PromotionType { get; set; }

        /// <summary>
        /// 折让比例
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 所参与商品条件
        /// </summary>
        public int PConfig { get; set; }

        /// <summary>
        /// 是否参与返点商品   0 参与 1 不参与
        /// </summary>
        public int NotIncludeBargains { get; set; }


        /// <summary>
        /// The detail lists are public fields initialized to empty lists, so a newly constructed
        /// input holds no null list; Save configures a map for each of their row types.
        /// </summary>
        public List<PromoRuleBill_VipInput> VipDetails = new List<PromoRuleBill_VipInput>();

        public List<PromoRuleBill_KTypeInput> KTypeDetails = new List<PromoRuleBill_KTypeInput>();

        public List<PromoRuleBill_ETypeInput> ETypeDetails = new List<PromoRuleBill_ETypeInput>();

        public List<PromoRuleBill_BTypeInput> BTypeDetails = new List<PromoRuleBill_BTypeInput>();

        /// <summary>
        /// DBTypeDetails shares the PromoRuleBill_BTypeInput row type with BTypeDetails, so one row
        /// type serves both lists.
        /// </summary>
        public List<PromoRuleBill_BTypeInput> DBTypeDetails = new List<PromoRuleBill_BTypeInput>();

        public List<PromoRuleBill_STypeInput> STypeDetails = new List<PromoRuleBill_STypeInput>();

        /// <summary>
        /// 参与商品
        /// </summary>
        public List<PromotionDiscount_PTypeInput> PTypeDetails = new List<PromotionDiscount_PTypeInput>();
    }
}
