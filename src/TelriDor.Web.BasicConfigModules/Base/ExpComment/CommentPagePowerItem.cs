/*
 * Comment page permission items, each with a PowerAttribute label and false; by declaration order
 * SeePage is 0, Delete 3 and Export 5.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.ExpComment
{
    public enum CommentPagePowerItem
    {
        [PowerAttribute("常用摘要权限", false)]
        SeePage,

        [PowerAttribute("常用摘要新增", false)]
        Add,

        [PowerAttribute("常用摘要修改", false)]
        Modify,

        [PowerAttribute("常用摘要删除", false)]
        Delete,

        [PowerAttribute("常用摘要打印", false)]
        Print,

        [PowerAttribute("常用摘要导出", false)]
        Export
    }
}
