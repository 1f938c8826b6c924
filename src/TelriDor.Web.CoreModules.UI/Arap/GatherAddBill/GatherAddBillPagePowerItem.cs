/*
 * Power items of the receivable-increase bill page, each labelled by its Power attribute. It has
 * the same item set and order as the other Arap bill enums that include Pass and Load.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Arap.GatherAddBill
{
    public enum GatherAddBillPagePowerItem
    {
        /// <summary>
        /// 查看权限
        /// </summary>
        [Power("应收款增加单查看权限")]
        SeePage,
        /// <summary>
        /// 录入
        /// </summary>
        [Power("应收款增加单录入")]
        SaveDraft,
        /// <summary>
        /// 修改
        /// </summary>
        [Power("应收款增加单修改")]
        Modify,
        /// <summary>
        /// 过账
        /// </summary>
        [Power("应收款增加单过账")]
        Pass,
        /// <summary>
        /// 调阅
        /// </summary>
        [Power("应收款增加单调阅")]
        Load,
        /// <summary>
        /// 删除
        /// </summary>
        [Power("应收款增加单删除")]
        Delete,
        /// <summary>
        /// The last three items carry generic labels with no bill name.
        /// </summary>
        [Power("打印")]
        Print,
        [Power("导入")]
        Import,
        [Power("导出")]
        Export

    }
}
