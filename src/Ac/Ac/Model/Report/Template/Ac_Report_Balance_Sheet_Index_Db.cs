using Ac.Model.Enum.Report;
using SqlSugar;
using System;

namespace Ac.Model.Report.Template
{
    /// <summary>
    /// Balance sheet template row. The Begin and End values choose a formula type, and the matching
    /// Formula strings hold the expression text.
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Report_Balance_Sheet_Index")]
    public class Ac_Report_Balance_Sheet_Index_Db : BaseDb
    {
        /// <summary>
        /// Formulas and item names start empty instead of null, so string operations on them need
        /// no null checks.
        /// </summary>
        public Ac_Report_Balance_Sheet_Index_Db()
        {
            ItemName1 = string.Empty;
            ItemName2 = string.Empty;
            BeginTotal1Formula = string.Empty;
            EndTotal1Formula = string.Empty;
            BeginTotal2Formula = string.Empty;
            EndTotal2Formula = string.Empty;
        }
        /// <summary>
        /// 模具ID
        /// </summary>
        public Int64 TemplateId { get; set; }

        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 科目 1
        /// </summary>
        public string ItemName1 { get; set; }

        /// <summary>
        /// 行次 1
        /// </summary>
        public Int16 LineNumber1 { get; set; }

        /// <summary>
        /// 期初结转数值 1
        /// </summary>
        public ReportFormulaType BeginTotal1 { get; set; }

        /// <summary>
        /// 期末结转数值 1
        /// </summary>
        public ReportFormulaType EndTotal1 { get; set; }


        /// <summary>
        /// 期初结转公式 1
        /// </summary>
        public string BeginTotal1Formula { get; set; }

        /// <summary>
        /// 期末结转公式 1
        /// </summary>
        public string EndTotal1Formula { get; set; }




        /// <summary>
        /// 科目 2
        /// </summary>
        public string ItemName2 { get; set; }
        /// <summary>
        /// 行次 2
        /// </summary>
        public Int16 LineNumber2 { get; set; }

        /// <summary>
        /// 期初结转数值 2
        /// </summary>
        public ReportFormulaType BeginTotal2 { get; set; }

        /// <summary>
        /// 期末结转数值 2
        /// </summary>
        public ReportFormulaType EndTotal2 { get; set; }

        /// <summary>
        /// 期初结转公式 2
        /// </summary>
        public string BeginTotal2Formula { get; set; }

        /// <summary>
        /// 期末结转公式 2
        /// </summary>
        public string EndTotal2Formula { get; set; }

    }
}
