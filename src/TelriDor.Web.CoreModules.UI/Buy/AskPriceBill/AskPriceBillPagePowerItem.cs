/*
 * Defines the seven permission points of the price-inquiry bill page; like the sales-invoice set
 * it has no Pass or Load, which gives Export value 6.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.AskPriceBill
{
    /// <summary>
    /// 询价单权限点
    /// </summary>
    public enum AskPriceBillPagePowerItem
    {
        [Power("询价单查看权限", false)]
        SeePage,

        [Power("询价单录入", false)]
        SaveDraft,

        [Power("询价单修改", false)]
        Modify,

        [Power("询价单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export
    }
}
