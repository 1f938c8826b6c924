using Ac.Model.Attr;
using System;

namespace Ac.Model.System.ExcelNew
{
    /// <summary>
    /// 导入数据列匹配字段
    /// </summary>
    [Serializable]
    public class MatchColumnConfigDto
    {

        /// <summary>
        /// 标题
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// 字段,参考 ImportConvertConfigDto 的 PropertyName 属性
        /// </summary>
        public string DataField { get; set; }
    }
}
