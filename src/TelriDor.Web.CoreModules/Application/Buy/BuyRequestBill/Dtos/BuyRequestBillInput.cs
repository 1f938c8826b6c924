/*
 * Carries a purchase request bill, a header plus its detail rows, submitted for creation. The
 * class attributes mark it for mapping onto BuyRequestBillEntity and for checking by the header,
 * detail and bill-define validators. Data annotations reject a missing bill date, department,
 * handler or store, and a bill code over 200 characters. ImportType starts at -999, so its
 * Required check passes unless a caller explicitly sets it to null. Numeric fields go through
 * extension conversions (ToTax, ToDiscount, ToQty, ToPrice, ToTotal, ToTranslateRateDecimal)
 * inside their setters, so reads return the converted value. Assigning null leaves the previous
 * value in place, except for MUnitRate.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos
{
    /// <summary>
    /// 采购申请单新增输入
    /// </summary>
    [Serializable]
    [CreateMapTo(typeof(BuyRequestBillEntity))]
    [Validator(typeof(BuyRequestBillHeaderValidator))]
    [Validator(typeof(BuyRequestBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class BuyRequestBillInput : BillInputDto, IObjectClone
    {
        /// <summary>
        /// 申单日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// Has no annotation, so it may be null or of any length; only BillCode carries a length
        /// limit among the header strings.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 供货单位
        /// </summary>
        public int? DealBID { get; set; }

        /// <summary>
        /// 供货单位
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// Nullable and not read by either validator shown, so a bill without a suggested order
        /// date passes validation.
        /// </summary>
        public DateTime? SuggestOrderDate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int? Maker { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int? Reviser { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal? TotalQty { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal? TotalMoney { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 门店Id
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 是否审核
        /// </summary>
        public int? IfAudit { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// The header need date is optional; the detail validator instead requires RequestDate on
        /// every row.
        /// </summary>
        public DateTime? RequestDate { get; set; }

        public DateTime? CheckTime { get; set; }

        public DateTime? BillTime { get; set; }

        /// <summary>
        /// These header flags are ints, not bools, and are 0 when never assigned; nothing in the
        /// validators reads them.
        /// </summary>
        public int IsStop { get; set; }

        public int IsAsk { get; set; }

        public int IsBuy { get; set; }

        public int PrePriceNum { get; set; }

        /// <summary>
        /// 表头税率
        /// </summary>
        public decimal? Tax
        {

            // Returns the converted rate held in the backing field, which stays null until a
            // non-null value is assigned.
            get
            {
                return tax;
            }
            // The setter has no else branch, so assigning null is a no-op and cannot clear a rate
            // that was set earlier.
            set
            {
                if (value.HasValue)
                {
                    // Stores the result of ToTax rather than the raw input, so reading Tax back
                    // gives the converted value.
                    tax = value.Value.ToTax();
                }
            }
        }
        /// <summary>
        /// Backing field for Tax; it is written only through the setter above.
        /// </summary>
        private decimal? tax;

        /// <summary>
        /// 表头折扣
        /// </summary>
        public decimal? Discount
        {
            // Works like Tax, but values pass through ToDiscount; the header discount is not
            // checked by the validators, only the per-row Discount is.
            get
            {
                return discount;
            }
            set
            {
                // A null assignment is ignored here too, so the last non-null discount survives.
                if (value.HasValue)
                {
                    discount = value.Value.ToDiscount();
                }
            }
        }
        /// <summary>
        /// Backing field for the header Discount; null until a value is assigned.
        /// </summary>
        private decimal? discount;


        public int IsOrder { get; set; }

        public string FileIDList { get; set; }

        /// <summary>
        /// Unlike Tax and Discount, this amount is a plain property and is stored exactly as given,
        /// with no conversion.
        /// </summary>
        public decimal? DiscountMoney { get; set; }

        /// <summary>
        /// 导入类型 ：100（单据导入）
        /// </summary>
        [Required(ErrorMessage = "导入类型不能为空！")]
        public int? ImportType { get; set; } = -999;

        /// <summary>
        /// The detail validator rejects a null or empty list with the message 请选择商品 before it looks
        /// at any row.
        /// </summary>
        public List<BuyRequestBillInputDetail> Details { get; set; }

        /// <summary>
        /// 自定义表头参数
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义表体参数
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
    }
    /// <summary>
    /// 采购申请单入口实体
    /// </summary>
    [CreateMapTo(typeof(BuyRequestBillDetailEntity))]
    public class BuyRequestBillInputDetail
    {
        /// <summary>
        /// Zero-based position used only for error reporting: validators report __RowIndex + 1, so
        /// a row left at the default 0 is reported as row 1 with the column key attached.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 申请单表体Id
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 申请对应的单号
        /// </summary>
        public long? BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 需求日期
        /// </summary>
        public DateTime? RequestDate { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int? PID { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public int? EID { get; set; }
        /// <summary>
        /// 成本计算方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }

        public int? ItemID { get; set; }

        /// <summary>
        /// 供货单位
        /// </summary>
        public int? DealBID { get; set; }

        /// <summary>
        /// 供货单位
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// The row's suggested order date is optional, like the header's; note that SID below
        /// defaults to 2 when the caller leaves it unset.
        /// </summary>
        public DateTime? SuggestOrderDate { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public int SID { get; set; } = 2;

        /// <summary>
        /// 单位Id
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        /// 业务单位ID
        /// </summary>
        public int? MUID { get; set; }

        /// <summary>
        /// 是否使用基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 整数数量
        /// </summary>
        public decimal? Qty
        {
            // Returns the value produced by ToQty; the detail validator checks MQty, not this base
            // quantity.
            get
            {
                return qty;
            }

            set
            {
                // Null assignments are skipped, so an explicit null in the payload leaves any
                // earlier quantity unchanged.
                if (value.HasValue)
                {
                    qty = value.Value.ToQty();
                }
            }
        }
        private decimal? qty;

        /// <summary>
        /// 价格
        /// </summary>
        public decimal? Price
        {
            get
            {
                return price;
            }

            set
            {
                if (value.HasValue)
                {
                    // Unit prices (Price, TaxPrice, DiscountPrice, MDiscountPrice, MPrice,
                    // MTaxPrice) all go through ToPrice, so they share one conversion.
                    price = value.Value.ToPrice();
                }
            }
        }
        private decimal? price;

        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Total
        {
            get
            {
                return total;
            }

            set
            {
                if (value.HasValue)
                {
                    // Amounts (Total, TaxTotal, TaxMoney, DiscountTotal and the Reach totals) all
                    // go through ToTotal rather than ToPrice.
                    total = value.Value.ToTotal();
                }
            }
        }
        private decimal? total;

        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax
        {
            get
            {
                return tax;
            }

            set
            {
                if (value.HasValue)
                {
                    // The row tax rate uses the same ToTax conversion as the header Tax; the
                    // detail validator reports a row whose Tax is still null.
                    tax = value.Value.ToTax();
                }
            }
        }
        private decimal? tax;

        /// <summary>
        /// 含税价
        /// </summary>
        public decimal? TaxPrice
        {
            get
            {
                return taxPrice;
            }
            set
            {
                if (value.HasValue)
                {
                    // The tax-inclusive price is converted with ToPrice, exactly like the untaxed
                    // Price.
                    taxPrice = value.Value.ToPrice();
                }
            }
        }
        private decimal? taxPrice;

        /// <summary>
        /// 金额税
        /// </summary>
        public decimal? TaxTotal
        {
            get
            {
                return taxTotal;
            }

            set
            {
                if (value.HasValue)
                {
                    // The tax-inclusive amount and the tax amount below both use ToTotal.
                    taxTotal = value.Value.ToTotal();
                }
            }
        }
        private decimal? taxTotal;

        /// <summary>
        /// 税额
        /// </summary>
        public decimal? TaxMoney
        {
            get
            {
                return taxMoney;
            }

            set
            {
                if (value.HasValue)
                {
                    taxMoney = value.Value.ToTotal();
                }
            }
        }
        private decimal? taxMoney;

        /// <summary>
        /// 扣率
        /// </summary>
        public decimal? Discount
        {
            get
            {
                return discount;
            }

            set
            {
                if (value.HasValue)
                {
                    // The row discount passes through ToDiscount; the detail validator then
                    // requires it to be non-null and at least 0.
                    discount = value.Value.ToDiscount();
                }
            }
        }
        private decimal? discount;

        /// <summary>
        /// 折扣价
        /// </summary>
        public decimal? DiscountPrice
        {
            get
            {
                return discountPrice;
            }
            set
            {
                if (value.HasValue)
                {
                    discountPrice = value.Value.ToPrice();
                }
            }
        }
        private decimal? discountPrice;

        /// <summary>
        /// 折扣价
        /// </summary>
        public decimal? MDiscountPrice
        {
            get
            {
                return mDiscountPrice;
            }
            set
            {
                if (value.HasValue)
                {
                    mDiscountPrice = value.Value.ToPrice();
                }
            }
        }
        private decimal? mDiscountPrice;

        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal? DiscountTotal
        {
            get
            {
                return discountTotal;
            }

            set
            {
                if (value.HasValue)
                {
                    discountTotal = value.Value.ToTotal();
                }
            }
        }
        private decimal? discountTotal;

        /// <summary>
        /// 业务数量
        /// </summary>
        public decimal? MQty
        {
            get
            {
                return mQty;
            }

            set
            {
                if (value.HasValue)
                {
                    // The business-unit quantity is stored after ToQty; the detail validator
                    // rejects it when null or exactly 0.
                    mQty = value.Value.ToQty();
                }
            }
        }
        private decimal? mQty;

        /// <summary>
        /// 业务换算比例
        /// </summary>
        public decimal? MUnitRate
        {
            get
            {
                return mUnitRate;
            }

            set
            {
                // Fallback rate used when null is assigned.
                int temp = 1;

                // Unlike every other converted setter here, this one does not ignore null.
                if (value.HasValue)
                {
                    // A supplied rate is stored after ToTranslateRateDecimal.
                    mUnitRate = value.Value.ToTranslateRateDecimal();
                }
                else
                {
                    // Assigning null stores 1 instead of keeping the old rate, so an explicit null
                    // always yields a rate of 1.
                    mUnitRate = temp;
                }
            }
        }
        /// <summary>
        /// Starts as null; it becomes 1 only if null is actually assigned, so a row that never sets
        /// MUnitRate reads back null, not 1.
        /// </summary>
        private decimal? mUnitRate;

        /// <summary>
        /// 业务单位名称
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 业务价格
        /// </summary>
        public decimal? MPrice
        {
            get
            {
                return mPrice;
            }
            set
            {
                if (value.HasValue)
                {
                    mPrice = value.Value.ToPrice();
                }
            }
        }
        private decimal? mPrice;

        /// <summary>
        /// 业务含税价
        /// </summary>
        public decimal? MTaxPrice
        {
            get
            {
                return mTaxPrice;
            }
            set
            {
                if (value.HasValue)
                {
                    mTaxPrice = value.Value.ToPrice();
                }
            }
        }
        private decimal? mTaxPrice;

        /// <summary>
        /// 浮动单位ID
        /// </summary>
        public int? FloatUID { get; set; }

        /// <summary>
        /// 浮动单位与基本单位换算比例
        /// </summary>
        public decimal? FloatUnitRate
        {
            get
            {
                return floatUnitRate;
            }

            set
            {
                if (value.HasValue)
                {
                    // Uses the same conversion as MUnitRate, but a null assignment is ignored and
                    // there is no fallback to 1.
                    floatUnitRate = value.Value.ToTranslateRateDecimal();
                }
            }
        }
        private decimal? floatUnitRate;

        /// <summary>
        /// 浮动数量显示
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 浮动数量
        /// </summary>
        public decimal? FloatQty
        {
            get
            {
                return floatQty;
            }

            set
            {
                if (value.HasValue)
                {
                    // The floating-unit quantity is converted with ToQty like the other
                    // quantities; nothing in the validators reads it.
                    floatQty = value.Value.ToQty();
                }
            }
        }
        private decimal? floatQty;

        /// <summary>
        /// 价格来源
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 停购原因
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        /// 商品备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 计订货数量
        /// </summary>
        public decimal? OrderQty
        {
            get
            {
                return orderQty;
            }
            set
            {
                if (value.HasValue)
                {
                    // The ordered-quantity counters (OrderQty, OrderFloatQty) use ToQty and keep
                    // their prior value when null is assigned.
                    orderQty = value.Value.ToQty();
                }
            }
        }
        private decimal? orderQty;

        /// <summary>
        /// 浮动计订货数量
        /// </summary>
        public decimal? OrderFloatQty
        {
            get
            {
                return orderFloatQty;
            }
            set
            {
                if (value.HasValue)
                {
                    orderFloatQty = value.Value.ToQty();
                }
            }
        }
        private decimal? orderFloatQty;

        /// <summary>
        /// 计已收货数量
        /// </summary>
        public decimal? ReachQty
        {
            get
            {
                return reachQty;
            }

            set
            {
                if (value.HasValue)
                {
                    // The received quantity and the received amounts below follow the same rule:
                    // quantities use ToQty and amounts use ToTotal.
                    reachQty = value.Value.ToQty();
                }
            }
        }
        private decimal? reachQty;

        /// <summary>
        /// 计已收货金额
        /// </summary>
        public decimal? ReachTotal
        {
            get
            {
                return reachTotal;
            }

            set
            {
                if (value.HasValue)
                {
                    reachTotal = value.Value.ToTotal();
                }
            }
        }
        private decimal? reachTotal;

        /// <summary>
        /// 折扣已收货金额
        /// </summary>
        public decimal? ReachDiscountTotal
        {
            get
            {
                return reachDiscountTotal;
            }

            set
            {
                if (value.HasValue)
                {
                    reachDiscountTotal = value.Value.ToTotal();
                }
            }
        }
        private decimal? reachDiscountTotal;

        /// <summary>
        /// 含税已收货金额
        /// </summary>
        public decimal? ReachTaxTotal
        {
            get
            {
                return reachTaxTotal;
            }

            set
            {
                if (value.HasValue)
                {
                    reachTaxTotal = value.Value.ToTotal();
                }
            }
        }
        private decimal? reachTaxTotal;

        /// <summary>
        /// 采购员Id
        /// </summary>
        public int PBUsercodeID { get; set; }

        /// <summary>
        /// 来源单据主表ID【标识从哪个采购计划单、采购申请单、采购订单生成的】
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源采购计划单、采购申请单、采购订单表体ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源采购计划单、采购申请单、采购订单表体BillType Id
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 是否停购：如果计划单停购，不允许计划单下游转单操作
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// 是否请购：如果计划单请购为是，计划单下游【采购申请单、采购订单】表体记录自动添加
        /// </summary>
        public int IsAsk { get; set; }

        /// <summary>
        /// 是否采购
        /// </summary>
        public int IsBuy { get; set; }

        /// <summary>
        /// 是否订货
        /// </summary>
        public int IsOrder { get; set; }

        /// <summary>
        /// 回馈类型：100未处理 101正常回馈 102不生成回馈
        /// </summary>
        public string FeedBack { get; set; }

        /// <summary>
        /// 采购计划单\采购申请单\采购订单状态标识|采购计划单\采购申请单\采购订单|拒绝处理
        /// </summary>
        public BuyRequestStateEnum PlanState { get; set; } = BuyRequestStateEnum.BuyRequestBill;
    }
}
