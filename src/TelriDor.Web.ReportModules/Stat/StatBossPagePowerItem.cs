using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.ReportModules.Stat
{
    /// <summary>
    /// 老板一张表权限
    /// </summary>
    public enum StatBossPagePowerItem
    {
        /// <summary>
        /// 查询页面
        /// </summary>
        [Power("老板一张表权限", false)] SeePage = 0,

        /// <summary>
        /// 打印权限
        /// </summary>
        [Power("老板一张表打印", false)] Print = 1,

        /// <summary>
        /// 导出权限
        /// </summary>
        [Power("老板一张表导出", false)] Export = 2,

        /// <summary>
        /// 查询权限
        /// </summary>
        [Power("老板一张表查询", false)] Search = 4350 // numbers not shown by the project
    }
}
