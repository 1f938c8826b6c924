namespace TelriDor.Web.CoreModules.UI.Sale.PriceResponseBill
{
    /// <summary>
    /// 报价单权限项
    /// </summary>
    public enum PriceResponseBillPagePowerItem
    {
        /// <summary>
        /// 查看权限
        /// </summary>
        [TelriDor.Web.Core.Operator.Power.PowerAttribute("报价单查看权限")]
        SeePage,

        /// <summary>
        /// 录入
        /// </summary>
        [TelriDor.Web.Core.Operator.Power.PowerAttribute("报价单录入")]
        SaveDraft,

        /// <summary>
        /// 修改
        /// </summary>
        [TelriDor.Web.Core.Operator.Power.PowerAttribute("报价单修改")]
        Modify,

        /// <summary>
        /// 删除
        /// </summary>
        [TelriDor.Web.Core.Operator.Power.PowerAttribute("报价单删除")]
        Delete,

        /// <summary>
        /// 打印
        /// </summary>
        [TelriDor.Web.Core.Operator.Power.PowerAttribute("打印")]
        Print,
        /// <summary>
        /// 导出
        /// </summary>
        [TelriDor.Web.Core.Operator.Power.PowerAttribute("导出")]
        Export,
    }
}
