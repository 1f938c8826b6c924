using System;
using Ac.Model.Enum.Report;

namespace Ac.Model.CashFlow
{
    /// <summary>
    /// 现金流量分配表索引表-返回实体
    /// </summary>
    [Serializable]
    public class Ac_Report_Flow_Distribution_Index_Dto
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
        /// 项目（长度128，必填，唯一）
        /// </summary>
        public string ItemName { get; set; } = string.Empty;

        /// <summary>
        /// 行号（从 1 开始自增，唯一）
        /// </summary>
        public short LineNumber { get; set; }

        /// <summary>
        /// 本期金额
        /// </summary>
        public ReportFormulaType CurrentPeriodTotal { get; set; }

        /// <summary>
        /// 上期金额
        /// </summary>
        public ReportFormulaType LastPeriodTotal { get; set; }

        /// <summary>
        /// 本年累计金额
        /// </summary>
        public ReportFormulaType CurrentYearTotal { get; set; }

        /// <summary>
        /// 本期金额
        /// </summary>
        public string CurrentPeriodFormula { get; set; } = string.Empty;

        /// <summary>
        /// 上期金额
        /// </summary>
        public string LastPeriodFormula { get; set; } = string.Empty;

        /// <summary>
        /// 本年累计金额
        /// </summary>
        public string CurrentYearFormula { get; set; } = string.Empty;
    }

}
