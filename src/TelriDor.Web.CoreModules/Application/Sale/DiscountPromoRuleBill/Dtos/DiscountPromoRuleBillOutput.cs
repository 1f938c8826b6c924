/*
 * Shapes a discount promotion bill for the screen: NewBill returns it blank with defaults, and
 * LoadBill fills it from DiscountPromoRuleBillOutputEntity. Dates are held as text, and NewBill
 * writes them as yyyy-MM-dd. The schedule appears both as the int Every values and as the bool rad
 * and week values. NewBill selects rad1 and rad31 and leaves the other rad and week values false.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.DiscountPromoRuleBill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.DiscountPromoRuleBill.Dtos
{
    /// <summary>
    /// 界面输出类
    /// </summary>
    [CreateMapFrom(typeof(DiscountPromoRuleBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class DiscountPromoRuleBillOutput
    {

        public int ID { get; set; }

        /// <summary>
        /// NewBill leaves this empty when IfBillCode is off and fills it with a generated code
        /// otherwise.
        /// </summary>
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

        /// <summary>
        /// 制单人
        /// </summary>
        public String MakerName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public String AuditorName { get; set; }

        public string AuditDate { get; set; }

        /// <summary>
        /// NewBill sets CreateDate and StartDate to today and EndDate to seven days later, all as
        /// yyyy-MM-dd text.
        /// </summary>
        public string CreateDate { get; set; }

        public string InvalidManName { get; set; }

        public string InvalidDate { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        /// <summary>
        /// SID
        /// </summary>
        public Int32 SID { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary> 
        public String SFullName { get; set; }

        /// <summary>
        /// NewBill sets StartTime and EndTime to the text values 00:00:00 and 23:59:00.
        /// </summary>
        public string StartTime { get; set; }

        public string EndTime { get; set; }

        /// <summary>
        /// 促销所属类型，0：满减促销；1：组合折让促销；2：每月促销；3：每周促销
        /// </summary>
        public int PromoType { get; set; }

        /// <summary>
        /// T+1促销日
        /// </summary>
        public String PriceDay { get; set; }

        /// <summary>
        /// NewBill defaults WhichDay, WhichDayOfWeek and WhichWeek to 1, the same values
        /// PrepareData writes into the fields a promotion type does not use.
        /// </summary>
        public int WhichDay { get; set; }

        public string WhichDayOfWeek { get; set; }

        /// <summary>
        /// 折让比例
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 所参与商品配置条件
        /// </summary>
        public Int32 partialpconfig { get; set; }

        /// <summary>
        /// 所参与商品条件
        /// </summary>
        public int PConfig { get; set; }

        /// <summary>
        /// 能否使用条件商品配置
        /// </summary>
        public Int32 PartialPConfig { get; set; }

        /// <summary>
        /// 是否参与返点商品   0 参与 1 不参与
        /// </summary>
        public int NotIncludeBargains { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否按日促销
        /// </summary>
        public bool rad1 { get; set; }

        /// <summary>
        /// 是否按周促销
        /// </summary>
        public bool rad2 { get; set; }

        /// <summary>
        /// 是否按月促销
        /// </summary>
        public bool rad3 { get; set; }

        /// <summary>
        /// 是否每月促销
        /// </summary>
        public bool rad31 { get; set; }

        /// <summary>
        /// 是否间隔几月促销
        /// </summary>
        public bool rad32 { get; set; }

        /// <summary>
        /// 是否每周一
        /// </summary>
        public bool week1 { get; set; }

        /// <summary>
        /// 是否每周二
        /// </summary>
        public bool week2 { get; set; }

        /// <summary>
        /// 是否每周三
        /// </summary>
        public bool week3 { get; set; }

        /// <summary>
        /// 是否每周四
        /// </summary>
        public bool week4 { get; set; }

        /// <summary>
        /// 是否每周五
        /// </summary>
        public bool week5 { get; set; }

        /// <summary>
        /// 是否每周六
        /// </summary>
        public bool week6 { get; set; }

        /// <summary>
        /// 是否每周日
        /// </summary>
        public bool week7 { get; set; }

        /// <summary>
        /// 几月第几周
        /// </summary>
        public int WhichWeek { get; set; }

        /// <summary>
        /// NewBill leaves all seven int weekday values at 0, just as it leaves week1 through week7
        /// false.
        /// </summary>
        public int EveryTue { get; set; }

        public int EveryWed { get; set; }

        public int EveryThur { get; set; }

        public int EveryFri { get; set; }

        public int EverySat { get; set; }

        public int EverySun { get; set; }

        public int EveryMon { get; set; }

        /// <summary>
        /// NewBill does not set UidType, so a new bill carries 0.
        /// </summary>
        public int UidType { get; set; }

        /// <summary>
        /// The detail lists start empty, so a bill from NewBill has no rows and its lists are empty
        /// rather than null.
        /// </summary>
        public List<PromoRuleBill_VipOutput> VipDetails = new List<PromoRuleBill_VipOutput>();

        public List<PromoRuleBill_KTypeOutput> KTypeDetails = new List<PromoRuleBill_KTypeOutput>();

        public List<PromoRuleBill_ETypeOutput> ETypeDetails = new List<PromoRuleBill_ETypeOutput>();

        public List<PromoRuleBill_BTypeOutput> BTypeDetails = new List<PromoRuleBill_BTypeOutput>();

        /// <summary>
        /// DBTypeDetails uses the same row type as BTypeDetails, which is why LoadBill declares
        /// only one map for that row type.
        /// </summary>
        public List<PromoRuleBill_BTypeOutput> DBTypeDetails = new List<PromoRuleBill_BTypeOutput>();

        public List<PromoRuleBill_STypeOutput> STypeDetails = new List<PromoRuleBill_STypeOutput>();

        /// <summary>
        /// 所参与商品明细
        /// </summary>
        public List<PromotionDiscount_PTypeDetailOutput> PTypeDetails = new List<PromotionDiscount_PTypeDetailOutput>();
    }
}
