/*
 * Permission items for the carriage page, each tagged with a PowerAttribute label and false;
 * implicit values run from SeePage at 0 to Export at 5.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Carriage
{
    public enum CarriagePagePowerItem
    {
        [PowerAttribute("常用说明权限", false)]
        SeePage,

        [PowerAttribute("常用说明新增", false)]
        Add,

        [PowerAttribute("常用说明修改", false)]
        Modify,

        [PowerAttribute("常用说明删除", false)]
        Delete,

        [PowerAttribute("常用说明打印", false)]
        Print,

        [PowerAttribute("常用说明导出", false)]
        Export
    }
}
