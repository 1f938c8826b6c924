/*
 * Stock page permission items with PowerAttribute labels and false; nine members valued by
 * declaration order, SeePage 0, Stop 4 and Export 8.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Stock
{
    public enum StockPagePowerItem
    {
        [PowerAttribute("存货仓库查看权限", false)]
        SeePage,

        [PowerAttribute("存货仓库新增", false)]
        Add,

        [PowerAttribute("存货仓库修改", false)]
        Modify,

        [PowerAttribute("存货仓库分类", false)]
        Classify,

        [PowerAttribute("存货仓库停用", false)]
        Stop,

        [PowerAttribute("存货仓库删除", false)]
        Delete,

        [PowerAttribute("存货仓库打印", false)]
        Print,

        [PowerAttribute("存货仓库导入", false)]
        Import,

        [PowerAttribute("存货仓库导出", false)]
        Export
    }
}
