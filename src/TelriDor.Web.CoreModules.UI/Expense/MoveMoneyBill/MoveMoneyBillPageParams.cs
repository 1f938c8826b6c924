using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Expense.MoveMoneyBill
{
    /// <summary>
    /// 转款单页面参数
    /// </summary>
    public class MoveMoneyBillPageParams : BillPageBaseParams
    {
    }
}
