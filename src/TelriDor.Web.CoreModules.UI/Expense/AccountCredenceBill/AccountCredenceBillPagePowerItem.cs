/*
 * Lists the nine permission points of the business voucher page, each tagged with a Power
 * attribute holding a caption and false.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Expense.AccountCredenceBill
{
    /// <summary>
    /// 业务凭证权限点
    /// </summary>
    public enum AccountCredenceBillPagePowerItem
    {
        [Power("业务凭证查看权限", false)]
        SeePage,

        [Power("业务凭证录入", false)]
        SaveDraft,

        [Power("业务凭证修改", false)]
        Modify,

        /// <summary>
        /// Pass is value 3 and Load is 4, placed between Modify and Delete.
        /// </summary>
        [Power("业务凭证过账", false)]
        Pass,

        [Power("业务凭证调阅", false)]
        Load,

        [Power("业务凭证删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export
    }
}
