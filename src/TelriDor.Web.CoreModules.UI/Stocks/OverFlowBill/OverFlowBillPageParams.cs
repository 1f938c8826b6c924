/*
 * Overflow bill page parameters, unchanged from the inherited bill page parameters.
 */
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Stocks.OverFlowBill
{

    public class OverFlowBillPageParams : BillPageBaseParams
    {
    }
}
