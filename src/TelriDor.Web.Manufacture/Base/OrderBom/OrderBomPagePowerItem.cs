using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    /// <summary>
    /// 订单BOM页面权限配置
    /// </summary>
    public enum OrderBomPagePowerItem
    {
        /// <summary>
        /// 订单BOM查看权限
        /// </summary>
        [PowerAttribute("订单BOM查看权限", false)]
        SeePage,

        /// <summary>
        /// 订单BOM修改
        /// </summary>
        [PowerAttribute("订单BOM修改", false)]
        Modify,

        /// <summary>
        /// 订单BOM删除
        /// </summary>
        [PowerAttribute("订单BOM删除", false)]
        Delete,

        /// <summary>
        /// 打印
        /// </summary>
        [PowerAttribute("打印", false)]
        Print,

        /// <summary>
        /// 导出 
        /// </summary>
        [PowerAttribute("导出", false)]
        Export
    }
}
