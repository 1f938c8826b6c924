using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// 自定义排序
    /// </summary>
    [Serializable]
    public class SortDto
    {
        /// <summary>
        /// 自定义分析类，显示名称 
        /// </summary>
        public string ShowName { get; set; }
        /// <summary>
        /// 自定义分析类列名
        /// </summary>
        public string ColumnName { get; set; }
    }
}
