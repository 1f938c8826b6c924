using System;

namespace Ac.Model.System.Report
{
    /// <summary>
    /// One sort key of a report; several of them in order form a multi-column sort.
    /// </summary>
    [Serializable]
    /// <summary>
    /// 报表排序实体类
    /// </summary>
    public class ReportSortDto
    {
        /// <summary>
        /// 字段
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 排序方式
        /// </summary>
        public int OrderByType { get; set; }

        /// <summary>
        /// The odd name is kept so the property binds to the client field of the same spelling;
        /// renaming it breaks binding.
        /// </summary>
        public int __dataIndex { get; set; }
    }
}
