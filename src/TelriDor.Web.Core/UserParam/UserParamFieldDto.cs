namespace TelriDor.Web.Core.UserParam
{
    /// <summary>
    /// One row from Web_GetUserDefine describing a user-defined field and how its control is built.
    /// </summary>
    public class UserParamFieldDto
    {
        /// <summary>
        /// 配置模块的主键
        /// </summary>
        public string ConfigModuleID { get; set; }

        /// <summary>
        /// 列ID
        /// </summary>
        public int ColumnID { get; set; }
        /// <summary>
        /// 模块主键【CS修改】
        /// </summary>
        public string KeyID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 模块类型
        /// </summary>
        public int ModuleType { get; set; }
        /// <summary>
        /// 明细部位
        /// </summary>
        public int DetailPart { get; set; }
        /// <summary>
        /// 列名
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// 数据字段
        /// </summary>
        public string DisplayField { get; set; }
        /// <summary>
        /// 系统默认名称
        /// </summary>
        public string DefaultName { get; set; }
        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public int DataTypeID { get; set; }
        /// <summary>
        /// 数据类型名称
        /// </summary>
        public string DataTypeName { get; set; }
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsDisplay { get; set; }
        /// <summary>
        /// 是否可修改
        /// </summary>
        public bool IsModifiable { get; set; }
        /// <summary>
        /// 是否必填
        /// </summary>
        public bool IsMustInput { get; set; }
        /// <summary>
        /// 是否记忆参数
        /// </summary>
        public bool IsMemory { get; set; }
        /// <summary>
        /// 汇总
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
        /// 宽度
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 来源字段
        /// </summary>
        public string FromField { get; set; }
        /// <summary>
        /// 来源表
        /// </summary>
        public string FromColumn { get; set; }
        /// <summary>
        /// 自定义字段
        /// </summary>
        public bool IsUserDefined { get; set; }
        /// <summary>
        /// /直接增加下层显示
        /// </summary>
        public bool IsBaseInfoExpand { get; set; }
        /// <summary>
        /// 报表公式设计
        /// </summary>
        public bool IsReportFormula { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// 列类型名称
        /// </summary>
        public string ColumnTypeName { get; set; }
        /// <summary>
        /// 列的自定义列
        /// </summary>
        public bool UdColumn { get; set; }
        /// <summary>
        /// 列是否可手工设置公式
        /// </summary>
        public bool CanSetUDFormula { get; set; }
        /// <summary>
        /// 公式内容字段来源
        /// </summary>
        public bool FormulaContentSource { get; set; }

        /// <summary>
        /// 自定义报表标记
        /// </summary>
        public int IsReportUserDefine { get; set; }
        /// <summary>
        /// Turns a text field into a selector that still allows typing.
        /// </summary>
        public bool IsTextSelector { get; set; }
        /// <summary>
        /// Base_TextSelector组件的绑定BaseID 为0时无绑定组件  因子段值和原生控件类型不匹配 导致无法绑定组件
        /// </summary>
        public int SelectorGroup { get; set; }
        /// <summary>
        /// 是否允许手工录入 当绑定了组件时 但是实际子组件不支持录入
        /// </summary>
        public bool AllowHandInput { get; set; }
        /// <summary>
        /// 无查看权限时显示的替换文本（IUserDefineConfiguration 绑定）
        /// </summary>
        public string ReplaceText { get; set; }
    }
}
