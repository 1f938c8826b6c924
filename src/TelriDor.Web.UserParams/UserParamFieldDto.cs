namespace TelriDor.Web.UserParams
{
    /// <summary>
    /// One user field setting for a header field or detail column, filled by name from the query
    /// results in UserParamInitialize.
    /// </summary>
    public class UserParamFieldDto
    {
        /// <summary>
        /// Holds the database module ID as read, until UserParamInitialize maps it to the caller's
        /// key.
        /// </summary>
        public int ConfigModuleID { get; set; }
        /// <summary>
        /// 字段ID
        /// </summary>
        public int ColumnID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 模块类型
        /// </summary>
        public int ModuleType { get; set; }
        /// <summary>
        /// 控制类型(0:头部;1:表体;2:表身)
        /// </summary>
        public int DetailPart { get; set; }
        /// <summary>
        /// 字段名称
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// 提供给其他用户参照选择的名称
        /// </summary>
        public string DisplayField { get; set; }
        /// <summary>
        /// 字段属性-默认名称
        /// </summary>
        public string DefaultName { get; set; }
        /// <summary>
        /// 字段属性-设置名称
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 字段属性-排序号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 字段属性-数据类型
        /// </summary>
        public int DataTypeID { get; set; }
        /// <summary>
        /// 字段属性-数据类型名称
        /// </summary>
        public string DataTypeName { get; set; }
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsDisplay { get; set; }
        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool IsModifiable { get; set; }
        /// <summary>
        /// 是否必填
        /// </summary>
        public bool IsMustInput { get; set; }
        /// <summary>
        /// 是否继承，默认不开启继承
        /// </summary>
        public bool IsMemory { get; set; }
        /// <summary>
        /// 是否汇总
        /// </summary>
        public bool IsSummary { get; set; }
        /// <summary>
        /// 是否表达式
        /// </summary>
        public bool IsExpression { get; set; }
        /// <summary>
        /// 表达式
        /// </summary>
        public string Expression { get; set; }
        /// <summary>
        /// 字段属性-宽度
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 引用类型
        /// </summary>
        public string FromField { get; set; }
        /// <summary>
        /// 是否自定义控件
        /// </summary>
        public bool IsUserDefined { get; set; }
        /// <summary>
        /// 是否基础控件
        /// </summary>
        public bool IsBasColumn { get; set; }
    }
}
