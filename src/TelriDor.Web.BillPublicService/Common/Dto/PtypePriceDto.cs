/*
 * Carries the price data for one product unit. This includes unit rates and barcode, the
 * last-order discount and price tracks, 13 preset sale prices and 7 preset purchase prices with
 * their IsVirtual flags, top and floor prices, and reference, member, promotion, processing and
 * retail prices along with their taxes. Most prices are plain decimals, so an unset one reads 0.
 * The taxes and DefaultPrice are decimal?, so null marks a value that is absent rather than zero.
 * The type has no logic except the SubContractPrice property over its private field.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// LowerCaseKey is set to true here, as on the other Dto types in this namespace.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class PtypePriceDto
    {
        /// <summary>
        /// 商品代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 单位类型 基本单位或辅助单位
        /// </summary>
        public int RateType { get; set; }
        /// <summary>
        /// 单位转化率
        /// </summary>
        public decimal UnitRate { get; set; }
        /// <summary>
        /// 商品单位是否自基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 商品单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 条码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 单位转换率
        /// </summary>
        public decimal OldRate { get; set; }

        /// <summary>
        /// 折扣数
        /// </summary>
        public decimal DiscountTrack { get; set; }
        /// <summary>
        /// 折扣价
        /// </summary>
        public decimal DiscountPriceTrack { get; set; }
        /// <summary>
        /// 原售价
        /// </summary>
        public decimal PriceTrack { get; set; }
        /// <summary>
        /// 含税折扣数
        /// </summary>
        public decimal TaxTrack { get; set; }
        /// <summary>
        /// 含税折扣价
        /// </summary>
        public decimal TaxPriceTrack { get; set; }

        /// <summary>
        /// 折扣数(存储最后下单的折扣数-非商品且客户类型是个人)
        /// </summary>
        public decimal DiscountTrackStype { get; set; }
        /// <summary>
        /// 折扣价(存储最后下单的折扣价-非商品且客户类型是个人)
        /// </summary>
        public decimal DiscountPriceTrackStype { get; set; }
        /// <summary>
        /// 原售价(存储最后下单的原售价-非商品且客户类型是个人)
        /// </summary>
        public decimal PriceTrackStype { get; set; }
        /// <summary>
        /// 含税折扣数(存储最后下单的含税折扣数-非商品且客户类型是个人)
        /// </summary>
        public decimal TaxTrackStype { get; set; }
        /// <summary>
        /// 含税折扣价(存储最后下单的含税折扣价-非商品且客户类型是个人)
        /// </summary>
        public decimal TaxPriceTrackStype { get; set; }

        /// <summary>
        /// 获取折扣数/折扣价/原售价/含税折扣数/含税折扣的来源：0-(商品的代码+全称+客户ID)唯一确定一条记录，1-(商品的全称+客户ID)唯一确定一条记录
        /// </summary>
        public int pricetracksource { get; set; }

        /// <summary>
        /// 建议售价
        /// </summary>
        public decimal RecPrice { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        public decimal BaseRetailPrice { get; set; }

        /// <summary>
        /// 销售价格1
        /// </summary>
        public decimal PreSalePrice1 { get; set; }
        /// <summary>
        /// PreSalePrice2 through PreSalePrice10 continue the numbered sale price slots after
        /// PreSalePrice1. An unfilled slot is 0, not null, so 0 cannot be told apart from a price
        /// that was not given.
        /// </summary>
        public decimal PreSalePrice2 { get; set; }
        public decimal PreSalePrice3 { get; set; }
        public decimal PreSalePrice4 { get; set; }
        public decimal PreSalePrice5 { get; set; }
        public decimal PreSalePrice6 { get; set; }
        public decimal PreSalePrice7 { get; set; }
        public decimal PreSalePrice8 { get; set; }
        public decimal PreSalePrice9 { get; set; }
        public decimal PreSalePrice10 { get; set; }
        /// <summary>
        /// PreBuyPrice1 through PreBuyPrice5 are the first purchase price slots. The purchase
        /// series resumes at PreBuyPrice6 and PreBuyPrice7 below, after sale slots 11 to 13, so the
        /// slots are split across two groups.
        /// </summary>
        public decimal PreBuyPrice1 { get; set; }
        public decimal PreBuyPrice2 { get; set; }
        public decimal PreBuyPrice3 { get; set; }
        public decimal PreBuyPrice4 { get; set; }
        public decimal PreBuyPrice5 { get; set; }

        /// <summary>
        /// 销售价格11
        /// </summary>
        public decimal PreSalePrice11 { get; set; }
        /// <summary>
        /// PreSalePrice12 and PreSalePrice13 close the sale series at 13 slots.
        /// </summary>
        public decimal PreSalePrice12 { get; set; }
        public decimal PreSalePrice13 { get; set; }
        /// <summary>
        /// PreBuyPrice6 and PreBuyPrice7 close the purchase series at 7 slots.
        /// </summary>
        public decimal PreBuyPrice6 { get; set; }
        public decimal PreBuyPrice7 { get; set; }

        /// <summary>
        /// 顶价
        /// </summary>
        public decimal TopSalePrice { get; set; }
        /// <summary>
        /// 底价
        /// </summary>
        public decimal LowSalePrice { get; set; }
        /// <summary>
        /// 采购最高价格
        /// </summary>
        public decimal TopBuyPrice { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        public decimal RetailPrice { get; set; }
        /// <summary>
        /// 是否使用销售价格1
        /// </summary>
        public decimal IsVirtualPreSalePrice1 { get; set; }
        /// <summary>
        /// There is one IsVirtual flag per sale price slot, numbered the same way:
        /// IsVirtualPreSalePrice1 to 13 match PreSalePrice1 to 13. The flags are typed decimal, not
        /// bool, so they default to 0 and must be read as numbers.
        /// </summary>
        public decimal IsVirtualPreSalePrice2 { get; set; }
        public decimal IsVirtualPreSalePrice3 { get; set; }
        public decimal IsVirtualPreSalePrice4 { get; set; }
        public decimal IsVirtualPreSalePrice5 { get; set; }
        public decimal IsVirtualPreSalePrice6 { get; set; }
        public decimal IsVirtualPreSalePrice7 { get; set; }
        public decimal IsVirtualPreSalePrice8 { get; set; }
        public decimal IsVirtualPreSalePrice9 { get; set; }
        public decimal IsVirtualPreSalePrice10 { get; set; }
        public decimal IsVirtualPreSalePrice11 { get; set; }
        public decimal IsVirtualPreSalePrice12 { get; set; }
        public decimal IsVirtualPreSalePrice13 { get; set; }
        /// <summary>
        /// IsVirtualPreBuyPrice1 to 7 match PreBuyPrice1 to 7 one for one. Adding a price slot on
        /// either side needs a matching flag here to keep the two series aligned.
        /// </summary>
        public decimal IsVirtualPreBuyPrice1 { get; set; }
        public decimal IsVirtualPreBuyPrice2 { get; set; }
        public decimal IsVirtualPreBuyPrice3 { get; set; }
        public decimal IsVirtualPreBuyPrice4 { get; set; }
        public decimal IsVirtualPreBuyPrice5 { get; set; }
        public decimal IsVirtualPreBuyPrice6 { get; set; }
        public decimal IsVirtualPreBuyPrice7 { get; set; }
        /// <summary>
        /// 计算建议售价时使用的购进价格
        /// </summary>
        public decimal StypeRecPrice { get; set; }
        /// <summary>
        /// StypeRecSalePrice sits beside StypeRecPrice, just as amgrecstypesaleprice sits beside
        /// amgrecstypebuyprice below.
        /// </summary>
        public decimal StypeRecSalePrice { get; set; }

        /// <summary>
        /// 计算建议售价时使用的购进价格
        /// </summary>
        public decimal amgrecstypebuyprice { get; set; }
        /// <summary>
        /// 计算建议售价时使用的销售价格
        /// </summary>
        public decimal amgrecstypesaleprice { get; set; }
        /// <summary>
        /// 评估价
        /// </summary>
        public decimal RecAppraisalPrice { get; set; }
        /// <summary>
        /// 发运价
        /// </summary>
        public decimal RecSendPrice { get; set; }
        /// <summary>
        /// Like the reference prices that follow, this is non-nullable, so a missing cost reads 0.
        /// </summary>
        public decimal ReferCostPrice { get; set; }
        /// <summary>
        /// 进价参考价
        /// </summary>
        public decimal PReferPrice { get; set; }
        /// <summary>
        /// 售价参考价
        /// </summary>
        public decimal SReferPrice { get; set; }
        /// <summary>
        /// 组装拆卸
        /// </summary>
        public int iscombinationproduct { get; set; }
        /// <summary>
        /// 组装价格
        /// </summary>
        public decimal combinationprice { get; set; }
        /// <summary>
        /// 会员折扣
        /// </summary>
        public decimal VipDiscount { get; set; }
        /// <summary>
        /// 会员价
        /// </summary>
        public decimal VipPrice { get; set; }
        /// <summary>
        /// 当前单位的促销价
        /// </summary>
        public decimal PromotePrice { get; set; }
        /// <summary>
        /// 销售价格带出的税
        /// </summary>
        public decimal? SaleTax { get; set; }
        /// <summary>
        /// 进价价格带出的税
        /// </summary>
        public decimal? BuyTax { get; set; }
        /// <summary>
        /// This is the backing field of SubContractPrice. The property only reads and writes this
        /// field, so the field and the property are always the same value, 0 until set.
        /// </summary>
        private decimal _SubContractPrice;
        /// <summary>
        /// 加工价格
        /// </summary>
        public decimal SubContractPrice { get { return _SubContractPrice; } set { _SubContractPrice = value; } }
        /// <summary>
        /// 加工价带出的税              
        /// </summary>
        public decimal? SubContractTax { get; set; }
        /// <summary>
        /// 零售定价
        /// </summary>
        public decimal? DefaultPrice { get; set; }
        /// <summary>
        /// 促销Id（如果有低于底价进价时比较用）
        /// </summary>
        public int _ID { get; set; }
    }
}
