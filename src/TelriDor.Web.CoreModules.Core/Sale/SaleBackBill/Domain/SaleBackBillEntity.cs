using System;
using System.Collections.Generic;
using TelriDor.Web.Models;

using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain
{
    /// <summary>
    /// 销售退货单主体
    /// </summary>
    public class SaleBackBillEntity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 调出仓库ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 调入仓库ID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 销售员单位ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 备注栏
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 摘要栏
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 收货单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 账套ID
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 付款方式ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 应退款
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 应退款外币
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 已退款
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 已退款外币
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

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
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 退货金额外币
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 优惠金额外币
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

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
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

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
        /// 运单号
        /// </summary>
        public string WayBillcode { get; set; }

        /// <summary>
        /// 件数
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 附加费用
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 是否多账套
        /// </summary>
        public bool IfMulAccount { get; set; }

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
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否核销
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 登帐人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 审核人姓名
        /// </summary>
        public string ReviserName { get; set; }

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
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后一次编码更新时间，用于解决并发时，同时选建同一张单，产生单号一样的问题
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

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
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 报警天数
        /// </summary>
        public int AlertDay { get; set; } = 9999;

        /// <summary>
        /// 关帐期
        /// </summary>
        public int Period { get; set; }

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
        /// 已返利金额
        /// </summary>
        public int PrePriceNum { get; set; }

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
        public List<SaleBackBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 仅用于校验的字段，不插库
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 仅用于校验的字段，不插库
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 跳过成本价录入检查，XML将该字段增加到主体
        /// </summary>
        public bool SkipCostPrice { get; set; }
        /// <summary>
        /// Although named as a list, this is a single string with no default, so it stays null
        /// unless the caller sets it; any splitting into separate IDs happens wherever it is read,
        /// not here.
        /// </summary>
        public string FileIDList { get; set; }
    }

    /// <summary>
    /// 销售退货单明细
    /// </summary>
    public class SaleBackBillDetailEntity
    {
        /// <summary>
        /// 行序号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 产品编号
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 产品全名
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        /// <summary>
        /// 取价方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 成本来源
        /// </summary>
        public string CostPriceSource { get; set; } = string.Empty;

        /// <summary>
        /// 客户货号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int ID { get; set; }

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
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 调出仓库ID
        /// </summary>
        public int SID { get; set; }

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
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 本币单价
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 本币金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 折扣后单价
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 折扣后本币单价
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 折扣本币金额
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 含税本币单价
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 含税金额
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 含税本币金额
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 税额本币
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 主单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 是否基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 主数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 换算单位描述
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 主单位单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 主单位本币单价
        /// </summary>
        public decimal NMPrice { get; set; }

        /// <summary>
        /// 主单位折扣后单价
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 主单位折扣后本币单价
        /// </summary>
        public decimal NMDiscountPrice { get; set; }

        /// <summary>
        /// 主单位含税单价
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        /// 主单位含税本币单价
        /// </summary>
        public decimal NMTaxPrice { get; set; }

        /// <summary>
        /// 辅单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 辅单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 辅单位换算描述
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 辅单位
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 辅单位数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 项目ID
        /// </summary>
        public int ItemID { get; set; }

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
        /// 服务
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 赠送
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 取价参考成本价
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 单价来源
        /// </summary>
        public string PriceSource { get; set; }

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
        /// 显示序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否是期初
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 红单标志
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 备用1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备用2
        /// </summary>
        public string Remarks2 { get; set; }
    }
}
