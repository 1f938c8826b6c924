using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.AllotModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain
{
    /// <summary>
    /// 调拨单输出实体
    /// </summary>
    public class AllotBillOutputEntity : AllotBill_IndexBaseModel
    {
        /// <summary>
        /// 是否过账
        /// </summary>
        public int IfCargo { get; set; }
        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 是否有附件
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public String RedReason { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 红冲标记
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 单据属性
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 核销标志
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 经办人姓名
        /// </summary>
        public String FullName { get; set; }
        /// <summary>
        /// 审核人姓名
        /// </summary>
        public String AuditorName { get; set; }
        /// <summary>
        /// 单据属性
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 修改审核调拨单ID
        /// </summary>
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// 调拨接收方
        /// </summary>
        public bool AllotReceive { get; set; }
        /// <summary>
        /// 调拨接收方时间
        /// </summary>
        public string AllotReceiveTime { get; set; }
        /// <summary>
        /// 调拨接收方ID
        /// </summary>
        public string AllotAccepterID { get; set; }
        /// <summary>
        /// 调拨接收方
        /// </summary>
        public string AllotAccepterFullname { get; set; }
        /// <summary>
        /// 变价调拨单详情
        /// </summary>
        public List<AllotBillDetailOutputEntity> Details { get; set; }
        /// <summary>
        /// 是否是年度单据
        /// </summary>
        public bool IfYearBill { get; set; }
        /// <summary>
        /// 变价调拨单货位批次ID
        /// </summary>
        public int PrePriceNum { get; set; } = 0;
    }
    /// <summary>
    /// 调拨单明细输出实体
    /// </summary>
    public class AllotBillDetailOutputEntity : AllotBill_DetailsBaseModel
    {
        /// <summary>
        /// 单价成本
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public int GoodsOrder { get; set; }
        /// <summary>
        /// 批次
        /// </summary>
        public String GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public String ProduceDate { get; set; }
        /// <summary>
        /// 失效日期
        /// </summary>
        public String ValidDate { get; set; }
        /// <summary>
        /// 用户自行设置的货位成本价
        /// userset  -1表示该商品没有体系设置的货位价，必须沿用商品体系设置的售价
        /// </summary>
        public decimal GoodsCostPrice { get; set; } = -1;
        /// <summary>
        /// 是否使用了单价成本
        /// 1=使用了，0=没有使用
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 发货方式
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 调拨单单据ID
        /// </summary>
        public long AllotBillNumberID { get; set; }
        /// <summary>
        /// 调拨单货物ID
        /// </summary>
        public int AllotBillID { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备用字段1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备用字段2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal CostPrice { get; set; } = 0;
        /// <summary>
        /// 成本金额，总的
        /// </summary>
        public decimal CostTotal { get; set; } = 0;
        /// <summary>
        /// 收货数量
        /// </summary>
        public decimal? ReceiveQty { get; set; }
        /// <summary>
        /// 主辅单位收货数量
        /// </summary>
        public decimal? ReceiveMQty { get; set; }

        /// <summary>
        /// 辅助计量单位收货数量
        /// </summary>
        public decimal? ReceiveFloatQty { get; set; }
        /// <summary>
        /// 退回数量
        /// </summary>
        public decimal? RefundQty { get; set; }
        /// <summary>
        /// 主辅单位退回数量
        /// </summary>
        public decimal? RefundMQty { get; set; }
        /// <summary>
        /// 辅助计量单位退回数量
        /// </summary>
        public decimal? RefundFloatQty { get; set; }
        /// <summary>
        /// 核销数量
        /// </summary>
        public decimal? VerifyQty { get; set; }
        /// <summary>
        /// 主辅计量单位核销数量
        /// </summary>
        public decimal? VerifyMQty { get; set; }
        /// <summary>
        /// 已调拨数量
        /// </summary>
        public decimal? ReachAllotQty { get; set; }
        /// <summary>
        /// 辅助计量单位核销数量
        /// </summary>
        public decimal? VerifyFloatQty { get; set; }
    }
}
