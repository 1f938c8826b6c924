/*
 * Product brand page permission items with PowerAttribute labels and false; nine members valued by
 * declaration order, SeePage 0 through Export 8, matching the department and employee enums.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand
{
    public enum PtypeBrandPagePowerItem
    {
        [PowerAttribute("商品品牌查看权限", false)]
        SeePage,

        [PowerAttribute("商品品牌新增", false)]
        Add,

        [PowerAttribute("商品品牌修改", false)]
        Modify,

        [PowerAttribute("商品品牌分类", false)]
        Classify,

        [PowerAttribute("商品品牌停用", false)]
        Stop,

        [PowerAttribute("商品品牌删除", false)]
        Delete,

        [PowerAttribute("商品品牌打印", false)]
        Print,

        [PowerAttribute("商品品牌导入", false)]
        Import,

        [PowerAttribute("商品品牌导出", false)]
        Export
    }
}
