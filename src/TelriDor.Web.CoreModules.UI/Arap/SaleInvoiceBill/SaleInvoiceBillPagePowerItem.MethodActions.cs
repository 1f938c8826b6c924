using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Arap.SaleInvoiceBill
{
    /// <summary>
    /// 当前页面权利枚举
    /// </summary>
    public enum SaleInvoiceBillPagePowerItem : int
    {
        /// <summary>
        /// 查看页面
        /// </summary>
        [MethodAction(InvokerType = null, InvokeMethod = "")]
        SeePage = 0,
        /// <summary>
        /// 保存草稿
        /// </summary>
        [MethodAction(InvokerType = null, InvokeMethod = "")]
        SaveDraft =2,
        /// <summary>
        /// 审核
        /// </summary>
        [MethodAction(InvokerType = null, InvokeMethod = "")]
        Pass =3,
        /// <summary>
        /// 修改
        /// </summary>
        [MethodAction(InvokerType=null,InvokeMethod="")]
        Modify=4,
        /// <summary>
        /// 删除
        /// </summary>
        [MethodAction(InvokerType = null, InvokeMethod = "")]
        Delete =5,
        /// <summary>
        /// 打印
        /// </summary>
        [MethodAction(InvokerType = null, InvokeMethod = "")]
        Print =6,
        /// <summary>
        /// 导出
        /// </summary>
        [MethodAction(InvokerType = null, InvokeMethod = "")]
        Export =7
    }
}
