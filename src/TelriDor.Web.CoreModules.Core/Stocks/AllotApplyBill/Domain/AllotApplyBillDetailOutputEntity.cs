using TelriDor.Web.Models;
using System;
namespace TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain
{
    /// <summary>
    /// 用于输出的调拨申请单表体实体
    /// 无业务计算使用
    /// </summary>
    public class AllotApplyBillDetailOutputEntity
    {
        /// <summary>
        /// 表体ID
        /// </summary>
        public Int32? ID { get; set; }

        /// <summary>
        /// 单据编号ID
        /// </summary>
        public Int64? BillNumberId { get; set; }
        /// <summary>
        /// 到货日期
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 商品
        /// </summary>
        public int? PID { get; set; }
        /// <summary>
        /// 存货核算方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// Null by default, unlike FullName, which starts as an empty string. Most quantities and
        /// IDs in this output shape are nullable, so a value left out of a read shows as null
        /// rather than 0. CostingMethod, SaleOrderQty, SaleOrderMQty and AllotQty are not nullable,
        /// so a missing value for them reads as 0.
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 申请数量B
        /// </summary>
        public decimal? Qty { get; set; }

        /// <summary>
        /// 审核数量B
        /// </summary>
        public decimal? VerifyQty { get; set; }

        /// <summary>
        /// 到达未调拨数量B
        /// </summary>
        public decimal? ReachAllotQty { get; set; }

        /// <summary>
        /// 审核数量M
        /// </summary>
        public decimal? VerifyMQty { get; set; }
        /// <summary>
        /// 审核副数量f
        /// </summary>
        public decimal? VerifyFloatQty { get; set; }
        /// <summary>
        /// 订单占用数量M
        /// </summary>
        public decimal SaleOrderMQty { get; set; }
        /// <summary>
        /// 订单占用数量B
        /// </summary>
        public decimal SaleOrderQty { get; set; }
        /// <summary>
        /// 调拨数量B
        /// </summary>
        public decimal AllotQty { get; set; }
        /// <summary>
        /// 基本单位
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        /// 价格T
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 金额T
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// 物资单位价格b
        /// </summary>
        public decimal? MPrice { get; set; }
        /// <summary>
        /// 物资单位ID
        /// </summary>
        public int? MUID { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string MUnit { get; set; }
        /// <summary>
        /// 物资单位数量M
        /// </summary>
        public decimal? MQty { get; set; }
        /// <summary>
        /// 物资单位名称
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public int? FloatUID { get; set; }
        /// <summary>
        /// 辅助单位名称
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 辅助单位
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 辅助单位数量f
        /// </summary>
        public decimal? FloatQty { get; set; }
        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal? FloatUnitRate { get; set; }
        /// <summary>
        /// 转入仓库分仓
        /// </summary>
        public int? KInID { get; set; }
        /// <summary>
        /// 转入仓库名称
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// 转出仓库分仓 
        /// </summary>
        public int? KOutID { get; set; }
        /// <summary>
        /// 转出仓库名称
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 转入货位ID
        /// </summary>
        public int? InCargoID { get; set; }
        /// <summary>
        /// 转入货位名称
        /// </summary>
        public string InCargoFullName { get; set; }
        /// <summary>
        /// 转出货位ID
        /// </summary>
        public int? OutCargoID { get; set; }
        /// <summary>
        /// 转出货位名称
        /// </summary>
        public string OutCargoFullName { get; set; }


        /// <summary>
        /// 是否货位
        /// </summary>
        public bool IfCargo { get; set; }

        /// <summary>
        /// 项目型号类型ID
        /// </summary>
        public int ItemTypeID { get; set; }
        /// <summary>
        /// 项目型号ID
        /// </summary>
        public int? ItemID { get; set; }
        /// <summary>
        /// 项目型号
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 是否终止
        /// </summary>
        public int IsStop { get; set; }
        /// <summary>
        /// 终止原因
        /// </summary>
        public string StopReason { get; set; }
        /// <summary>
        /// 是否结案
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 是否被下游单据引用
        /// </summary>
        public bool IsBillRefer { get; set; }
        /// <summary>
        /// 可调拨数
        /// </summary>
        public decimal? CallQty { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderBillType { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public int OrderBillID { get; set; } = -1;
        /// <summary>
        /// 订单明细ID
        /// </summary>
        public int OrderBillNumberID { get; set; } = -1;

        /// <summary>
        /// 全称 扩展字段
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        /// <summary>
        /// 物资单位换算率（标准单位换算率）泛型
        /// 设置默认值 
        /// </summary>
        public decimal MUnitRate { get; set; } = 1;

    }
}
