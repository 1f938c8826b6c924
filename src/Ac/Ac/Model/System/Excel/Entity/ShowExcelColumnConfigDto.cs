using System;

namespace Ac.Model.System.Excel.Entity
{
    /// <summary>
    /// excel显示列配置
    /// </summary>
    [Serializable]
    public class ShowExcelColumnConfigDto
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// 字段
        /// </summary>
        public string DataField { get; set; }
        /// <summary>
        /// 显示位置
        /// </summary>
        public string TextAlign { get; set; }
    }
}
