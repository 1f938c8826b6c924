/*
 * Product category page permission items with PowerAttribute labels and false; nine members run
 * SeePage 0 to Export 8, so a member inserted before Export shifts Export's value.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeCategory
{
    public enum PtypeCategoryPagePowerItem
    {
        [PowerAttribute("商品类别查看权限", false)]
        SeePage,

        [PowerAttribute("商品类别新增", false)]
        Add,

        [PowerAttribute("商品类别修改", false)]
        Modify,

        [PowerAttribute("商品类别分类", false)]
        Classify,

        [PowerAttribute("商品类别停用", false)]
        Stop,

        [PowerAttribute("商品类别删除", false)]
        Delete,

        [PowerAttribute("商品类别打印", false)]
        Print,

        [PowerAttribute("商品类别导入", false)]
        Import,

        [PowerAttribute("商品类别导出", false)]
        Export
    }
}
