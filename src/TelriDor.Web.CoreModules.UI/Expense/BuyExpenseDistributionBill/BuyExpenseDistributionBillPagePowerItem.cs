/*
 * Permission items of the purchase expense distribution page, each labelled by its Power
 * attribute.
 */
using TelriDor.Web.Core.Operator.Power;
namespace TelriDor.Web.CoreModules.UI.Expense.BuyExpenseDistributionBill
{
    public enum BuyExpenseDistributionBillPagePowerItem
    {
        /// <summary>
        /// Member order fixes the values 0 to 8 that the validator compares against.
        /// </summary>
        [Power("采购费用分摊单查看权限")]
        SeePage,
        [Power("采购费用分摊单录入")]
        SaveDraft,
        [Power("采购费用分摊单修改")]
        Modify,
        [Power("采购费用分摊单过账")]
        Pass,
        [Power("采购费用分摊单调阅")]
        Load,
        [Power("采购费用分摊单删除")]
        Delete,
        [Power("打印")]
        Print,
        [Power("导入")]
        Import,
        [Power("导出")]
        Export,

    }
}
