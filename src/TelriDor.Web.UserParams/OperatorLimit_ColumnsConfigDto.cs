namespace TelriDor.Web.UserParams
{
    /// <summary>
    ///运维系统设置请求参数集传输对象类.
    /// </summary>
    public class OperatorLimit_ColumnsConfigDto
    {
        /// <summary>
        /// 字段ID
        /// </summary>
        public int ColumnID { get; set; }

        /// <summary>
        /// 模块ID
        /// </summary>
        public int ConfigModuleID { get; set; }

        /// <summary>
        /// 租户Eid
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 前台展示
        /// </summary>
        public string UserDisplayName { get; set; }

        /// <summary>
        /// 前台默认选项
        /// </summary>
        public string UserDefaultMustDisplay { get; set; }

        /// <summary>
        /// 前台展示顺序
        /// </summary>
        public int UserShowOrder { get; set; }

        /// <summary>
        /// 是否修改(租户)
        /// </summary>
        public int IsReadonly { get; set; }
    }
}
