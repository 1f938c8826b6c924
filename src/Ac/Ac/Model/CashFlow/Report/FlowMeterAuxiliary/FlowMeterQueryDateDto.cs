using System;

namespace Ac.Model.CashFlow.Report.FlowMeterAuxiliary
{
    /// <summary>
    /// 现金流量表分配表，数据重算按期间重算需要的结构参数
    /// </summary>
    public class FlowMeterQueryDateDto
    {
        /// <summary>
        /// 查询开始日期
        /// </summary>
        public DateTime CurrentStart { get; set; }

        /// <summary>
        /// 查询结束日期
        /// </summary>
        public DateTime CurrentEnd { get; set; }

        /// <summary>
        /// 查询开始日期
        /// </summary>
        public DateTime LastStart { get; set; }

        /// <summary>
        /// 查询结束日期
        /// </summary>
        public DateTime LastEnd { get; set; }

        /// <summary>
        /// 年度查询开始日期
        /// </summary>
        public DateTime YearStart { get; set; }

        /// <summary>
        /// 工作月度
        /// </summary>
        public byte FMonth { get; set; }
    }
}
