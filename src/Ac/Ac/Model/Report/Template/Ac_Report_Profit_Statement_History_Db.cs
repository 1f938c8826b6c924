using SqlSugar;
using System;

namespace Ac.Model.Report.Template
{
    /// <summary>
    /// 历史利润表  数据表对应实体（2023-09-15）
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Report_Profit_Statement_History")]
    public class Ac_Report_Profit_Statement_History_Db
    {
        /// <summary>
        /// 报表id
        /// </summary>
        public long Mid { get; set; }

        /// <summary>
        /// 套账编号
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 会计年
        /// </summary>
        public short FYear { get; set; }

        /// <summary>
        /// 会计月
        /// </summary>
        public Byte FMonth { get; set; }

        /// <summary>
        /// 要显示的金额
        /// </summary>
        public byte QueryType { get; set; }

        /// <summary>
        /// 行次
        /// </summary>
        public short LineNumber { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ItemName { get; set; } = string.Empty;

        /// <summary>
        /// “本期数”（当年月）的发生额
        /// </summary>
        public decimal CurrentPeriodTotal { get; set; }

        /// <summary>
        /// “本年累计数”（从年初到当年月）的发生额
        /// </summary>
        public decimal CurrentYearTotal { get; set; }
    }
}
