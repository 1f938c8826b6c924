using Ac.Model.Enum.Report;
using SqlSugar;
using System;
using System.Security.Policy;

namespace Ac.Model.Report.Template
{
    /// <summary>
    /// One term of a report formula. Operator combines the value that ValueRule takes from account
    /// Aid into the column cell.
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Report_Formula")]
    public class Ac_Report_Formula_Db : BaseDb
    {

        /// <summary>
        /// 模具ID
        /// </summary>
        public Int64 TemplateId { get; set; }

        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 年、月、日 <公式> 
        /// </summary>
        public Int64 Mid { get; set; }

        /// <summary>
        /// 报表数值列 
        /// </summary>
        public ReportColumnType ColumnType { get; set; }

        /// <summary>
        /// 运算符 
        /// </summary>
        public ReportOperator Operator { get; set; }

        /// <summary>
        /// 科目ID
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 取值规则 
        /// </summary>
        public ReportValueSource ValueRule { get; set; }
    }
}
