using Ac.Model.Enum.Report;
using System;

namespace Ac.Model.Report.Template
{
    /// <summary>
    /// Transfer shape of the index row with Id written out, since it does not inherit BaseDb.
    /// </summary>
    [Serializable]
    public class Ac_Report_Balance_Sheet_Index_Dto
    {
        /// <summary>
        /// Same empty defaults as the database model, so mapping between the two never introduces
        /// nulls.
        /// </summary>
        public Ac_Report_Balance_Sheet_Index_Dto()
        {
            ItemName1 = string.Empty;
            ItemName2 = string.Empty;
            BeginTotal1Formula = string.Empty;
            EndTotal1Formula = string.Empty;
            BeginTotal2Formula = string.Empty;
            EndTotal2Formula = string.Empty;
        }
        /// <summary>
        /// Id is the same key that the database model inherits from BaseDb.
        /// </summary>
        public Int64 Id { get; set; }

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
