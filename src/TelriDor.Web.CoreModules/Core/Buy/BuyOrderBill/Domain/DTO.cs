using System.Collections.Generic;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
    //参照订单条件
    public class OrderQueryInput : IDto
    {

        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        ///单据表头Id集合
        /// </summary>
        public List<int> Ids { get; set; }
        /// <summary>
        /// 0,采购，1采购退货订单
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 查询的单据源数据 单据类型 0-采购订单，1-采购退货单，2-销售订单，3-销售退货单
        /// </summary>
        public int OrderBillType { get; set; }
        /// <summary>
        /// 库存
        /// </summary>
        public int KId { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public int BId { get; set; }
        /// <summary>
        /// 对方单位
        /// </summary>
        public int DealBId { get; set; }
        /// <summary>
        /// 币别
        /// </summary>
        public int CId { get; set; }
        /// <summary>
        /// 职员
        /// </summary>
        public int EId { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int DId { get; set; }
    }
    //参照查询订单表头
    public class OrdersQueryEntity : IEntity
    {
        /// <summary>
        /// The first three fields carry no display name, unlike the KId/KFullname-style pairs
        /// below.
        /// </summary>
        public int SId { get; set; }
        public int CID { get; set; }
        /// <summary>
        /// The order's exchange rate. It is copied so the referencing bill can keep the same
        /// conversion.
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 库存
        /// </summary>
        public int KId { get; set; }
        /// <summary>
        /// 库存全日
        /// </summary>
        public string KFullname { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门全称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 职员
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 职员全称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 供应商全称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 交易对象
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 交易对象
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillnumberId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// Lower-case name. The header query returns this column as NPreferenceMoney, so it relies
        /// on the mapper matching names regardless of letter case.
        /// </summary>
        public decimal npreferencemoney { get; set; }
        /// <summary>
        /// Fee data for the referenced order. It is not produced by the header query and has to be
        /// filled separately.
        /// </summary>
        public List<FeeAccountEntity> FeeAccount { get; set; }
        public List<FeeDetailEntity> FeeDetails { get; set; }
        /// <summary>
        /// 明细数据
        /// </summary>
        public List<OrdersQueryDetailsEntity> Details { get; set; }

        /// <summary>
        /// 会员卡
        /// </summary>
        public string VipCardNo { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public int VipId { get; set; }
        /// <summary>
        /// 折率
        /// </summary>
        public int VipcardKL { get; set; }

        /// <summary>
        /// Header-level tax and discount. The query selects these without a table prefix.
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// Read from the order header. It is not the same as a detail line's Discount.
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 费用计算方式
        /// </summary>
        public FeePayType FeePayType { get; set; }
        #region 自定义参数
        /// <summary>
        /// 自定义(文本)1
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        /// <summary>
        /// 自定义(文本)2
        /// </summary>
        public string BillDIY_Ud2 { get; set; }
        /// <summary>
        /// 自定义(文本)3
        /// </summary>
        public string BillDIY_Ud3 { get; set; }
        /// <summary>
        /// 自定义(文本)4
        /// </summary>
        public string BillDIY_Ud4 { get; set; }
        /// <summary>
        /// 自定义(文本)5
        /// </summary>
        public string BillDIY_Ud5 { get; set; }
        /// <summary>
        /// 自定义(文本)6
        /// </summary>
        public string BillDIY_Ud6 { get; set; }
        /// <summary>
        /// 自定义(文本)7
        /// </summary>
        public string BillDIY_Ud7 { get; set; }
        /// <summary>
        /// 自定义(文本)8
        /// </summary>
        public string BillDIY_Ud8 { get; set; }
        /// <summary>
        /// 自定义(文本)9
        /// </summary>
        public string BillDIY_Ud9 { get; set; }
        /// <summary>
        /// 自定义(文本)10
        /// </summary>
        public string BillDIY_Ud10 { get; set; }
        /// <summary>
        /// 自定义(文本)11
        /// </summary>
        public string BillDIY_Ud11 { get; set; }
        /// <summary>
        /// 自定义(文本)12
        /// </summary>
        public string BillDIY_Ud12 { get; set; }
        /// <summary>
        /// 自定义(文本)13
        /// </summary>
        public string BillDIY_Ud13 { get; set; }
        /// <summary>
        /// 自定义(文本)14
        /// </summary>
        public string BillDIY_Ud14 { get; set; }
        /// <summary>
        /// 自定义(文本)15
        /// </summary>
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// 自定义(数量)16
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        /// <summary>
        /// 自定义(数量)17
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }
        /// <summary>
        /// 自定义(数量)18
        /// </summary>
        public decimal? BillDIY_Ud18 { get; set; }
        /// <summary>
        /// 自定义(数量)19
        /// </summary>
        public decimal? BillDIY_Ud19 { get; set; }
        /// <summary>
        /// 自定义(数量)20
        /// </summary>
        public decimal? BillDIY_Ud20 { get; set; }
        /// <summary>
        /// 自定义(金额)21
        /// </summary>
        public decimal? BillDIY_Ud21 { get; set; }
        /// <summary>
        /// 自定义(金额)22
        /// </summary>
        public decimal? BillDIY_Ud22 { get; set; }
        /// <summary>
        /// 自定义(金额)23
        /// </summary>
        public decimal? BillDIY_Ud23 { get; set; }
        /// <summary>
        /// 自定义(金额)24
        /// </summary>
        public decimal? BillDIY_Ud24 { get; set; }
        /// <summary>
        /// 自定义(金额)25
        /// </summary>
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// 自定义(基础资料)26
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// 自定义(基础资料)27
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>
        /// 自定义(基础资料)28
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>
        /// 自定义(基础资料)29
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>
        /// 自定义(基础资料)30
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// 自定义(基础资料)31
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// 自定义(基础资料)26
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// 自定义(基础资料)27
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        /// <summary>
        /// 自定义(基础资料)28
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }
        /// <summary>
        /// 自定义(基础资料)29
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }
        /// <summary>
        /// 自定义(基础资料)30
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }
        /// <summary>
        /// 自定义(基础资料)31
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }
        /// <summary>
        /// 自定义(下拉)32
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// 自定义(展示)33
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }
        /// <summary>
        /// 自定义(展示)34
        /// </summary>
        public string BillDisplay_Ud34 { get; set; }
        /// <summary>
        /// 自定义(展示)35
        /// </summary>
        public string BillDisplay_Ud35 { get; set; }
        /// <summary>
        /// 自定义(展示)36
        /// </summary>
        public string BillDisplay_Ud36 { get; set; }
        /// <summary>
        /// 自定义(展示)37
        /// </summary>
        public string BillDisplay_Ud37 { get; set; }
        /// <summary>
        /// 自定义(展示)38
        /// </summary>
        public string BillDisplay_Ud38 { get; set; }
        /// <summary>
        /// 自定义(展示)39
        /// </summary>
        public string BillDisplay_Ud39 { get; set; }
        /// <summary>
        /// 自定义(展示)40
        /// </summary>
        public string BillDisplay_Ud40 { get; set; }
        /// <summary>
        /// 自定义(展示)41
        /// </summary>
        public string BillDisplay_Ud41 { get; set; }
        /// <summary>
        /// 自定义(展示)42
        /// </summary>
        public string BillDisplay_Ud42 { get; set; }
        /// <summary>
        /// 自定义(展示)43
        /// </summary>
        public string BillDisplay_Ud43 { get; set; }
        /// <summary>
        /// 自定义(展示)44
        /// </summary>
        public string BillDisplay_Ud44 { get; set; }
        /// <summary>
        /// 自定义(展示)45
        /// </summary>
        public string BillDisplay_Ud45 { get; set; }
        /// <summary>
        /// 自定义(展示)46
        /// </summary>
        public string BillDisplay_Ud46 { get; set; }
        /// <summary>
        /// 自定义(展示)47
        /// </summary>
        public string BillDisplay_Ud47 { get; set; }
        /// <summary>
        /// 自定义(展示)48
        /// </summary>
        public string BillDisplay_Ud48 { get; set; }
        /// <summary>
        /// 自定义(展示)49
        /// </summary>
        public string BillDisplay_Ud49 { get; set; }
        /// <summary>
        /// 自定义(展示)50
        /// </summary>
        public string BillDisplay_Ud50 { get; set; }
        #endregion
    }

    //参照查询订单表体
    public class OrdersQueryDetailsEntity : BillBase_DetailsModel, IPtypeEntityAgreeOn_Int, IBillSerialEntityAgreeOn, IEntity
    {
        /// <summary>
        /// Serial numbers for this line, used when IfSerial marks the goods as serial-tracked.
        /// </summary>
        public string Serial { get; set; }//序列号

        /// <summary>
        /// 表头备注
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 表头摘要
        /// </summary>
        public string Remarks2 { get; set; }

        //表头有的数据
        public int BillType { get; set; }
        /// <summary>
        /// Copied from the header so each line carries it when rows from several orders are merged.
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// Goods ID. AuxSql looks up auxiliary units for the distinct PIDs of the chosen orders.
        /// </summary>
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Per-line warehouse, which can differ from the header's KId.
        /// </summary>
        public int KID { get; set; }
        public string KFullname { get; set; }
        public int SID { get; set; }
        /// <summary>
        /// Unit ID of Qty. MUID and FloatUID name the package and auxiliary units.
        /// </summary>
        public int UID { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Each price and total comes as a plain value plus an N-prefixed twin, the same pairing as
        /// the header amounts.
        /// </summary>
        public decimal NPrice { get; set; }
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        /// <summary>
        /// The line discount, kept apart from the header Discount.
        /// </summary>
        public decimal Discount { get; set; }
        //未完成数量
        public decimal NoCompleteQty { get; set; }
        /// <summary>
        /// The same outstanding quantity in the auxiliary unit.
        /// </summary>
        public decimal NoCompleteFloatQty { get; set; }
        //对应订单未完成数量
        public decimal NoCompleteOrderQty { get; set; }
        /// <summary>
        /// The auxiliary-unit twin of NoCompleteOrderQty.
        /// </summary>
        public decimal NoCompleteOrderFloatQty { get; set; }
        //对应配套未完成数量
        public decimal NoCompleteAllotQty { get; set; }
        /// <summary>
        /// The code of the bill this line comes from, repeated on every line.
        /// </summary>
        public string BillCode { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Price after discount and before tax. The Tax fields below add the tax on top.
        /// </summary>
        public decimal DiscountPrice { get; set; }
        public decimal NDiscountPrice { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal NDiscountTotal { get; set; }
        public decimal Tax { get; set; }

        /// <summary>
        /// Price including tax. TaxMoney holds just the tax part.
        /// </summary>
        public decimal TaxPrice { get; set; }
        public decimal NTaxPrice { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal NTaxTotal { get; set; }
        public decimal TaxMoney { get; set; }
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// Unit name for UID.
        /// </summary>
        public string Unit { get; set; }//单位
        /// <summary>
        /// Package unit ID, which goes with Munit, MQty and MUnitRate below.
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// True when UID is the goods' base unit.
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        //客户代码
        public string CustomerCode { get; set; }
        //默认包装单位数量
        public decimal MQty { get; set; }
        //默认包装单位换算率
        public decimal MUnitRate { get; set; }
        // 默认包装单位换算描述
        public string MUnitMsg { get; set; }
        //默认包装单位
        public string Munit { get; set; }
        //单价
        public decimal MPrice { get; set; }
        /// <summary>
        /// The N twin of MPrice.
        /// </summary>
        public decimal NMPrice { get; set; }
        //无税进货价
        public decimal MDiscountPrice { get; set; }
        /// <summary>
        /// The N twin of MDiscountPrice.
        /// </summary>
        public decimal NMDiscountPrice { get; set; }
        //含税进价
        public decimal MTaxPrice { get; set; }
        /// <summary>
        /// The N twin of MTaxPrice.
        /// </summary>
        public decimal NMTaxPrice { get; set; }
        //参考成本
        public decimal ReferCostPrice { get; set; }
        //辅助单位Id
        public int FloatUID { get; set; }
        //辅助单位转化率
        public decimal FloatUnitRate { get; set; }
        //辅助单位换算描述
        public string FloatUnitMsg { get; set; }
        //辅助单位
        public string FloatUnit { get; set; }
        //辅助单位数量
        public decimal FloatQty { get; set; }
        //交货日期
        public string ReachDate { get; set; }
        //交货数量
        public decimal ReachQty { get; set; }
        //交货数量
        public decimal ReachFloatQty { get; set; }
        //含价税额
        public decimal ReachDiscountTotal { get; set; }
        /// <summary>
        /// The N twin of ReachDiscountTotal.
        /// </summary>
        public decimal ReachNDiscountTotal { get; set; }
        //税额
        public decimal ReachTaxTotal { get; set; }
        /// <summary>
        /// The N twin of ReachTaxTotal.
        /// </summary>
        public decimal ReachNTaxTotal { get; set; }
        /// <summary>
        /// 参考实购货数量(保存时，进货单使用)
        /// </summary>
        public decimal ReferQty { get; set; }
        /// <summary>
        /// 申购数
        /// </summary>
        public decimal RequestQty { get; set; }
        /// <summary>
        /// 申购辅数
        /// </summary>
        public decimal RequestFloatQty { get; set; }
        //采购明细备注
        public string Comment { get; set; }

        /// <summary>
        /// Location within the warehouse, stored as an ID with its name beside it.
        /// </summary>
        public int CargoID { get; set; }
        public string CargoFullname { get; set; }

        //产品类型
        public int ItemTypeID { get; set; }

        //产品类型
        public int ItemID { get; set; }

        /// <summary>
        /// 单价计算参数
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// Ordering number that goes with GoodsCostPrice.
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// 服务项目
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 计算出价方式
        /// </summary>
        public string PriceSource { get; set; }
        /// <summary>
        /// 是否启用批次号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// 是否启用序列号
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号位数
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 是否终止
        /// </summary>
        public bool IsStop { get; set; }

        //辅助资料
        /// <summary>
        /// 品名
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 默认包装单位单位代码
        /// </summary>
        public string MunitCode { get; set; }
        /// <summary>
        /// 是否为配套单据参照
        /// </summary>
        public bool IsAllotBillRefer { get; set; }
        /// <summary>
        /// 已办结
        /// </summary>
        public bool IsAllotDone { get; set; }
        /// <summary>
        /// 可配套数量
        /// </summary>
        public decimal AllotQty { get; set; }
        //终止采购
        public bool StopBuy { get; set; }
        //配件编码
        public int PBUsercodeID { get; set; }
        /// <summary>
        /// Part code details for PBUsercodeID, carried as text for display.
        /// </summary>
        public string PBUsercode { get; set; }
        public string PBFullname { get; set; }
        public string PBType { get; set; }
        public string PBStandard { get; set; }
        /// <summary>
        /// /部门  -- 收货票
        /// </summary>
       public int BID { get; set; }
        /// <summary>
        /// Fee share for this line, in the plain/N pairing.
        /// </summary>
        public decimal TotalFee { get; set; }

        /// <summary>
        /// The N twin of TotalFee.
        /// </summary>
        public decimal NTotalFee { get; set; }
        /// <summary>
        ///退货数量 --采购订单单据查询用到
        /// </summary>
        public decimal BackQty {get;set ;}
        /// <summary>
        ///是否允许负库存
        /// </summary>
        public int allownegativestock { get; set; }
        /// <summary>
        /// These lower-case nullable fields are null when no value was read. Readers must check for
        /// null before adding them up.
        /// </summary>
        public decimal? buymqty { get; set;} 
        public decimal? pqreachqty { get; set; } 
        public string floatunit { get; set; } 
        public decimal? buyfloatqty {get;set;}
        public decimal? pqreachfloatqty { get; set; } 
        public decimal? qcqty { get; set; } 
        public decimal? pqrejectqty { get; set; } 
        public decimal? qcfloatqty { get; set; } 
        public decimal? pqrejectfloatqty { get; set; } 
        /// <summary>
        /// Source bill reference, which needs the long number, the int line ID and the type
        /// together.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }

        /// <summary>
        /// The original order that this line points back to, with the same three-part key.
        /// </summary>
        public long OrderBillNumberID { get; set;}
        public int OrderBillID { get; set; }
        public int OrderBillType { get; set; }
        /// <summary>
        /// The quality-check mode and ratio for this goods line.
        /// </summary>
        public int PQType { get; set; }
        public decimal PQRatio { get; set; }
    }
}
