using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.ReportModules.Stat.StatReport
{
    /// <summary>
    /// 营业任意时间段权限
    /// </summary>
    public enum StatReportPagePowerItem
    {
        /// <summary>
        /// 查询页面
        /// </summary>
        [Power("营业任意时间段权限", false)] SeePage = 0,

        /// <summary>
        /// 打印权限
        /// </summary>
        [Power("营业任意时间段打印", false)] Print = 1,

        /// <summary>
        /// 导出权限
        /// </summary>
        [Power("营业任意时间段导出", false)] Export = 2
    }
}
