using System;
using Ac.Model.Enum.Report;

namespace Ac.Model.CashFlow.Report.FlowMeterAuxiliary
{
    /// <summary>
    /// 分配表公式返回实体
    /// </summary>
    [Serializable]
    public class FlowMetereFormula
    {
        /// <summary>
        /// 现金流量分配表索引表ID
        /// </summary>
        public long Mid { get; set; }
        /// <summary>
        /// 列类型
        /// </summary>
        public DistributionFormulaColumnType ColumnType { get; set; }
        /// <summary>
        /// 操作符（当列不为D列）
        /// </summary>
        public ReportOperator Operator { get; set; }
        /// <summary>
        /// 项目目录ID
        /// </summary>
        public long ProjectId { get; set; }
        /// <summary>
        /// 会计科目ID
        /// </summary>
        public int Aid { get; set; }
        /// <summary>
        /// 取值规则
        /// </summary>
        public DistributionFormulaType ValueRule { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        public bool Direction { get; set; }
        /// <summary>
        /// 是否为父节点
        /// </summary>
        public bool IsParent { get; set; }
    }
}
