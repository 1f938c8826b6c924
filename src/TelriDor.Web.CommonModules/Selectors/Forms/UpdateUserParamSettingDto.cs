namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// One column's settings as posted from the client. Only part of these fields is copied into
    /// the table SaveData builds.
    /// </summary>
    public  class UpdateUserParamSettingDto
    {
        public string ConfigModuleID { get; set; }

        public int ColumnID { get; set; }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsDisplay { get; set; }

        /// <summary>
        /// 是否必入
        /// </summary>
        public bool IsMustInput { get; set; }

        /// <summary>
        /// 是否小计
        /// </summary>
        public bool IsSummary { get; set; }

        /// <summary>
        /// 是否记忆
        /// </summary>
        public bool IsMemory { get; set; }


        /// <summary>
        /// 是否存在表达式
        /// </summary>
        public bool IsExpression { get; set; }

        /// <summary>
        /// 存在表达式值
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// (点击标题列排序按钮)
        /// </summary>
        public bool IsSort { get; set; }

        /// <summary>
        /// 是否可修改
        /// </summary>
        public bool IsModifiable { get; set; }

        /// <summary>
        /// 单据部位 1表头2表身3表尾
        /// </summary>
        public int BillPart { get; set; }

        /// <summary>
        /// 显示宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 是否缺省显示
        /// </summary>
        public bool DefaultDisplay { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 父级显示标识
        /// </summary>
        public bool PIsDisplay { get; set; }

        /// <summary>
        /// 父级修改标识
        /// </summary>
        public bool PIsModifiable { get; set; }
    }
}
