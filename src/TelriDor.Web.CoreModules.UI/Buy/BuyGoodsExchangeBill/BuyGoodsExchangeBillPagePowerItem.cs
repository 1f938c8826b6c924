/*
 * Holds the permission points of the purchase-exchange bill page, which has Pass and Load but no
 * Import.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyGoodsExchangeBill
{
    /// <summary>
    /// 采购换货单权限
    /// </summary>
    public enum BuyGoodsExchangeBillPagePowerItem
    {
        [Power("采购换货单查看权限", false)]
        SeePage,

        [Power("采购换货单录入", false)]
        SaveDraft,

        [Power("采购换货单修改", false)]
        Modify,

        [Power("采购换货单过账", false)]
        Pass,

        [Power("采购换货单调阅", false)]
        Load,

        [Power("采购换货单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导出", false)]
        Export,
        /// <summary>
        /// Without Import, Export is 7 and Auditing 8, not 9 as in the purchase-return set.
        /// </summary>
        [Power("审核", false)]
        Auditing
    }
}
