using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.ReportModules.EventLog
{
    /// <summary>
    /// 单据删除日志权限
    /// </summary>
    public enum BillDelLogPagePowerItem
    {
        /// <summary>
        /// 查看
        /// </summary>
        [Power("单据删除日志查看权限", false)] SeePage = 0,
        /// <summary>
        /// 删除
        /// </summary>
        [Power("单据删除日志删除权限", false)] Delete = 1
    }
}
