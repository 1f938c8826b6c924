using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Expense.CashExpenseBill
{
    /// <summary>
    /// 现金费用单的页面参数
    /// </summary>
    public class CashExpenseBillPageParams : BillPageBaseParams
    {

    }
}
