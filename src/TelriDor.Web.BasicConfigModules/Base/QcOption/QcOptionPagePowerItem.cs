/*
 * QcOption page permission items; with no Classify member, values shift down after Modify, so
 * Delete is 3 here and Export 6, unlike the nine-member enums.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.QcOption
{
    public enum QcOptionPagePowerItem
    {
        [PowerAttribute("商品质检方案档案查看权限", false)]
        SeePage,

        [PowerAttribute("商品质检方案档案新增", false)]
        Add,

        [PowerAttribute("商品质检方案档案修改", false)]
        Modify,

        [PowerAttribute("商品质检方案档案删除", false)]
        Delete,

        [PowerAttribute("商品质检方案档案打印", false)]
        Print,

        [PowerAttribute("商品质检方案档案导入", false)]
        Import,

        [PowerAttribute("商品质检方案档案导出", false)]
        Export
    }
}
