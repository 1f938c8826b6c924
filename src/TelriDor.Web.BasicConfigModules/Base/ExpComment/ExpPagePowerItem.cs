/*
 * Exp page permission items, each with a PowerAttribute label and false; six members valued 0 to
 * 5, with Delete at 3.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.ExpComment
{
    public enum ExpPagePowerItem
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
