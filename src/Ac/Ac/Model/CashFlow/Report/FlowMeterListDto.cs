using System;
using Ac.Model.Enum.Report;

namespace Ac.Model.CashFlow.Report
{
    /// <summary>
    /// 现金流量表分配表列表数据 返回
    /// </summary>
    [Serializable]
    public class FlowMeterListDto
    {
        /// <summary>
        /// 索引表数据ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 账户年份
        /// </summary>
        public short FYear { get; set; }
        /// <summary>
        /// 账户月份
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
        /// 行号
        /// </summary>
        public short LineNumber { get; set; }

        /// <summary>
        /// 本期金额
        /// </summary>
        public decimal CurrentPeriodTotal { get; set; }

        /// <summary>
        /// 上期金额
        /// </summary>
        public decimal LastPeriodTotal { get; set; }

        /// <summary>
        /// 本年累计金额
        /// </summary>
        public decimal CurrentYearTotal { get; set; }

        /// <summary>
        /// 本期金额
        /// </summary>
        public ReportFormulaType CurrentPeriodTotalColumnType { get; set; }

        /// <summary>
        /// 上期金额
        /// </summary>
        public ReportFormulaType LastPeriodTotalColumnType { get; set; }

        /// <summary>
        /// 本年累计金额
        /// </summary>
        public ReportFormulaType CurrentYearTotalColumnType { get; set; }
    }
}
