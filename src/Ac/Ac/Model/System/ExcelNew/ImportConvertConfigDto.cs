using System;

namespace Ac.Model.System.ExcelNew
{
        /// <summary>
        /// [通用]Excel导入导出实体类
        /// </summary>
    [Serializable]
	public class ImportConvertConfigDto
	{

        /// <summary>
        /// EXCEL配置字段
        /// </summary>
        public string Caption { get; set; } 
        /// <summary>
        /// 表头字段名称
        /// </summary>
        public string DtColumn { get; set; }

        /// <summary>
        /// 实体属性名
        /// </summary>
        public string PropertyName { get; set; }

    }
}
