/*
 * Carries an ask-price bill as posted by the client: a header with party, settlement unit,
 * department, handler, branch, warehouse and rate fields, plus a list of detail rows holding
 * per-item prices, discounts, tax and quantity bounds. The class attributes map it onto the bill
 * entity type and attach three validators on top of the DataAnnotations rules, and Required
 * rejects the nullable IDs and Rate when they arrive null. Most numeric properties keep a private
 * backing field. Their setters pass a non-null value through a kind-specific extension and skip
 * null. A value that has been set therefore cannot be cleared back to null through its property.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill.BuyModules;
using System;
using TelriDor.Web.Models;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models.Bill;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using AutoMapper;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos.Validation;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.BillPublicService.UserDefine.Dto;

namespace TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos
{
    /// <summary>
    /// 询价单输入 Dto
    /// </summary>
    [CreateMapTo(typeof(TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain.AskPriceBillEntity))]
    [Validator(typeof(AskPriceBillHeaderValidator))]
    [Validator(typeof(AskPriceBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class AskPriceBillInput : BillInputDto
    {
        /// <summary>
        /// 业务日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 单据号码
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 往来单位 DealBID
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int? DealBID { get; set; }

        /// <summary>
        /// 往来单位 DealBusinessPartnerName
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 结算单位 BID
        /// </summary>
        [Required(ErrorMessage = "结算单位不能为空！")]
        public int? BID { get; set; }

        /// <summary>
        /// 结算单位 BusinessPartnerName
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 部门 DID
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        /// <summary>
        /// 部门 DepartmentName
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 经手人 EID
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        /// <summary>
        /// 经手人 EmployeeName
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 分支机构 SID
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        /// <summary>
        /// 分支机构 SubBranchName
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int? CID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }

        /// <summary>
        /// 含税 未税标志
        /// </summary>
        public int ARType { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 审核
        /// </summary>
        public int? IfAudit { get; set; }

        /// <summary>
        /// 领单人
        /// </summary>
        public int? Maker { get; set; }

        /// <summary>
        /// 领单人
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 改单人
        /// </summary>
        public int? Reviser { get; set; }

        /// <summary>
        /// 改单人
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 最多导入价格数量
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax
        {
            // Returns the stored value, which was already converted when it was set; nothing is
            // recomputed on read, so this stays null until a non-null tax rate has been assigned.
            get { return tax; }
            // A null assignment is skipped rather than stored. If a rate is assigned and then
            // null, reading back still gives the first rate as ToTax produced it, because only the
            // non-null branch writes the field.
            set { if (value != null) tax = value.Value.ToTax(); }
        }
        /// <summary>
        /// Backing field for Tax, written only by the setter above; its initial value is null.
        /// </summary>
        private decimal? tax;

        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal? Discount
        {
            // Reads back what the setter stored, without converting a second time.
            get { return discount; }
            // The header discount goes through ToDiscount, the same conversion the detail rows use
            // for their own Discount and NDiscount, so header and row rates are handled alike.
            // Null keeps the earlier value.
            set { if (value != null) discount = value.Value.ToDiscount(); }
        }
        /// <summary>
        /// Backing field for the header Discount; it starts null and changes only on a non-null
        /// assignment.
        /// </summary>
        private decimal? discount;

        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 单据进度
        /// </summary>
        public int IsDone { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        [SkipHandler]
        public decimal? PreferenceMoney 
        {
            // Returns the amount from the last non-null write, or null if there has been none.
            get { return preferenceMoney; }
            // Money amounts, this preference amount included, use ToTotal rather than ToPrice. On
            // the detail rows, only the unit prices use ToPrice.
            set { if (value != null) preferenceMoney = value.Value.ToTotal(); }
        }
        /// <summary>
        /// Backing field for PreferenceMoney, kept separate from the non-tax amount below.
        /// </summary>
        private decimal? preferenceMoney;

        /// <summary>
        /// 非税优惠金额
        /// </summary>
        [SkipHandler]
        public decimal? NPreferenceMoney
        {
            get { return nPreferenceMoney; }
            // The non-tax preference amount follows the same rule as PreferenceMoney. The two are
            // stored independently, and neither is derived from the other here.
            set { if (value != null) nPreferenceMoney = value.Value.ToTotal(); }
        }
        private decimal? nPreferenceMoney;

        /// <summary>
        /// 非税上限金额
        /// </summary>
        [SkipHandler]
        public decimal? NMaxTotal
        {
            get { return nMaxTotal; }
            // NMaxTotal and NMinTotal form a pair, but each setter converts and stores only its
            // own value, and nothing in this class compares the two bounds.
            set { if (value != null) nMaxTotal = value.Value.ToTotal(); }
        }
        private decimal? nMaxTotal;

        /// <summary>
        /// 非税下限金额
        /// </summary>
        [SkipHandler]
        public decimal? NMinTotal
        {
            get { return nMinTotal; }
            // Assigning null to this lower bound keeps whatever bound was stored before; it does
            // not reset it.
            set { if (value != null) nMinTotal = value.Value.ToTotal(); }
        }
        private decimal? nMinTotal;

        /// <summary>
        /// 上限金额
        /// </summary>
        [SkipHandler]
        public decimal? MaxTotal
        {
            get { return maxTotal; }
            // Upper amount bound for the whole bill. It is converted with ToTotal, like every
            // money bound in this class.
            set { if (value != null) maxTotal = value.Value.ToTotal(); }
        }
        private decimal? maxTotal;

        /// <summary>
        /// 下限金额
        /// </summary>
        [SkipHandler]
        public decimal? MinTotal
        {
            get { return minTotal; }
            // Lower amount bound, stored through ToTotal independently of MaxTotal.
            set { if (value != null) minTotal = value.Value.ToTotal(); }
        }
        private decimal? minTotal;

        /// <summary>
        /// 下限数量
        /// </summary>
        [SkipHandler]
        public decimal? MinTotalQty
        {
            get { return minTotalQty; }
            // Quantity bounds use ToQty instead of ToTotal. A new quantity field should follow the
            // same split so that it is converted the way its siblings are.
            set { if (value != null) minTotalQty = value.Value.ToQty(); }
        }
        private decimal? minTotalQty;

        /// <summary>
        /// 上限数量
        /// </summary>
        [SkipHandler]
        public decimal? MaxTotalQty
        {
            get { return maxTotalQty; }
            // Upper quantity bound, converted with ToQty and held apart from MinTotalQty; null
            // leaves the earlier bound in place.
            set { if (value != null) maxTotalQty = value.Value.ToQty(); }
        }
        private decimal? maxTotalQty;

        /// <summary>
        /// 折扣下限金额
        /// </summary>
        [SkipHandler]
        public decimal? MinDiscountMoney
        {
            get { return minDiscountMoney; }
            // Discount-money bounds are amounts, so they use ToTotal; ToDiscount is reserved for
            // rates such as Discount.
            set { if (value != null) minDiscountMoney = value.Value.ToTotal(); }
        }
        private decimal? minDiscountMoney;

        /// <summary>
        /// 折扣上限金额
        /// </summary>
        [SkipHandler]
        public decimal? MaxDiscountMoney
        {
            get { return maxDiscountMoney; }
            // Paired with MinDiscountMoney; each bound keeps its own field and conversion.
            set { if (value != null) maxDiscountMoney = value.Value.ToTotal(); }
        }
        private decimal? maxDiscountMoney;

        /// <summary>
        /// 金额下限
        /// </summary>
        [SkipHandler]
        public decimal? MinTotalMoney
        {
            get { return minTotalMoney; }
            // Lower money bound, stored through ToTotal the same way as the other amount bounds.
            set { if (value != null) minTotalMoney = value.Value.ToTotal(); }
        }
        private decimal? minTotalMoney;

        /// <summary>
        /// 金额上限
        /// </summary>
        [SkipHandler]
        public decimal? MaxTotalMoney
        {
            get { return maxTotalMoney; }
            // Upper money bound. Like the other setters here, it writes only when the incoming
            // value is not null.
            set { if (value != null) maxTotalMoney = value.Value.ToTotal(); }
        }
        private decimal? maxTotalMoney;

        /// <summary>
        /// 附件列表
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 暂停状态
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// There is no initializer, so this is null when a request omits the rows. Each entry is
        /// one AskPriceBillInputDetail, with its own conversions.
        /// </summary>
        public List<AskPriceBillInputDetail> Details { get; set; }

        /// <summary>
        /// 自定义显示目录
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义列
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 导入类型
        /// </summary>
        public int? ImportType { get; set; } = -999;
    }

    /// <summary>
    /// 询价单输入 Dto 子表
    /// </summary>
    [CreateMapTo(typeof(TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain.AskPriceBillEntity))]
    public class AskPriceBillInputDetail
    {
        /// <summary>
        /// 行标识
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据对象
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 物品ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 含税 未税 0 不含税 1 含税标志
        /// </summary>
        public int ARType { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 默认关键字
        /// </summary>
        public int? PID { get; set; }

        /// <summary>
        /// 核算类型
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 物品编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 物品FullName
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// ItemSpec
        /// </summary>
        public int? ItemID { get; set; }

        /// <summary>
        /// MainUnit
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        /// Nullable like UID and without a default, so it stays null unless the request supplies
        /// it.
        /// </summary>
        public int? MUID { get; set; }

        /// <summary>
        /// 购方代码
        /// </summary>
        public int PBUsercodeID { get; set; }

        /// <summary>
        /// 上限数量
        /// </summary>
        [SkipHandler]
        public decimal? MaxQty
        {
            get { return maxQty; }
            // Row quantity bounds come in three sets, plain, M and Float. Each is converted with
            // ToQty on its own, and no setter derives one set from another through MUnitRate or
            // FloatUnitRate.
            set { if (value != null) maxQty = value.Value.ToQty(); }
        }
        /// <summary>
        /// Backing field for MaxQty; it is null until a non-null bound arrives.
        /// </summary>
        private decimal? maxQty;

        /// <summary>
        /// 下限数量
        /// </summary>
        [SkipHandler]
        public decimal? MinQty
        {
            get { return minQty; }
            // Lower row quantity bound, converted with ToQty; a null assignment is skipped.
            set { if (value != null) minQty = value.Value.ToQty(); }
        }
        private decimal? minQty;

        /// <summary>
        /// 主计量单位上限数量
        /// </summary>
        [SkipHandler]
        public decimal? MaxMQty
        {
            get { return maxMQty; }
            // Upper bound in the main unit, stored as given after ToQty and not computed from
            // MaxQty.
            set { if (value != null) maxMQty = value.Value.ToQty(); }
        }
        private decimal? maxMQty;

        /// <summary>
        /// 主计量单位下限数量
        /// </summary>
        [SkipHandler]
        public decimal? MinMQty
        {
            get { return minMQty; }
            // Lower bound in the main unit, handled exactly like MaxMQty.
            set { if (value != null) minMQty = value.Value.ToQty(); }
        }
        private decimal? minMQty;

        /// <summary>
        /// 辅助计量单位上限数量
        /// </summary>
        [SkipHandler]
        public decimal? MaxFloatQty
        {
            get { return maxFloatQty; }
            // Upper bound in the float unit, converted the same way and kept independent of the
            // main-unit bounds.
            set { if (value != null) maxFloatQty = value.Value.ToQty(); }
        }
        private decimal? maxFloatQty;

        /// <summary>
        /// 辅助计量单位下限数量
        /// </summary>
        [SkipHandler]
        public decimal? MinFloatQty
        {
            get { return minFloatQty; }
            // Lower float-unit bound; a null assignment leaves the earlier value in place.
            set { if (value != null) minFloatQty = value.Value.ToQty(); }
        }
        private decimal? minFloatQty;

        /// <summary>
        /// 最终单价
        /// </summary>
        public decimal? Price
        {
            get { return price; }
            // Unit prices go through ToPrice. Price, NPrice and MPrice are each set independently,
            // so changing one does not recompute the others.
            set { if (value != null) price = value.Value.ToPrice(); }
        }
        private decimal? price;

        /// <summary>
        /// 非税最终单价
        /// </summary>
        public decimal? NPrice
        {
            get { return nPrice; }
            // The non-tax final price is converted like Price and stored in its own field.
            set { if (value != null) nPrice = value.Value.ToPrice(); }
        }
        private decimal? nPrice;

        /// <summary>
        /// 主计量单位最终单价
        /// </summary>
        public decimal? MPrice
        {
            get { return mPrice; }
            // The main-unit final price is taken as supplied after ToPrice, not derived from Price
            // and MUnitRate here.
            set { if (value != null) mPrice = value.Value.ToPrice(); }
        }
        private decimal? mPrice;

        /// <summary>
        /// 单价上限
        /// </summary>
        [SkipHandler]
        public decimal? MaxTotal
        {
            get { return maxTotal; }
            // Documented as a unit-price bound, yet it uses ToTotal rather than ToPrice, like the
            // other [SkipHandler] bounds on this row.
            set { if (value != null) maxTotal = value.Value.ToTotal(); }
        }
        private decimal? maxTotal;

        /// <summary>
        /// 单价下限
        /// </summary>
        [SkipHandler]
        public decimal? MinTotal
        {
            get { return minTotal; }
            // Lower price bound, with the same ToTotal conversion and null-skipping as MaxTotal.
            set { if (value != null) minTotal = value.Value.ToTotal(); }
        }
        private decimal? minTotal;

        /// <summary>
        /// 非税主计量单位最终单价
        /// </summary>
        public decimal? NMPrice
        {
            get { return nMPrice; }
            // Non-tax main-unit price, converted with ToPrice on a non-null write.
            set { if (value != null) nMPrice = value.Value.ToPrice(); }
        }
        private decimal? nMPrice;

        /// <summary>
        /// 非税单价上限
        /// </summary>
        [SkipHandler]
        public decimal? NMaxTotal
        {
            get { return nMaxTotal; }
            // Non-tax upper bound, using ToTotal; it is independent of NMinTotal.
            set { if (value != null) nMaxTotal = value.Value.ToTotal(); }
        }
        private decimal? nMaxTotal;

        /// <summary>
        /// 非税单价下限
        /// </summary>
        [SkipHandler]
        public decimal? NMinTotal
        {
            get { return nMinTotal; }
            set { if (value != null) nMinTotal = value.Value.ToTotal(); }
        }
        private decimal? nMinTotal;

        /// <summary>
        /// 优惠率
        /// </summary>
        public decimal? Discount
        {
            get { return discount; }
            // The row discount uses ToDiscount, as the header Discount does.
            set { if (value != null) discount = value.Value.ToDiscount(); }
        }
        private decimal? discount;

        /// <summary>
        /// 非税折扣率
        /// </summary>
        public decimal? NDiscount
        {
            get { return nDiscount; }
            // The non-tax discount rate is stored separately from Discount, and neither is derived
            // from the other.
            set { if (value != null) nDiscount = value.Value.ToDiscount(); }
        }
        private decimal? nDiscount;

        /// <summary>
        /// 折扣单价
        /// </summary>
        public decimal? DiscountPrice
        {
            get { return discountPrice; }
            // The discount price is a unit price, so it uses ToPrice rather than ToDiscount.
            set { if (value != null) discountPrice = value.Value.ToPrice(); }
        }
        private decimal? discountPrice;

        /// <summary>
        /// 非税折扣单价
        /// </summary>
        public decimal? NDiscountPrice
        {
            get { return nDiscountPrice; }
            set { if (value != null) nDiscountPrice = value.Value.ToPrice(); }
        }
        private decimal? nDiscountPrice;

        /// <summary>
        /// 主计量单位折扣单价
        /// </summary>
        public decimal? MDiscountPrice
        {
            get { return mDiscountPrice; }
            set { if (value != null) mDiscountPrice = value.Value.ToPrice(); }
        }
        private decimal? mDiscountPrice;

        /// <summary>
        /// 折扣单价(折扣额)上限
        /// </summary>
        [SkipHandler]
        public decimal? MaxDiscountTotal
        {
            get { return maxDiscountTotal; }
            // Discount-amount bounds use ToTotal, even though the discount price they relate to
            // uses ToPrice.
            set { if (value != null) maxDiscountTotal = value.Value.ToTotal(); }
        }
        private decimal? maxDiscountTotal;

        /// <summary>
        /// 折扣单价(折扣额)下限
        /// </summary>
        [SkipHandler]
        public decimal? MinDiscountTotal
        {
            get { return minDiscountTotal; }
            // Lower discount-amount bound; null does not clear an existing value.
            set { if (value != null) minDiscountTotal = value.Value.ToTotal(); }
        }
        private decimal? minDiscountTotal;

        /// <summary>
        /// 非税折扣上限
        /// </summary>
        [SkipHandler]
        public decimal? NMaxDiscountTotal
        {
            get { return nMaxDiscountTotal; }
            set { if (value != null) nMaxDiscountTotal = value.Value.ToTotal(); }
        }
        private decimal? nMaxDiscountTotal;

        /// <summary>
        /// 非税折扣下限
        /// </summary>
        [SkipHandler]
        public decimal? NMinDiscountTotal
        {
            get { return nMinDiscountTotal; }
            set { if (value != null) nMinDiscountTotal = value.Value.ToTotal(); }
        }
        private decimal? nMinDiscountTotal;

        /// <summary>
        /// 非税主计量单位折扣单价
        /// </summary>
        public decimal? NMDiscountPrice
        {
            get { return nMDiscountPrice; }
            set { if (value != null) nMDiscountPrice = value.Value.ToPrice(); }
        }
        private decimal? nMDiscountPrice;

        /// <summary>
        /// 增值税率
        /// </summary>
        public decimal? Tax
        {
            get { return tax; }
            // The row tax rate goes through the same ToTax as the header Tax. The row does not
            // inherit the header's value through this setter.
            set { if (value != null) tax = value.Value.ToTax(); }
        }
        private decimal? tax;

        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal? TaxPrice
        {
            get { return taxPrice; }
            // TaxPrice is not computed from Price and Tax here; it arrives from the client and is
            // only converted with ToPrice.
            set { if (value != null) taxPrice = value.Value.ToPrice(); }
        }
        private decimal? taxPrice;

        /// <summary>
        /// 主计量单位含税单价
        /// </summary>
        public decimal? MTaxPrice
        {
            get { return mTaxPrice; }
            // Main-unit tax price, stored after ToPrice and independent of TaxPrice.
            set { if (value != null) mTaxPrice = value.Value.ToPrice(); }
        }
        private decimal? mTaxPrice;

        /// <summary>
        /// 非税单价
        /// </summary>
        public decimal? NTaxPrice
        {
            get { return nTaxPrice; }
            // Non-tax unit price, converted with ToPrice like the other prices on the row.
            set { if (value != null) nTaxPrice = value.Value.ToPrice(); }
        }
        private decimal? nTaxPrice;

        /// <summary>
        /// 增值税下限
        /// </summary>
        [SkipHandler]
        public decimal? MinTaxTotal
        {
            get { return minTaxTotal; }
            // Tax bounds are amounts, so they use ToTotal.
            set { if (value != null) minTaxTotal = value.Value.ToTotal(); }
        }
        private decimal? minTaxTotal;

        /// <summary>
        /// 增值税上限
        /// </summary>
        [SkipHandler]
        public decimal? MaxTaxTotal
        {
            get { return maxTaxTotal; }
            // Upper tax bound, paired with MinTaxTotal but not compared with it.
            set { if (value != null) maxTaxTotal = value.Value.ToTotal(); }
        }
        private decimal? maxTaxTotal;

        /// <summary>
        /// 非税增值税上限
        /// </summary>
        [SkipHandler]
        public decimal? NMaxTaxTotal
        {
            get { return nMaxTaxTotal; }
            set { if (value != null) nMaxTaxTotal = value.Value.ToTotal(); }
        }
        private decimal? nMaxTaxTotal;

        /// <summary>
        /// 非税增值税下限
        /// </summary>
        [SkipHandler]
        public decimal? NMinTaxTotal
        {
            get { return nMinTaxTotal; }
            set { if (value != null) nMinTaxTotal = value.Value.ToTotal(); }
        }
        private decimal? nMinTaxTotal;

        /// <summary>
        /// 增值税额上限
        /// </summary>
        [SkipHandler]
        public decimal? MaxTaxMoney
        {
            get { return maxTaxMoney; }
            // Upper tax-money bound, converted with ToTotal; a null assignment keeps the previous
            // bound.
            set { if (value != null) maxTaxMoney = value.Value.ToTotal(); }
        }
        private decimal? maxTaxMoney;

        /// <summary>
        /// 增值税额下限
        /// </summary>
        [SkipHandler]
        public decimal? MinTaxMoney
        {
            get { return minTaxMoney; }
            // Lower tax-money bound, stored the same way.
            set { if (value != null) minTaxMoney = value.Value.ToTotal(); }
        }
        private decimal? minTaxMoney;

        /// <summary>
        /// 非税主计量单位含税单价
        /// </summary>
        public decimal? NMTaxPrice
        {
            get { return nMTaxPrice; }
            // Non-tax main-unit tax price, converted with ToPrice.
            set { if (value != null) nMTaxPrice = value.Value.ToPrice(); }
        }
        private decimal? nMTaxPrice;

        /// <summary>
        /// 非税增值税额上限
        /// </summary>
        [SkipHandler]
        public decimal? NMaxTaxMoney
        {
            get { return nMaxTaxMoney; }
            // Non-tax tax-money upper bound, using ToTotal.
            set { if (value != null) nMaxTaxMoney = value.Value.ToTotal(); }
        }
        private decimal? nMaxTaxMoney;

        /// <summary>
        /// 非税增值税额下限
        /// </summary>
        [SkipHandler]
        public decimal? NMinTaxMoney
        {
            get { return nMinTaxMoney; }
            // Non-tax tax-money lower bound; it starts null and changes only on a non-null
            // assignment.
            set { if (value != null) nMinTaxMoney = value.Value.ToTotal(); }
        }
        private decimal? nMinTaxMoney;

        /// <summary>
        /// 主辅单位转换率
        /// </summary>
        public decimal? MUnitRate
        {
            // This can still return null, because the fallback below applies only when the setter
            // runs. A row whose binder never assigns MUnitRate reads back null, not 1.
            get { return mUnitRate; }
            // Unlike every other setter here, null is not skipped but replaced with 1, the int
            // local widened to decimal. If 2.5 is assigned and then null, reading back gives 1,
            // not 2.5. A non-null value goes through ToTranslateRateDecimal.
            set { var resultRate = 1; if (value != null) mUnitRate = value.Value.ToTranslateRateDecimal(); else mUnitRate = resultRate; }
        }
        /// <summary>
        /// Backing field for MUnitRate, written on every assignment, including null.
        /// </summary>
        private decimal? mUnitRate;

        /// <summary>
        /// 主辅单位消息
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 辅助计量单位
        /// </summary>
        public int? FloatUID { get; set; }

        /// <summary>
        /// 辅主单位转换率
        /// </summary>
        public decimal? FloatUnitRate
        {
            get { return floatUnitRate; }
            // Uses the same conversion as MUnitRate but the usual null-skipping rule, so null
            // leaves FloatUnitRate null or at its earlier value instead of turning it into 1.
            set { if (value != null) floatUnitRate = value.Value.ToTranslateRateDecimal(); }
        }
        /// <summary>
        /// Backing field for FloatUnitRate; it is null until a non-null rate is assigned.
        /// </summary>
        private decimal? floatUnitRate;

        /// <summary>
        /// 辅助单位消息
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 暂停原因
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        /// 价格来源
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 价格来源单据单据编号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// A plain int with no default, so it is 0 when the request leaves it out; it sits beside
        /// FromBillNumberID.
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// Also 0 when absent. It is typed as an int, while the row's own BillType property uses
        /// the BillType type.
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 单据进度
        /// </summary>
        public int IsDone { get; set; }

        /// <summary>
        /// 拆分行号
        /// </summary>
        public int SplitId { get; set; }

        /// <summary>
        /// 已停止
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// 赠品
        /// </summary>
        public int IsGift { get; set; }

        /// <summary>
        /// 物品编号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 物品定位
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// Defaults to 2 whenever a row is built without a SID. Unlike the header's SID, it is a
        /// non-nullable int and carries no Required rule, so a missing value never fails validation
        /// here.
        /// </summary>
        public int SID { get; set; } = 2;
    }
}
