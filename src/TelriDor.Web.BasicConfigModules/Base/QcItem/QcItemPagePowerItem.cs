/*
 * QcItem page permission items with PowerAttribute labels and false; nine members in declaration
 * order give SeePage 0, Delete 5 and Export 8.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem
{
    public enum QcItemPagePowerItem
    {
        [PowerAttribute("商品质检项目档案查看权限", false)]
        SeePage,

        [PowerAttribute("商品质检项目档案新增", false)]
        Add,

        [PowerAttribute("商品质检项目档案修改", false)]
        Modify,

        [PowerAttribute("商品质检项目档案分类", false)]
        Classify,

        [PowerAttribute("商品质检项目档案停用", false)]
        Stop,

        [PowerAttribute("商品质检项目档案删除", false)]
        Delete,

        [PowerAttribute("商品质检项目档案打印", false)]
        Print,

        [PowerAttribute("商品质检项目档案导入", false)]
        Import,

        [PowerAttribute("商品质检项目档案导出", false)]
        Export
    }
}
