/*
 * Employee record page permission items, each with a PowerAttribute label and false; values follow
 * declaration order, SeePage 0 to Export 8, and match the department enum member for member.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Employee
{
    public enum EmployeePagePowerItem
    {
        [PowerAttribute("职员档案查看权限", false)]
        SeePage,

        [PowerAttribute("职员档案新增", false)]
        Add,

        [PowerAttribute("职员档案修改", false)]
        Modify,

        [PowerAttribute("职员档案分类", false)]
        Classify,

        [PowerAttribute("职员档案停用", false)]
        Stop,

        [PowerAttribute("职员档案删除", false)]
        Delete,

        [PowerAttribute("职员档案打印", false)]
        Print,

        [PowerAttribute("职员档案导入", false)]
        Import,

        [PowerAttribute("职员档案导出", false)]
        Export
    }
}
