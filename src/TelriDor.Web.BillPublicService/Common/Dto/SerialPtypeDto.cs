namespace TelriDor.Web.BillPublicService.Common.Dto
{
    using System;
    using Galbenia.Web.Ajax;
    using System.Collections.Generic;
    using JalviTec.ORM;
    using TelriDor.Web.Config;
    using Galbenia.Web;
    using System.Web;
    using TelriDor.Web.Caches;
    using TelriDor.Web.Core;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Bill;
    using Newtonsoft.Json;

    /// <summary>
    /// 返回客户端商品序列号档案的数据结构
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SerialPtypeDto : ICloneable
    {
        /// <summary>
        /// 行索引(前端视图使用)
        /// </summary>
        public int __rowIndex { get; set; }

        /// <summary>
        /// 表单菜单跳转新增数据时候使用
        /// </summary>
        public int PtypeFreshFlag { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public Int32 PID { get; set; }

        /// <summary>
        /// 商品类别ID，卡券管理使用
        /// </summary>
        public String TypeID { get; set; }

        /// <summary>
        /// 商品ID，卡券管理使用
        /// </summary>
        public String ParID { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public String UserCode { get; set; }

        /// <summary>
        /// 商品全名
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        public String EntryCode { get; set; }

        /// <summary>
        /// 是否使用条码
        /// </summary>
        public Boolean IfUseEntryCode { get; set; }

        /// <summary>
        /// 是否使用多重条码
        /// </summary>
        public Boolean IsMultipleEntryCode { get; set; }

        /// <summary>
        /// 商品多条码
        /// </summary>
        public String MultipleEntryCode { get; set; }

        /// <summary>
        /// 修改商品并不更改库存数量
        /// </summary>
        public Boolean IfUseGoodsNum { get; set; }

        /// <summary>
        /// 启用可变序列号
        /// </summary>
        public Boolean IfSerial { get; set; }

        /// <summary>
        /// 可变序列号位数
        /// </summary>
        public Int32 SerialCount { get; set; }

        /// <summary>
        /// 服务类商品
        /// </summary>
        public Boolean IsService { get; set; }

        /// <summary>
        /// 启用组合商品
        /// </summary>
        public Boolean IsCombinationProduct { get; set; }

        /// <summary>
        /// parBarcodeLevel
        /// </summary>
        public Int32 ItemTypeID { get; set; }

        /// <summary>
        /// 辅助单位
        /// </summary>
        public String AssistantUnit { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        public Int32 CostingMethod { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public Decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 客户编号
        /// </summary>
        public String CustomerCode { get; set; }

        /// <summary>
        /// 最长使用时间
        /// </summary>
        public Int32 UsefulLifeDay { get; set; }

        /// <summary>
        /// 积分
        /// </summary>
        public Decimal Integral { get; set; }

        /// <summary>
        /// 购进税率
        /// </summary>
        public Decimal? BuyTax { get; set; }

        /// <summary>
        /// 销售税率
        /// </summary>
        public Decimal? SaleTax { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public Int32 AssignKid { get; set; }

        /// <summary>
        /// 货位名称
        /// </summary>
        public String AssignKfullname { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public Int32 AssignCargoid { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public String AssignCargofullname { get; set; }


        #region 序列号信息

        /// <summary>
        /// 商品Id
        /// </summary>
        public Int32 ItemID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public String ItemName { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public String ProduceDate { get; set; }

        /// <summary>
        /// 到期日期
        /// </summary>
        public String ValidDate { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public String GoodsNumber { get; set; }

        /// <summary>
        /// 货物属性
        /// </summary>
        public Int32 GoodsCostOrder { get; set; }

        /// <summary>
        /// 独立销售
        /// </summary>
        public Boolean OnlyOneGoods { get; set; }


        #endregion

        #region 商品计量单位信息
        /// <summary>
        /// 基本计量单位-Id
        /// </summary>
        public Int32 UID { get; set; }

        /// <summary>
        /// 基本计量单位-名称
        /// </summary>
        public String Unit { get; set; }

        /// <summary>
        /// 基本计量单位-基本数转换1级计量单位的倍数(为"1级计量单位：1基本计量单位"的“1”)
        /// </summary>
        public Decimal Rate { get; set; }

        /// <summary>
        /// 1级计量单位-ID
        /// </summary>
        public Int32 MUID { get; set; }

        /// <summary>
        /// 1级计量单位-名称
        /// </summary>
        public String MUnit { get; set; }

        /// <summary>
        /// 1级计量单位-基本数转换1级计量单位的倍数(为"1级计量单位：1基本计量单位"的“1”)
        /// </summary>
        public Decimal MunitRate { get; set; }

        /// <summary>
        /// 1级计量单位代码
        /// </summary>
        public String MUnitCode { get; set; }

        /// <summary>
        /// 浮动计量单位-ID
        /// </summary>
        public Int32 FloatUID { get; set; }

        /// <summary>
        /// 浮动计量单位-名称
        /// </summary>
        public String FloatUnit { get; set; }

        /// <summary>
        /// 浮动计量单位-基本数转换1级计量单位的倍数(为"1级计量单位：1基本计量单位"的“1”)
        /// </summary>
        public Decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 自定义的其他计量单位
        /// </summary>
        public List<Assistant> CustomAssistantUnits { get; set; }
        #endregion

        /// <summary>
        /// 含税价
        /// </summary>
        public Decimal InputPrice { get; set; }

        /// <summary>
        /// 1级计量单位换算形式
        /// </summary>
        public Int32 RateType { get; set; }

        /// <summary>
        /// 星云计量单位倍数
        /// </summary>
        public Decimal UnitRate { get; set; }

        /// <summary>
        /// 是否基本计量单位的唯一ID
        /// </summary>
        public Int32 IsBaseUnitID { get; set; }

        /// <summary>
        /// 货品大部分都是验证旧的计量单位倍数
        /// 
        /// {销售/采购/出库/入库/盘点/转仓/库存}
        /// RateType=1 1级计量单位：1基本计量单位
        /// RateType=2 1驼计量单位：1级计量单位
        /// 
        /// ptype表里面的
        /// Rate = 1.00000000
        /// MUnitRate = 200.00000000 记录1级计量的倍数
        /// 
        /// OldRate 用于转换Units里面的倍数
        /// </summary>
        public Decimal OldRate { get; set; }

        /// <summary>
        /// 采购订单批次折扣率
        /// </summary>
        public Decimal DiscountTrack
        {
            // The batch tracking fields for purchase orders, from here to TaxPriceTrack, are a set
            // of five: discount rate, discount amount, net price, tax and gross price. They are
            // plain decimals defaulting to 0, so an unfilled set reads as all zeros rather than
            // null. pricetracksource says which set was filled, with 0 for the purchase order
            // records and 1 for sod records, per its comment. Readers should check that flag
            // before trusting these values.
            get;
            set;
        }

        /// <summary>
        /// 采购订单批次折扣额
        /// </summary>
        public Decimal DiscountPriceTrack
        {
            // This is the purchase order batch discount amount. It sits beside the rate above, and
            // nothing here keeps the two consistent. Whoever fills the set must keep rate, amount
            // and prices in agreement.
            get;
            set;
        }

        /// <summary>
        /// 采购订单批次不含税价
        /// </summary>
        public Decimal PriceTrack
        {
            // This net price and TaxPriceTrack below form a pair. The class does not work out
            // either one from the other or from TaxTrack, so all three must be set together by the
            // producer.
            get;
            set;
        }

        /// <summary>
        /// 采购订单批次税额
        /// </summary>
        public Decimal TaxTrack
        {
            // This tax amount is stored as supplied. No rounding or recomputation happens in this
            // class.
            get;
            set;
        }

        /// <summary>
        /// 采购订单批次含税价
        /// </summary>
        public Decimal TaxPriceTrack
        {
            // The gross price of the purchase order batch set. It is filled independently of the
            // net price and tax above it.
            get;
            set;
        }


        /// <summary>
        /// sod单据记录折扣率
        /// </summary>
        public Decimal DiscountTrackStype
        {
            // The Stype-suffixed set mirrors the five purchase order track fields for sod records.
            // It applies when pricetracksource is 1. Both sets can be present on one object,
            // because nothing here clears the set that is not in use.
            get;
            set;
        }

        /// <summary>
        /// sod单据记录折扣额
        /// </summary>
        public Decimal DiscountPriceTrackStype
        {
            // This is the sod discount amount, paired with the DiscountTrackStype rate above it.
            // The class does not check one against the other.
            get;
            set;
        }

        /// <summary>
        /// sod单据记录不含税价
        /// </summary>
        public Decimal PriceTrackStype
        {
            // The sod net price. It is set independently of TaxPriceTrackStype.
            get;
            set;
        }

        /// <summary>
        /// sod单据记录税额
        /// </summary>
        public Decimal TaxTrackStype
        {
            // The sod tax amount. It is stored as given, with no recomputation here.
            get;
            set;
        }

        /// <summary>
        /// sod单据记录含税价
        /// </summary>
        public Decimal TaxPriceTrackStype
        {
            // The sod gross price, which closes the Stype set. Like the purchase order set, it
            // defaults to 0 when no sod record was loaded.
            get;
            set;
        }

        #region 采购订单批次汇总及单据记录

        /// <summary>
        /// 数据来源标识 0：bod 1：sod
        /// </summary>
        public int pricetracksource { get; set; }

        #endregion

        #region 业务：订单、进销存

        /// <summary>
        /// 采购参考价
        /// </summary>
        public Decimal RecPrice { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        public Decimal BaseRetailPrice { get; set; }

        /// <summary>
        /// 价格1
        /// </summary>
        public Decimal PreSalePrice1 { get; set; }

        /// <summary>
        /// 价格2
        /// </summary>
        public Decimal PreSalePrice2 { get; set; }

        /// <summary>
        /// 价格3
        /// </summary>
        public Decimal PreSalePrice3 { get; set; }

        /// <summary>
        /// 价格4
        /// </summary>
        public Decimal PreSalePrice4 { get; set; }

        /// <summary>
        /// 价格5
        /// </summary>
        public Decimal PreSalePrice5 { get; set; }

        /// <summary>
        /// 价格6
        /// </summary>
        public Decimal PreSalePrice6 { get; set; }

        /// <summary>
        /// 价格7
        /// </summary>
        public Decimal PreSalePrice7 { get; set; }

        /// <summary>
        /// 价格8
        /// </summary>
        public Decimal PreSalePrice8 { get; set; }

        /// <summary>
        /// 价格9
        /// </summary>
        public Decimal PreSalePrice9 { get; set; }

        /// <summary>
        /// 价格10
        /// </summary>
        public Decimal PreSalePrice10 { get; set; }

        /// <summary>
        /// 进1
        /// </summary>
        public Decimal PreBuyPrice1 { get; set; }

        /// <summary>
        /// 进2
        /// </summary>
        public Decimal PreBuyPrice2 { get; set; }

        /// <summary>
        /// 进3
        /// </summary>
        public Decimal PreBuyPrice3 { get; set; }

        /// <summary>
        /// 进4
        /// </summary>
        public Decimal PreBuyPrice4 { get; set; }

        /// <summary>
        /// 进5
        /// </summary>
        public Decimal PreBuyPrice5 { get; set; }

        /// <summary>
        /// 价格11
        /// </summary>
        public Decimal PreSalePrice11 { get; set; }

        /// <summary>
        /// 价格12
        /// </summary>
        public Decimal PreSalePrice12 { get; set; }

        /// <summary>
        /// 价格13
        /// </summary>
        public Decimal PreSalePrice13 { get; set; }

        /// <summary>
        /// 进6
        /// </summary>
        public Decimal PreBuyPrice6 { get; set; }

        /// <summary>
        /// 进7
        /// </summary>
        public Decimal PreBuyPrice7 { get; set; }

        /// <summary>
        /// 销售最高价
        /// </summary>
        public Decimal TopSalePrice { get; set; }

        /// <summary>
        /// 销售最低价
        /// </summary>
        public Decimal LowSalePrice { get; set; }

        /// <summary>
        /// 采购最高价
        /// </summary>
        public Decimal TopBuyPrice { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        public Decimal RetailPrice { get; set; }

        /// <summary>
        /// 价格1是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice1 { get; set; }

        /// <summary>
        /// 价格2是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice2 { get; set; }

        /// <summary>
        /// 价格3是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice3 { get; set; }

        /// <summary>
        /// 价格4是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice4 { get; set; }

        /// <summary>
        /// 价格5是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice5 { get; set; }

        /// <summary>
        /// 价格6是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice6 { get; set; }

        /// <summary>
        /// 价格7是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice7 { get; set; }

        /// <summary>
        /// 价格8是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice8 { get; set; }

        /// <summary>
        /// 价格9是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice9 { get; set; }

        /// <summary>
        /// 价格10是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice10 { get; set; }

        /// <summary>
        /// 价格11是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice11 { get; set; }

        /// <summary>
        /// 价格12是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice12 { get; set; }

        /// <summary>
        /// 价格13是否启用
        /// </summary>
        public Decimal IsVirtualPreSalePrice13 { get; set; }

        /// <summary>
        /// 进价1是否启用
        /// </summary>
        public Decimal IsVirtualPreBuyPrice1 { get; set; }

        /// <summary>
        /// 进价2是否启用
        /// </summary>
        public Decimal IsVirtualPreBuyPrice2 { get; set; }

        /// <summary>
        /// 进价3是否启用
        /// </summary>
        public Decimal IsVirtualPreBuyPrice3 { get; set; }

        /// <summary>
        /// 进价4是否启用
        /// </summary>
        public Decimal IsVirtualPreBuyPrice4 { get; set; }

        /// <summary>
        /// 进价5是否启用
        /// </summary>
        public Decimal IsVirtualPreBuyPrice5 { get; set; }

        /// <summary>
        /// 进价6是否启用
        /// </summary>
        public Decimal IsVirtualPreBuyPrice6 { get; set; }

        /// <summary>
        /// 进价7是否启用
        /// </summary>
        public Decimal IsVirtualPreBuyPrice7 { get; set; }

        /// <summary>
        /// 客户最近成交参考价
        /// </summary>
        public Decimal StypeRecPrice { get; set; }

        /// <summary>
        /// 客户最高销售价格 
        /// </summary>
        public Decimal StypeRecSalePrice { get; set; }

        /// <summary>
        /// 供应商最高销售价格
        /// </summary>
        public Decimal amgrecstypebuyprice { get; set; }

        /// <summary>
        /// 供应商最高销售价格
        /// </summary>
        public Decimal amgrecstypesaleprice { get; set; }

        /// <summary>
        /// This property and the four below it carry no summary. The code gives them no meaning
        /// beyond a decimal that defaults to 0 when nothing sets it, like every non-nullable price
        /// here. A zero value therefore cannot be told apart from "not supplied". Treat these as
        /// wire fields and keep their names as they stand, since the client reads them by key.
        /// </summary>
        public Decimal RecAppraisalPrice { get; set; }

        public Decimal RecSendPrice { get; set; }

        /// <summary>
        /// Like RecAppraisalPrice and RecSendPrice, this is a bare decimal with no null state. A
        /// reader that must know whether a reference cost was loaded cannot rely on a non-zero
        /// check alone.
        /// </summary>
        public Decimal ReferCostPrice { get; set; }

        public Decimal PReferPrice { get; set; }

        public Decimal SReferPrice { get; set; }

        /// <summary>
        /// 启用组合商品
        /// </summary>
        public Int32 iscombinationproduct { get; set; }

        /// <summary>
        /// 组合价
        /// </summary>
        public Decimal combinationprice { get; set; }

        /// <summary>
        /// 会员折扣
        /// </summary>
        public Decimal VipDiscount { get; set; }

        /// <summary>
        /// 会员价
        /// </summary>
        public Decimal VipPrice { get; set; }

        /// <summary>
        /// 促销价
        /// </summary>
        public Decimal PromotePrice { get; set; }

        /// <summary>
        /// 缺省使用价格(前端视图使用)
        /// </summary>
        public Decimal? DefaultPrice { get; set; }
        #endregion

        #region 货位信息
        /// <summary>
        /// 采购订单货位ID
        /// </summary>
        public Int32 KID { get; set; }

        /// <summary>
        /// 采购订单货位名称
        /// </summary>
        public String KFullName { get; set; }

        /// <summary>
        /// 采购订单仓库ID
        /// </summary>
        public Int32 CargoID { get; set; }

        /// <summary>
        /// 采购订单仓库名称
        /// </summary>
        public String CargoFullName { get; set; }

        /// <summary>
        /// 销售订单货位ID
        /// </summary>
        public Int32 KOutID { get; set; }

        /// <summary>
        /// 销售订单货位名称
        /// </summary>
        public String KOutFullName { get; set; }

        /// <summary>
        /// 销售订单仓库ID
        /// </summary>
        public Int32 OutCargoID { get; set; }

        /// <summary>
        /// 销售订单仓库名称
        /// </summary>
        public String OutCargoFullName { get; set; }

        /// <summary>
        /// 转仓/调拨货位ID
        /// </summary>
        public Int32 KInID { get; set; }

        /// <summary>
        /// 转仓/调拨货位名称
        /// </summary>
        public String KInFullName { get; set; }

        /// <summary>
        /// 转仓/调拨仓库ID
        /// </summary>
        public Int32 InCargoID { get; set; }

        /// <summary>
        /// 转仓/调拨仓库名称
        /// </summary>
        public String InCargoFullName { get; set; }

        /// <summary>
        /// 期初值成套数量
        /// </summary>
        public Decimal? FloatStockQty { get; set; }

        /// <summary>
        /// 期初值成零数量
        /// </summary>
        public Decimal? FactQTY { get; set; }

        /// <summary>
        /// 期初值账面成套数量
        /// </summary>
        public Decimal? AccountQTY { get; set; }

        /// <summary>
        /// 期初值账面零数量
        /// </summary>
        public String SaleUnitQTY { get; set; }

        /// <summary>
        /// 期初值账面零数量
        /// </summary>
        public String BuyUnitQTY { get; set; }

        /// <summary>
        /// 期初值账面零数量
        /// </summary>
        public String StockUnitQTY { get; set; }

        /// <summary>
        /// 期初值账面零数量
        /// </summary>
        public Decimal? VirtualStockQTY { get; set; }

        /// <summary>
        /// 借调入-仓库ID
        /// </summary>
        public Int32 WID { get; set; }

        /// <summary>
        /// 借调入-仓库名称
        /// </summary>
        public String WFullName { get; set; }

        /// <summary>
        /// 借调入-仓库ID
        /// </summary>
        public Int32 WInID { get; set; }

        /// <summary>
        /// 借调入-仓库名称
        /// </summary>
        public String WInFullName { get; set; }

        /// <summary>
        /// 借调入-仓库ID
        /// </summary>
        public Int32 WOutID { get; set; }

        /// <summary>
        /// 借调入-仓库名称
        /// </summary>
        public String WOutFullName { get; set; }

        /// <summary>
        /// 借调出-仓库ID
        /// </summary>
        public Int32 AssignWID { get; set; }

        /// <summary>
        /// 借调出-仓库名称
        /// </summary>
        public String AssignWFullName { get; set; }

        /// <summary>
        /// 在制数量
        /// </summary>
        public Decimal? WorkShopQTY { get; set; }

        /// <summary>
        /// 企业贸易商-ID
        /// </summary>
        public Int32 DealBID { get; set; }

        /// <summary>
        /// 企业贸易商-名称
        /// </summary>
        public String DealBName { get; set; }

        /// <summary>
        /// 指定专供企业贸易商-ID
        /// </summary>
        public Int32 AssignDealBID { get; set; }

        /// <summary>
        /// 指定专供企业贸易商-名称
        /// </summary>
        public String AssignDealBName { get; set; }

        /// <summary>
        /// 委外中数量
        /// </summary>
        public Decimal? SubcontractQTY { get; set; }

        /// <summary>
        /// 员工-ID
        /// </summary>
        public Int32? EID { get; set; }

        /// <summary>
        /// 员工-名称
        /// </summary>
        public String EFullName { get; set; }

        /// <summary>
        /// 员工-编号
        /// </summary>
        public String EUserCode { get; set; }
        #endregion

        /// <summary>
        /// 克隆商品档案对象
        /// </summary>
        /// <returns>复制指针克隆对象</returns>
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy. Value fields such as prices, rates, IDs and
            // nullable quantities are copied, so changing them on the clone leaves the source row
            // alone. CustomAssistantUnits is a reference, though, so both objects share one
            // List<Assistant> and the same Assistant instances. Adding, removing or editing a unit
            // through either object shows up in the other. If a caller needs a clone whose units
            // can change on their own, it must build a new list itself. Strings are immutable, so
            // sharing them is harmless. The return type is object, per ICloneable, so callers must
            // cast back to SerialPtypeDto.
            return this.MemberwiseClone();
        }
    }
}
