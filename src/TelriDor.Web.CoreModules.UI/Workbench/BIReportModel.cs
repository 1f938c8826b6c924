namespace TelriDor.Web.CoreModules.UI.Workbench
{
    /// <summary>
    /// One chart slot on the dashboard for a company, as read from and written to
    /// Sys_BIReport_Config.
    /// </summary>
    public class BIReportModel
    {
        /// <summary>
        ///生成模块顺序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 生成模块ID
        /// </summary>
        public int ShowID { get; set; }
        /// <summary>
        /// 生成模块名称
        /// </summary>
        public string ShowName { get; set; }
        /// <summary>
        /// 日期类型(20常用时间(昨天、本日、本周、本月、本年、本季度) 21自定义时间)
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
        /// X轴数据类别ID
        /// </summary>
        public int XAxis { get; set; }
        /// <summary>
        /// Y轴数据类别ID
        /// </summary>
        public int YAxis { get; set; }
        /// <summary>
        /// 图样式ID
        /// </summary>
        public int ChartStyle { get; set; }
        /// <summary>
        /// 是否显示模块（12））
        /// </summary>
        public int IsShow { get; set; }
        /// <summary>
        /// 查询时间（开始时间至结束时间组成）
        /// </summary>
        public string QueryTimeTo { get; set; }
    }
}
