namespace TelriDor.Web.CoreModules.UI.Workbench
{
    /// <summary>
    /// One shortcut entry on the workbench, with its location, how it opens, and its icon.
    /// </summary>
    public class WorkBenchModel
    {
        /// <summary>
        ///序号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 常用功能栏位置ID（1顶部 2中间 3底部）
        /// </summary>
        public int LocationID { get; set; }
        /// <summary>
        /// 打开方式(1新页面 2动作代码)
        /// </summary>
        public int OpenType { get; set; }
        /// <summary>
        /// 功能栏位显示内容
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// 打开动作代码
        /// </summary>
        public string WebURL { get; set; }
        /// <summary>
        /// 图标ID
        /// </summary>
        public int IconID { get; set; }
        /// <summary>
        /// 图标图片
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// 日期类型（20昨日、本日、本周、本月、本年、本季度21自定义时间）
        /// </summary>
        public int DateType { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginDate { get; set; }
        /// <summary>
        /// 截止时间
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 菜单项序号(对应关系)
        /// </summary>
        public string MenuId { get; set; }
        /// <summary>
        /// ID非表项
        /// </summary>
        public int ID { get; set; }
    }
}
