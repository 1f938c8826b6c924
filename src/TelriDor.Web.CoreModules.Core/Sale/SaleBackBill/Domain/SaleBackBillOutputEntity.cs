using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models.Bill.SaleModules;
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain
{
    /// <summary>
    /// 销售退货单主体返回
    /// </summary>
    public class SaleBackBillOutputEntity : SaleModules_IndexBaseModel
    {
        /// <summary>
        /// 调入仓库ID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 调入仓库全名
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 应退款
        /// </summary>
        public decimal TotalInmoney { get; set; }

        /// <summary>
        /// 应退款外币
        /// </summary>
        public decimal NTotalInmoney { get; set; }

        /// <summary>
        /// 退款完成额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 退款完成额外币
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 退货金额
        /// </summary>
        public decimal Totalmoney { get; set; }

        /// <summary>
        /// 退货金额外币
        /// </summary>
        public decimal NTotalmoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal Preferencemoney { get; set; }

        /// <summary>
        /// 优惠金额外币
        /// </summary>
        public decimal NPreferencemoney { get; set; }

        /// <summary>
        /// 冲销源单发票金额外币
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 冲销源单发票金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 冲销单据ID
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 冲销单据类型
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 往来帐目ID
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 外部账套ID
        /// </summary>
        public int Atid { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 附加费用
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 扩展多账套信息字段
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 会员表Id
        /// </summary>
        public int VipId { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 整单折扣优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 整单折扣优惠金额外币
        /// </summary>
        public decimal NDiscountMoney { get; set; }

        /// <summary>
        /// 整单服务折扣金额
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 整单服务折扣金额外币
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }

        /// <summary>
        /// 整单税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 整单税额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否是修改单
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 成本销售
        /// </summary>
        public bool CostSale { get; set; }

        /// <summary>
        /// 审核序号，记录这个单子的审核顺序
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 物流公司ID
        /// </summary>
        public int CarrierUnitID { get; set; }

        /// <summary>
        /// 物流公司名称
        /// </summary>
        public string CarrierunitFullname { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否核销
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 登帐人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 登帐人姓名
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 红单标志
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 登帐日期
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 开票金额引用
        /// </summary>
        public int IsInvoiceRefer { get; set; }
        /// <summary>
        /// 开票金额
        /// </summary>
        public decimal? InvoiceMoney { get; set; }
        /// <summary>
        /// 开票金额外币
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// 送货地址
        /// </summary>
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 赠送标志
        /// </summary>
        public bool IsLend { get; set; }

        /// <summary>
        /// 单据提交审批的状态
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 报警天数
        /// </summary>
        public int? AlertDay { get; set; }

        /// <summary>
        /// 关帐期
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 已返利金额
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 用于登帐更新往来余额与单据余额 
        /// </summary>
        public decimal ARTotal { get; set; }

        /// <summary>
        /// 用于登帐更新往来余额与单据余额 
        /// </summary>
        public decimal APTotal { get; set; }

        /// <summary>
        /// 用于登帐更新预收余额
        /// </summary>
        public decimal PreARTotal { get; set; }

        /// <summary>
        /// 用于登帐更新预付余额
        /// </summary>
        public decimal PreAPTotal { get; set; }

        /// <summary>
        /// 用于返回单据上往来余额
        /// </summary>
        public decimal ArapBalance { get; set; }

        /// <summary>
        /// 结账方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 关联录单明细引用导入类型
        /// 为1表示：录单明细引用
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 结账标志
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 单据明细子项
        /// </summary>
        public List<SaleBackBillOutputDetailEntity> Details { get; set; }
    }

    /// <summary>
    /// 销售退货单明细返回
    /// </summary>
    public class SaleBackBillOutputDetailEntity : SaleModules_DetailsBaseModel
    {
        /// <summary>
        /// 组号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 老单据编号
        /// </summary>
        public int OldBillNumberID { get; set; }

        /// <summary>
        /// 老单据类型
        /// </summary>
        public int OldBillType { get; set; }

        /// <summary>
        /// 老单据ID
        /// </summary>
        public int OldBillID { get; set; }

        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 输入单价
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 是否输入成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 存货成本序
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 生产批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 存货成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 存货成本金额
        /// </summary>
        public decimal GoodsCostTotal { get; set; }

        /// <summary>
        /// 期初已完成数量
        /// </summary>
        public decimal IniCompleteQTY { get; set; }

        /// <summary>
        /// 期初已完成金额
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 期初本币已完成金额
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 已完成数量
        /// </summary>
        public decimal CompleteQTY { get; set; }

        /// <summary>
        /// 已完成金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 本币已完成金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 调出仓库ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 调出仓库全名
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 发票数量
        /// </summary>
        public decimal InvoiceQty { get; set; }

        /// <summary>
        /// 发票辅单位数量
        /// </summary>
        public decimal InvoiceFloatQty { get; set; }

        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal InvoiceMoney { get; set; }

        /// <summary>
        /// 实收本币金额
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        public string EUserCode { get; set; }

        /// <summary>
        /// 单位全名
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 赠送
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 取价参考成本价
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 价格类型
        /// </summary>
        public int PriceStyle { get; set; }

        /// <summary>
        /// 促销活动编号
        /// </summary>
        public string PromotionIDs { get; set; }

        /// <summary>
        /// 是否赠送
        /// </summary>
        public bool IfPromotion { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 红单标志
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 使用序列号
        /// </summary>
        public string HasSerial { get; set; }

        /// <summary>
        /// 是否使用序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 备用1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备用2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 是否使用商品编码
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
    }
}
