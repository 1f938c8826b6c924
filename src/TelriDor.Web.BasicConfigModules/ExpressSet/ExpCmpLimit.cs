/*
 * ExpressSet page permission items with PowerAttribute labels and false; nine members valued by
 * declaration order, SeePage 0 to Export 8.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.ExpressSet
{
    public enum ExpCmpLimit
    {
        [PowerAttribute("快递公司查看权限", false)]
        SeePage,

        [PowerAttribute("快递公司新增", false)]
        Add,

        [PowerAttribute("快递公司修改", false)]
        Modify,

        [PowerAttribute("快递公司分类", false)]
        Classify,

        [PowerAttribute("快递公司停用", false)]
        Stop,

        [PowerAttribute("快递公司删除", false)]
        Delete,

        [PowerAttribute("快递公司打印", false)]
        Print,

        [PowerAttribute("快递公司导入", false)]
        Import,

        [PowerAttribute("快递公司导出", false)]
        Export
    }
}
