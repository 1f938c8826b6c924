using System;
using Ac.Model.Enum.Report;

namespace Ac.Model.CashFlow.Report
{
    /// <summary>
    /// 数据分配-保存传入实体
    /// </summary>
    [Serializable]
    public class FlowDataDistributionEditDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 账套ID
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public short LineNumber { get; set; }
        /// <summary>
        /// 分配表列
        /// </summary>
        public DistributionFormulaColumnType ColumnType { get; set; }
        /// <summary>
        /// 金额属性
        /// </summary>
        public ReportFormulaType FormulaType { get; set; }
        /// <summary>
        /// 项目
        /// </summary>
        public string ItemName { get; set; } = string.Empty;
        /// <summary>
        /// 单元格
        /// </summary>
        public string CellValue { get; set; } = string.Empty;
    }
}
