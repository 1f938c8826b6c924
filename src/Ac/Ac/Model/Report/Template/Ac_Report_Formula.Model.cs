using Ac.Model.Enum.Report;
using System;

namespace Ac.Model.Report.Template
{
    /// <summary>
    /// 报表转换公式-传输对象
    /// </summary>
    [Serializable]
    public class Ac_Report_Formula_Dto
    {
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
        /// 报表id

        /// </summary>
        public long Mid { get; set; }

        /// <summary>
        /// 列类型

        /// </summary>
        public ReportColumnType ColumnType { get; set; }

        /// <summary>
        /// 公式类型

        /// </summary>
        public ReportOperator Operator { get; set; }

        /// <summary>
        /// 科目Aid

        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 取值规则

        /// </summary>
        public ReportValueSource ValueRule { get; set; }

        /// <summary>
        /// 科目代码

        /// </summary>
        public string AtypeUserCode { get; set; }

        /// <summary>
        /// 科目名称

        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 启用往来单位

        /// </summary>
        public bool IsEditBtype { get; set; }

        /// <summary>
        /// 启用部门
        /// </summary>
        public bool IsEditDtype { get; set; }

        /// <summary>
        /// 启用职员

        /// </summary>
        public bool IsEditEtype { get; set; }

        /// <summary>
        /// 启用品牌

        /// </summary>
        public bool IsEditBrtype { get; set; }

        /// <summary>
        /// 启用项目

        /// </summary>
        public bool IsEditPtype { get; set; }

        /// <summary>
        /// 新的报表模板明细行的ID
        /// </summary>
        public int NewRowId { get; set; }
    }
}
