using Ac.Model.S3.Enum;
using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// Profit statement row. CurrentYearTotal is the year-to-date sum and CurrentPeriodTotal covers
    /// only FMonth.
    /// </summary>
    [Serializable]
    public class ReportProfitStatementDto
    {
        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 年份
        /// </summary>
        public Int16 FYear { get; set; }
        /// <summary>
        /// 会计月份
        /// </summary>
        public byte FMonth { get; set; }
        /// <summary>
        /// 查询类型
        /// </summary>
        public byte QueryType { get; set; }
        /// <summary>
        /// 项目
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 行次
        /// </summary>
        public Int16 LineNumber { get; set; }
        /// <summary>
        /// 本期金额
        /// </summary>
        public decimal CurrentPeriodTotal { get; set; }
        /// <summary>
        /// 本年累计金额
        /// </summary>
        public decimal CurrentYearTotal { get; set; }

    }
}
