using Ac.Model.Enum.Report;
using System;

namespace Ac.Model.Report.Template
{
    /// <summary>
    /// Adds FullName and MnewRowId for display. Neither is a column on the database model.
    /// </summary>
    [Serializable]
    public class Ac_Report_Formula_Auxiliary_Dto
    {
        /// <summary>
        /// 主键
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
        /// 报表中间表MID
        /// </summary>
        public Int64 MMid { get; set; }

        /// <summary>
        /// 年、月、日 <公式> 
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
        /// 辅助核算基础数据表ID
        /// </summary>
        public int BaseId { get; set; }

        /// <summary>
        /// 条件名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 多栏表中出米数行次
        /// </summary>
        public int MnewRowId { get; set; }
    }
}
