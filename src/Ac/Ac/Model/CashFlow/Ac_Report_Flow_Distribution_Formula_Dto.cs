using System;
using Ac.Model.Enum.Report;

namespace Ac.Model.CashFlow
{
    /// <summary>
    /// 现金流量分配表取值公式-返回实体
    /// </summary>
    [Serializable]
    public class Ac_Report_Flow_Distribution_Formula_Dto
    {
        /// <summary>
        /// 数据库的ID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 账套ID
        /// </summary>
        public int Sid { get; set; }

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
        /// 会计科目ID
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 项目目录ID
        /// </summary>
        public long ProjectId { get; set; }

        /// <summary>
        /// 取值规则
        /// </summary>
        public DistributionFormulaType ValueRule { get; set; }

        /// <summary>
        /// 单元格类型
        /// </summary>
        public DistributionFormulaCellType CellType { get; set; }

        /// <summary>
        /// 单元格类型为“公式”时的公式内容
        /// </summary>
        public string CellValue { get; set; } = string.Empty;

        /// <summary>
        /// 会计科目
        /// </summary>
        public string FullNameAccount { get; set; }

        /// <summary>
        /// 项目目录
        /// </summary>
        public string FullNameProject { get; set; }

    }
}
