/*
 * Plain data classes for one module's base-data extension settings. XMLConfig names the table,
 * drop-down and primary key, and owns two lists: Column entries for the selectable base-data
 * columns and UserDefine entries for the user-defined columns. Both lists start empty rather than
 * null, so callers can add or enumerate without a null check. The other properties stay null or
 * zero until set, and no class here has behaviour.
 */
using System.Collections.Generic;

namespace Galbenia.Web.UI.Grid.BaseInfoExpand
{
    /// <summary>
    /// 基础资料扩展的配置(XML 配置文件读出的表、下拉名、主键与可选列)
    /// </summary>
    public class XMLConfig
    {
        public string TypeName { get; set; }

        public string TableName { get; set; }

        public string DropDownName { get; set; }

        public string PrimaryKey { get; set; }

        /// <summary>
        /// 可选的基础资料列
        /// </summary>
        public List<Column> BaseInfoColumn { get; set; } = new List<Column>();

        /// <summary>
        /// 该模块的用户自定义列
        /// </summary>
        public List<UserDefine> UserDefineColumn { get; set; } = new List<UserDefine>();
    }

    /// <summary>
    /// 基础资料扩展列
    /// </summary>
    public class Column
    {
        public string DataField { get; set; }

        public string Caption { get; set; }

        /// <summary>
        /// 系统名称(自定义列为用户定义的名称)
        /// </summary>
        public string SystemName { get; set; }

        public string DataType { get; set; }

        /// <summary>
        /// Stays 0 unless set.
        /// </summary>
        public int MaxLength { get; set; }

        public bool isUserDefine { get; set; }

        public string ColumnTypeName { get; set; }

        /// <summary>
        /// 是否取计算项的内容
        /// </summary>
        public bool FormulaContentSource { get; set; }

        /// <summary>
        /// 权限项
        /// </summary>
        public string Limit { get; set; }
    }

    /// <summary>
    /// 用户自定义列(Sys_Column_UserDefine 的一行)
    /// </summary>
    public class UserDefine
    {
        public string UserDefineColumnName { get; set; }

        public string DisplayName { get; set; }

        public int IsUsed { get; set; }
    }
}
