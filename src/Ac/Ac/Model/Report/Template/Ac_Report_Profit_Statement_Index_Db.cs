using Ac.Model.Enum.Report;
using SqlSugar;
using System;

namespace Ac.Model.Report.Template
{
    /// <summary>
    /// 利润表指标 数据表对应实体（2023-09-15）
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Report_Profit_Statement_Index")]
    public class Ac_Report_Profit_Statement_Index_Db : BaseDb
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public Ac_Report_Profit_Statement_Index_Db()
        {
            // Strings start empty rather than null so a row built in code and saved before every
            // field is set carries blank text, and callers can read the values without null
            // checks.
            ItemName = string.Empty;
            CurrentPeriodFormula = string.Empty;
            CurrentYearFormula = string.Empty;
        }

        /// <summary>
        /// 属于哪个报表模板id
        /// </summary>
        public long TemplateId { get; set; }

        /// <summary>
        /// 套账编号
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 行次
        /// </summary>
        public short LineNumber { get; set; }

        /// <summary>
        /// “本期数”（当年月）的发生额
        /// </summary>
        public ReportFormulaType CurrentPeriodTotal { get; set; }

        /// <summary>
        /// “本年累计数”（从年初到当年月）的发生额
        /// </summary>
        public ReportFormulaType CurrentYearTotal { get; set; }

        /// <summary>
        /// 当月的取数公式
        /// </summary>
        public string CurrentPeriodFormula { get; set; }

        /// <summary>
        /// 累计的取数公式
        /// </summary>
        public string CurrentYearFormula { get; set; }
    }
}
