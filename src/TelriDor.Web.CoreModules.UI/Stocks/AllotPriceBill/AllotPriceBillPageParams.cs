/*
 * Declares a bill page parameter type with no members beyond BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Stocks.AllotPriceBill
{
    public class AllotPriceBillPageParams : BillPageBaseParams
    {
    }
}
