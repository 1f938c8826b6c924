using Ac.Model.Enum.Report;
using System;

namespace Ac.Model.Report.Template
{
    /// <summary>
    /// 利润表指标 数据表对应实体（2023-09-15）
    /// </summary>
    [Serializable]
    public class Ac_Report_Profit_Statement_Index_Dto
    {
        /// <summary>
        /// Strings start empty rather than null, matching the entity of the same name, so a
        /// transfer object built without a formula still reads as blank text when copied to or from
        /// that entity.
        /// </summary>
        public Ac_Report_Profit_Statement_Index_Dto()
        {
            // Only the three strings are defaulted; the numeric, enum and id members take their
            // type defaults of zero.
            ItemName = string.Empty;
            CurrentPeriodFormula = string.Empty;
            CurrentYearFormula = string.Empty;
        }

        /// <summary>
        /// 唯一性id
        /// </summary>
        public long Id { get; set; }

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
