using System;
using SqlSugar;

namespace Ac.Model.CashFlow
{
    /// <summary>
    /// 现金流量表分配表历史数据表 表实体
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Report_Flow_Distribution_History")]
    public class Ac_Report_Flow_Distribution_History_Db
    {
        /// <summary>
        /// 索引表数据ID
        /// </summary>
        public long Mid { get; set; }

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
    }
}
