/*
 * Page parameters for the price-adjustment page; adds nothing to BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Expense.AdPriceBill
{
    public class AdPriceBillPageParams : BillPageBaseParams
    {
    }
}
