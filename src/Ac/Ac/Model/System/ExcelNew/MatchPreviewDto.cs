using System;
using System.Collections.Generic;
using System.Data;

namespace Ac.Model.System.ExcelNew
{
    /// <summary>
    /// excel导入时，数据列表匹配实体
    /// </summary>
    [Serializable]
    public class MatchPreviewDto
    {
        /// <summary>
        /// excel数据的头部
        /// </summary>
        public List<MatchColumnConfigDto> ExcelColumns { get; set; }

        /// <summary>
        /// excel的数据
        /// </summary>
        public DataTable ExcelData { get; set; }

        /// <summary>
        /// 数据列
        /// </summary>
        public List<ImportColumnConfigDto> SysFields { get; set; }
    }
}
