namespace TelriDor.Web.UserParams
{
    /// <summary>
    ///运维系统设置请求参数集传输对象类.
    /// </summary>
    public class SystemPlanDto
    {
        /// <summary>
        /// 字段ID.
        /// </summary>
        public int ColumnID { get; set; }

        /// <summary>
        /// 模块ID.
        /// </summary>
        public int ConfigModuleID { get; set; }

        /// <summary>
        /// 默认是否选中.
        /// </summary>
        public string DefaultMustDisplay { get; set; }

        /// <summary>
        /// 展示顺序.
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 展示名称.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 是否必填.
        /// </summary>
        public string IsMustFill { get; set; }
    }
}
