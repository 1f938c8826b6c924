using TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using System;
using Galbenia.AutoMappers;
using SqlSugar;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Sale.RetailBackBill.Dtos
{
    /// <summary>
    /// 零售退货单明细输入
    /// </summary>
    [CreateMapTo(typeof(RetailBackBillDetailEntity))]
    public class RetailBackBillDetailInput
    {
        /// <summary>
        /// 前台行号排序用，非业务数据
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据号ID
        /// </summary>
        public long? BillNumberId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int? PID { get; set; }
        /// <summary>
        /// 计价方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 团购团号
        /// </summary>
        public int? TeamNo { get; set; }
        /// <summary>
        /// 明细ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 是否录入成本单价
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 录入成本单价
        /// </summary>
        public decimal? InputCostPrice { get; set; }
        /// <summary>
        /// 批次成本顺序，一个批次成本对象的唯一标识
        /// </summary>
        public int? GoodsCostOrder { get; set; }
        /// <summary>
        /// 批号（批次）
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
        /// 批次成本单价
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
        /// <summary>
        /// 批次成本金额
        /// </summary>
        public decimal? GoodsCostTotal { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal? CostPrice { get; set; }
        /// <summary>
        /// 辅助属性Id
        /// </summary>
        public Nullable<int> SID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal? Qty { get; set; }
        /// <summary>
        /// 计量单位ID
        /// </summary>
        public int? UID { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal? Price { get; set; }
        /// <summary>
        /// 单价（账本币）
        /// </summary>
        public decimal? NPrice { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Total { get; set; }
        /// <summary>
        /// 金额（账本币）
        /// </summary>
        public decimal? NTotal { get; set; }
        /// <summary>
        /// 扣率
        /// </summary>
        public decimal? Discount { get; set; }
        /// <summary>
        /// 折扣单价
        /// </summary>
        public decimal? DiscountPrice { get; set; }
        /// <summary>
        /// 折扣单价（账本币）
        /// </summary>
        public decimal? NDiscountPrice { get; set; }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal? DiscountTotal { get; set; }
        /// <summary>
        /// 折扣金额（账本币）
        /// </summary>
        public decimal? NDiscountTotal { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }
        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal? TaxPrice { get; set; }
        /// <summary>
        /// 含税单价（账本币）
        /// </summary>
        public decimal? NTaxPrice { get; set; }
        /// <summary>
        /// 含税金额
        /// </summary>
        public decimal? TaxTotal { get; set; }
        /// <summary>
        /// 含税金额（账本币）
        /// </summary>
        public decimal? NTaxTotal { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        public decimal? TaxMoney { get; set; }
        /// <summary>
        /// 税额（账本币）
        /// </summary>
        public decimal? NTaxMoney { get; set; }
        /// <summary>
        /// 计量单位ID
        /// </summary>
        public int? MUID { get; set; }
        /// <summary>
        /// 是否基本计量单位
        /// </summary>
        public bool IsBaseUnitID{ get; set; }
        /// <summary>
        /// 辅计量数量
        /// </summary>
        public decimal? MQty { get; set; }
        /// <summary>
        /// 计量换算关系（（和UnitRate的区别是：因为可以关联项目档案中文挡追加的计量单位，需要根据任务要求动态选择包装单位，所以用defaultunitRate回写它））
        /// </summary>
        public decimal? MUnitRate { get; set; }
        /// <summary>
        /// 单位换算信息
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 辅单位单价
        /// </summary>
        public decimal? MPrice { get; set; }
        /// <summary>
        /// 辅单位单价（账本币）
        /// </summary>
        public decimal? NMPrice { get; set; }
        /// <summary>
        /// 辅单位折扣单价
        /// </summary>
        public decimal? MDiscountPrice { get; set; }
        /// <summary>
        /// 辅单位折扣单价（账本币）
        /// </summary>
        public decimal? NMDiscountPrice { get; set; }
        /// <summary>
        /// 辅单位含税单价
        /// </summary>
        public decimal? MTaxPrice { get; set; }
        /// <summary>
        /// 辅单位含税单价（账币）
        /// </summary>
        public decimal? NMTaxPrice { get; set; }
        /// <summary>
        /// 浮动计量单位ID
        /// </summary>
        public int? FloatUID { get; set; }
        /// <summary>
        /// 浮动计量单位换算关系
        /// </summary>
        public decimal? FloatUnitRate { get; set; }
        /// <summary>
        /// 浮动单位换算信息
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 计量数量
        /// </summary>
        public decimal? FloatQty { get; set; }
        /// <summary>
        /// 货位ID:
        /// </summary>
        public int? CargoID { get; set; }
        /// <summary>
        /// 货位全名
        /// </summary>
        public string CargofullName { get; set; }
        /// <summary>
        /// 款式ID
        /// </summary>
        public Nullable<int> ItemID { get; set; }
        /// <summary>
        /// 已生成发票的数量
        /// </summary>
        public decimal? InvoiceQty { get; set; }
        /// <summary>
        /// 浮动单位已生成发票的数量
        /// </summary>
        public decimal? InvoiceFloatQty { get; set; }
        /// <summary>
        /// 已生成发票的金额
        /// </summary>
        public decimal? InvoiceMoney { get; set; }
        /// <summary>
        /// 已生成发票的金额（账本币）
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }
        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// 订单ID
        /// </summary>
        public Nullable<int> OldBillID { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        public Nullable<long> OldBillNumberId { get; set; }

        /// <summary>
        /// 上游单据类型
        /// </summary>
        public Nullable<int> OldBillType { get; set; }
        /// <summary>
        ///  终端机外键
        /// </summary>
        public Nullable<int> PosID { get; set; }
        /// <summary>
        /// 成本价格（用于参考）
        /// </summary>
        public Nullable<decimal> ReferCostPrice { get; set; }
        /// <summary>
        /// 价格体系代码
        /// </summary>
        public Nullable<int> PriceStyle { get; set; }
        /// <summary>
        /// 参与促销ID
        /// </summary>
        public string PromotionIDs { get; set; }
        /// <summary>
        /// 是否参与促销
        /// </summary>
        public bool IfPromotion { get; set; }
        /// <summary>
        /// 价格来源
        /// </summary>
        public string PriceSource { get; set; }
        /// <summary>
        /// 输入顺序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 红蓝标志
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 配比ID
        /// </summary>
        public Nullable<int> KID { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>        
        public Nullable<int> EID { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 串号
        /// </summary>
        public string Serial { get; set; } 
        /// <summary>
        /// 是否服务
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 服务类型
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 服务内容
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 成本价格来源
        /// </summary>
        public string CostPriceSource { get; set; }
        /// <summary>
        /// 保修类型使用人ID，统一商品登记的服务保修ID
        /// </summary>
        public int PBUsercodeID { get; set; }
    }
}
