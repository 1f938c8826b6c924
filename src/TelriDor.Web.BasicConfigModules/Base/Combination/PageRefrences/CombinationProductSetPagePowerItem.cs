using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Combination.PageRefrences
{
    /// <summary>
    /// 查看页面权限
    /// </summary>
    public enum CombinationProductSetPagePowerItem
    {
        /// <summary>
        /// 保存
        /// </summary>
        [PowerAttribute("保存", false)]
        Save,
        /// <summary>
        /// 删除
        /// </summary>
        [PowerAttribute("删除", false)]
        Delete,
        /// <summary>
        /// 打印
        /// </summary>
        [PowerAttribute("打印", false)]
        Print
    }
}
