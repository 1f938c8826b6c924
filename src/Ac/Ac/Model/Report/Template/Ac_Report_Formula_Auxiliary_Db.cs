using Ac.Model.Enum.Report;
using SqlSugar;
using System;

namespace Ac.Model.Report.Template
{
    /// <summary>
    /// Auxiliary filter on a formula. AuxiliaryType 0 means no auxiliary type is set, so BaseId is
    /// then meaningless.
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Report_Formula_Auxiliary")]
    public class Ac_Report_Formula_Auxiliary_Db : BaseDb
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
        /// 报表中间表MID
        /// </summary>
        public Int64 MMid { get; set; }

        /// <summary>
        /// 年、月<多栏表YM> 
        /// </summary>
        public Int64 Mid { get; set; }

        /// <summary>
        /// 报表数值列 
        /// </summary>
        public ReportColumnType ColumnType { get; set; }

        /// <summary>
        /// 辅助核算类型 1：往来单位，2：部门，3：职员，4商品，5项目，0或空：未设置 
        /// </summary>
        public byte AuxiliaryType { get; set; }

        /// <summary>
        /// 条件ID
        /// </summary>
        public Int32 BaseId { get; set; }

    }
}
