/*
 * Text custom page permission items, each with a PowerAttribute label and false; six members take
 * values 0 to 5 in declaration order, SeePage first.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.ExpComment
{
    public enum TextCustomPagePowerItem
    {
        [PowerAttribute("常用自定义文本权限", false)]
        SeePage,

        [PowerAttribute("常用自定义文本新增", false)]
        Add,

        [PowerAttribute("常用自定义文本修改", false)]
        Modify,

        [PowerAttribute("常用自定义文本删除", false)]
        Delete,

        [PowerAttribute("常用自定义文本打印", false)]
        Print,

        [PowerAttribute("常用自定义文本导出", false)]
        Export
    }
}
