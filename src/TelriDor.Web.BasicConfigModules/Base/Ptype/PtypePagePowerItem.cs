/*
 * Product record page permission items, each with a PowerAttribute label and false; the first
 * eleven members follow the same order as the customer and supplier enums, so SeePage is 0 and
 * BatchModify 10.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    public enum PtypePagePowerItem
    {
        [PowerAttribute("商品档案查看权限", false)]
        SeePage,

        [PowerAttribute("商品档案新增", false)]
        Add,

        [PowerAttribute("商品档案修改", false)]
        Modify,

        [PowerAttribute("商品档案分类", false)]
        Classify,

        [PowerAttribute("商品档案停用", false)]
        Stop,

        [PowerAttribute("商品档案删除", false)]
        Delete,

        [PowerAttribute("商品档案打印", false)]
        Print,

        [PowerAttribute("商品档案导入", false)]
        Import,

        [PowerAttribute("商品档案导出", false)]
        Export,

        [PowerAttribute("商品档案自由项", false)]
        FreeItem,

        [PowerAttribute("商品档案批量修改", false)]
        BatchModify,

        /// <summary>
        /// The product-only items continue the numbering: StopBuy 11, UserCodeToEntryCode 12,
        /// PriceManageInfo 13, Sort 14.
        /// </summary>
        [PowerAttribute("商品停止采购", false)]
        StopBuy,

        [PowerAttribute("全部编号生成条码", false)]
        UserCodeToEntryCode,

        [PowerAttribute("物价信息", false)]
        PriceManageInfo,

        [PowerAttribute("商品排序", false)]
        Sort
    }
}
