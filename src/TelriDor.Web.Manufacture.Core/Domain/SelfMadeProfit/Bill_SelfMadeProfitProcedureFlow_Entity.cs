using Galbenia.Web.Ajax;
using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeProfit
{
    /// <summary>
    /// 计件工序流程产出品实体
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeProfitBill_ProcedureFlow", "")]
    public class Bill_SelfMadeProfitProcedureFlow_Entity : IEntity
    {
        /// <summary>
        /// Procedure-flow line of the self-made cost bill, mapped to
        /// Bill_SelfMadeProfitBill_ProcedureFlow. PricingType selects piece rate (1) or time rate
        /// (2). Hour carries the hours and Qty the quantity to process.
        /// </summary>
        public Bill_SelfMadeProfitProcedureFlow_Entity() : base() { }

        /// <summary>
        /// 关联单据编号ID cs_billnumberID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型 cs_BillType
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 数据来源ID
        /// </summary>
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        public int ID { get; set; }

        /// <summary>
        /// 自制品成本核算当前所选SID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 主产品物品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 工序流程表ID
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 计价类型1-计件2-计时
        /// </summary>
        public int PricingType { get; set; }

        /// <summary>
        /// 待处理数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 计件工时
        /// </summary>
        public decimal Hour { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal? CostPrice { get; set; }

        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal? CostTotal { get; set; }

        /// <summary>
        /// 关联产品行ID（例如：子产品关联产品）
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 行序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 最近估价时间
        /// </summary>
        public DateTime? LastEstimateTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 工序来源
        /// </summary>
        public string ProcedureSource { get; set; }

        /// <summary>
        /// 工艺表ID
        /// </summary>
        public int BomID { get; set; }

        /// <summary>
        /// 工艺类型
        /// </summary>
        public int BomType { get; set; }
        /// <summary>
        /// 工序流程ID(车间日报)
        /// </summary>
        public int ProcedureFlowID { get; set; }
    }
}
