/*
 * Department record page permission items, each with a PowerAttribute label and false; values
 * follow declaration order, SeePage 0 to Export 8, so a member inserted mid-list renumbers those
 * after it.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Department
{
    public enum DepartmentPagePowerItem
    {
        [PowerAttribute("部门档案查看权限", false)]
        SeePage,

        [PowerAttribute("部门档案新增", false)]
        Add,

        [PowerAttribute("部门档案修改", false)]
        Modify,

        [PowerAttribute("部门档案分类", false)]
        Classify,

        [PowerAttribute("部门档案停用", false)]
        Stop,

        [PowerAttribute("部门档案删除", false)]
        Delete,

        [PowerAttribute("部门档案打印", false)]
        Print,

        [PowerAttribute("部门档案导入", false)]
        Import,

        [PowerAttribute("部门档案导出", false)]
        Export
    }
}
