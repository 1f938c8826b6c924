using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel
{
    /// <summary>
    /// 布局的结构
    /// </summary>
    public class XMLConfig
    {
        /// <summary>
        /// 模板的类型
        /// </summary>
        public ExcelType ExcelType { get; set; }

        /// <summary>
        /// 表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 列的集合
        /// </summary>
        public List<Column> TableColumn { get; set; }
    }

    /// <summary>
    /// 列的属性
    /// </summary>
    public class Column
    {
        /// <summary>
        ///栏目索引字段
        /// </summary>
        public string DataField { get; set; }

        /// <summary>
        /// 栏目显示名称
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// 栏目的数据类型
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// 最大长度(字符串类型)
        /// </summary>
        public int? MaxLength { get; set; }

        /// <summary>
        /// 是否必填
        /// </summary>
        public bool IsMustInput { get; set; }

        /// <summary>
        /// 是否用户自定义属性
        /// </summary>
        public bool IsUserDefine { get; set; }
    }
}
