/*
 * Price table page permission items; SaveDraft comes first at 0, followed by Print, Import and
 * Export at 1 to 3.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    public enum PriceBaseDataPagePowerItem
    {
        [PowerAttribute("价格表录入", false)]
        SaveDraft,

        [PowerAttribute("价格表打印", false)]
        Print,

        [PowerAttribute("价格表导入", false)]
        Import,

        [PowerAttribute("价格表导出", false)]
        Export
    }
}
