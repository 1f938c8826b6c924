using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using JalviTec.ORM;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain
{/// <summary>
 /// 请购单实体
 /// </summary>
    [TableMapper("Bill_RequestIndex", "")]
    public class BuyRequestBillEntity : IEntity
    {
        /// <summary>
        /// Stored requisition header mapped to Bill_RequestIndex; Details and the custom-field
        /// members are not mapped and travel alongside it.
        /// </summary>
        public BuyRequestBillEntity()
        {
            // -999 is the unset marker; the only documented real values are -1050 and -1051.
            this.ImportType = -999;
        }
        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 账套
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///单位id
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门id
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime? RequestDate { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime? SuggestOrderDate { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 计划是否已经停止
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// 询价状态
        /// </summary>
        public int IsAsk { get; set; }

        /// <summary>
        ///价格计算次数
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 折扣金额
        /// </summary>
        [IgnoreColumn]
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 采购状态
        /// </summary>
        public int IsBuy { get; set; }

        /// <summary>
        ///  订货状态
        /// </summary>
        public int IsOrder { get; set; }
        /// <summary>
        /// Item lines of this bill, loaded or saved through BuyRequestBillDetailEntity rather than
        /// this table.
        /// </summary>
        [IgnoreColumn]
        public List<BuyRequestBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 自定义单据表头 - 前端
        /// </summary>
        [IgnoreColumn]
        public BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义单据表体 - 前端
        /// </summary>
        [IgnoreColumn]
        public List<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 导出方式：-1050弹框或-1051生单
        /// </summary>
        public int ImportType { get; set; }
    }

    /// <summary>
    /// 请购单详细实体
    /// </summary>
    [TableMapper("Bill_BuyRequestBill", "")]
    public class BuyRequestBillDetailEntity
    {
        /// <summary>
        /// Stored requisition item line mapped to Bill_BuyRequestBill, linked to its header by
        /// BillNumberId.
        /// </summary>
        public BuyRequestBillDetailEntity()
        {
            // Discount price factors start at 1 so a line with no discount entered keeps its full
            // price instead of dropping to zero.
            this.DiscountPrice = 1;
            this.MDiscountPrice = 1;
            // Assembly unit rate starts at 1 so a line without an assembly unit still converts
            // quantities one to one; a zero rate would zero MQty or make a division by it fail.
            this.MUnitRate = 1;
        }
        /// <summary>
        /// 账套
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Identity column, so the database assigns ID on insert and any value set beforehand is
        /// not stored.
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
        /// <summary>
        ///  ID
        /// </summary>
        public Int64 ID { get; set; }
        /// <summary>
        /// Row position used only while a bill is being processed; not a mapped column and never
        /// persisted.
        /// </summary>
        [IgnoreColumn]
        public int __RowIndex
        {
            get;
            set;
        }
        /// <summary>
        /// 单据编号
        /// </summary>
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 计划状态
        /// </summary>
        public BuyRequestStateEnum PlanState { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime? RequestDate { get; set; }

        /// <summary>
        /// 商品id
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 部门id
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// Filled from item data for cost handling, not stored on the line; the documented values
        /// run from 1 to 4.
        /// </summary>
        [IgnoreColumn]
        /// <summary>
        /// 1: 先进先出以及全月平均 2: 后进先出以及移动平均法 3: 专项计价-产品对象 4: 专项计价-物料对象
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// UserCode and FullName are display fields for the item and are not stored on the line.
        /// </summary>
        [IgnoreColumn]
        public string UserCode { get; set; }
        [IgnoreColumn]
        public string FullName { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 供应商id
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime? SuggestOrderDate { get; set; }

        /// <summary>
        /// UnitID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 料品组装单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 是否基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 含税价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 含税金额
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 生产单位数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 装配单位信息
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 生产单位单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 生产单位含税单价
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 辅助单位描述
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 辅助单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 价格来源
        /// </summary>
        public string PriceSource { get; set; }
        /// <summary>
        /// 折扣价格
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 折扣含税价格
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 计划停止原因
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 订单数量
        /// </summary>
        public decimal OrderQty { get; set; }

        /// <summary>
        /// 辅助单位订单数量
        /// </summary>
        public decimal OrderFloatQty { get; set; }

        /// <summary>
        /// 入库数量
        /// </summary>
        public decimal ReachQty { get; set; }
        /// <summary>
        /// 辅助单位入库数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 入库金额
        /// </summary>
        public decimal ReachTotal { get; set; }
        /// <summary>
        /// 入库折扣额
        /// </summary>
        public decimal ReachDiscountTotal { get; set; }
        /// <summary>
        /// 入库税额 
        /// </summary>
        public decimal ReachTaxTotal { get; set; }
        /// <summary>
        /// 退货数量
        /// </summary>
        public decimal BackQty { get; set; }
        /// <summary>
        /// 辅助单位退货数量 
        /// </summary>
        public decimal BackFloatQty { get; set; }
        /// <summary>
        /// 退货金额
        /// </summary>
        public decimal BackTotal { get; set; }
        /// <summary>
        /// 退货折扣额
        /// </summary>
        public decimal BackDiscountTotal { get; set; }
        /// <summary>
        /// 退货税额
        /// </summary>
        public decimal BackTaxTotal { get; set; }
        /// <summary>
        /// 对应的询价、反馈等id
        /// </summary>
        public int PBUsercodeID { get; set; }

        /// <summary>
        /// 来源单号
        /// </summary>
        public Int64 FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单号
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源单类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 停止标志
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// 询价状态
        /// </summary>
        public int IsAsk { get; set; }

        /// <summary>
        /// 采购状态
        /// </summary>
        public int IsBuy { get; set; }

        /// <summary>
        ///  订货状态
        /// </summary>
        public int IsOrder { get; set; }

        /// <summary>
        /// 订单金额
        /// </summary>
        public decimal OrderTotal { get; set; }

        /// <summary>
        /// 订单折扣额
        /// </summary>
        public decimal OrderDiscountTotal { get; set; }

        /// <summary>
        /// 订单税额
        /// </summary>
        public decimal OrderTaxTotal { get; set; }

        /// <summary>
        /// 反馈
        /// </summary>
        public string FeedBack { get; set; }

        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 显示订单
        /// </summary>
        public int ShowOrder { get; set; }

    }
}
