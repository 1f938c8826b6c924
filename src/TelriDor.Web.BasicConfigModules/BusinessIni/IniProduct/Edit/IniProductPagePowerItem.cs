using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniProduct.Edit
{
    /// <summary>
    /// 查看页面权限
    /// </summary>
    public enum IniProductPagePowerItem
    {
        /// <summary>
        /// 保存
        /// </summary>
        [PowerAttribute("保存", false)]
        Save,

        /// <summary>
        /// 加载
        /// </summary>
        [PowerAttribute("加载", false)]
        LoadBill
    }
}
