using Ac.Model.Enum;
using System;
using System.Collections.Generic;

namespace Ac.Model.System.ExcelNew
{
    /// <summary>
    /// Excel导入预览配置实体类
    /// </summary>
    [Serializable]
    public class ExcelPreviewConfigDto
    {
        /// <summary>
        /// 导入的类型
        /// </summary>
        public ExcelImportType ImportType;

        /// <summary>
        /// 字段配置
        /// </summary>
        public List<ImportConvertConfigDto> ColumnConfig { get; set; }

        /// <summary>
        /// 数据是否已全部输入（客户的所有数据是否已经输入完毕,此处会直接影响财务初始化模块客户资料的显示和相关逻辑）
        /// </summary>
        public bool IsComplete { get; set; }
    }
}
