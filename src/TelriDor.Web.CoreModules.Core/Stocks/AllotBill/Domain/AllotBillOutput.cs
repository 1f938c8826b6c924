using TelriDor.Web.Models.Bill.AllotModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain
{
    /// <summary>
    /// 出库调拨单出参
    /// </summary>
    public class AllotBillOutputEntity : AllotBill_IndexBaseModel
    {
        /// <summary>
        /// 是否有货
        /// 0无货
        /// 1有货
        /// </summary>
        public int IfCargo { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 指定期数，默认为订单所在当期，只有指定已结账的才能指定未结账的。商品出库调出结账验收单期数也为该在值
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否已审,否冲单就表示已审
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 是否冲单 1表示冲单  0表示正常
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 账套ID
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 是否核销
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 操作人姓名
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 审核人姓名
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 是否修改审核状态 1是修改
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 是否已经通知物流已入库  true表示已通知
        /// </summary>
        public bool AllotReceive { get; set; }

        /// <summary>
        /// 确认收货时间
        /// </summary>
        public string AllotReceiveTime { get; set; }

        /// <summary>
        /// 收货人id
        /// </summary>
        public string AllotAccepterID { get; set; }

        /// <summary>
        /// 收货人姓名
        /// </summary>
        public string AllotAccepterFullname { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        public List<AllotBillDetailOutputEntity> Details { get; set; }
        /// <summary>
        /// 入库类型     收货申请:0,新增:1,审核:2,红冲:3,修改:4,货物验收:5,验收核实:6,导入:7,批量作废:8
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 年度调拨
        /// </summary>
        public bool IfYearBill
        {
            // True when the transfer belongs to a year-level bill rather than an ordinary period
            // bill.
            get;set;
        }
    }

    /// <summary>
    /// 出库调拨单明细出参
    /// </summary>
    public class AllotBillDetailOutputEntity : AllotBill_DetailsBaseModel
    {
        /// <summary>
        /// -1 marks a cost price that was never assigned, so readers can tell "not set" apart from
        /// a real zero cost; a legitimate cost is never negative.
        /// </summary>
        public decimal GoodsCostPrice { get; set; } = -1;
        /// <summary>
        /// Inbound cost price, which is used only when IsInputCostPrice is true; otherwise the
        /// goods cost price applies.
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// Position of the goods on the bill, which fixes the order in which lines are shown.
        /// </summary>
        public int GoodsOrder { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// Production and expiry dates are kept as text as received, so an empty value means no
        /// batch date.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        /// <summary>
        /// 实际入库成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// Keep this key as it is read, since the lines of one bill are told apart by it.
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 分批收货ID(调出成本调整新增)
        /// </summary>
        public int AllotBillNumberID { get; set; }
        /// <summary>
        /// 调拨单ID(调出成本调整新增)
        /// </summary>
        public int AllotBillID { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public String Serial { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public String Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public String Remarks2 { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 成本价金额
        /// </summary>
        public decimal CostTotal { get; set; }
        /// <summary>
        /// 验收数量(调出成本调整新增)
        /// </summary>
        public decimal? ReceiveQty { get; set; }
        /// <summary>
        /// Received quantity in the larger packing unit, paired with ReceiveQty and
        /// ReceiveFloatQty; null means no receipt has been recorded for this line, which differs
        /// from a receipt of zero.
        /// </summary>
        public decimal? ReceiveMQty { get; set; }
        /// <summary>
        /// 验收实收总零头数(调出成本调整新增)
        /// </summary>
        public decimal? ReceiveFloatQty { get; set; }
        /// <summary>
        /// 退货数量
        /// </summary>
        public decimal? RefundQty { get; set; }
        /// <summary>
        /// Returned quantity in the larger packing unit, paired with RefundQty and RefundFloatQty;
        /// null means no return has been recorded, not a return of zero.
        /// </summary>
        public decimal? RefundMQty { get; set; }
        /// <summary>
        /// 退货实收总零头数(调出成本调整新增)
        /// </summary>
        public decimal? RefundFloatQty { get; set; }
        /// <summary>
        /// 本次验审数量
        /// </summary>
        public decimal? VerifyQty { get; set; }
        /// <summary>
        /// Quantity checked in this verification, in the larger packing unit, paired with VerifyQty
        /// and VerifyFloatQty; null when this pass has not touched the line.
        /// </summary>
        public decimal? VerifyMQty { get; set; }
        /// <summary>
        /// 本次验审已出数量
        /// </summary>
        public decimal? ReachAllotQty { get; set; }
        /// <summary>
        /// 本次验收实收总零头数(调出成本调整新增)
        /// </summary>
        public decimal? VerifyFloatQty { get; set; }
    }
}
