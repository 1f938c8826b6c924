/*
 * Page parameters for the purchase-invoice page, adding nothing to the base bill parameters.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Arap.BuyInvoiceBill
{
    public class BuyInvoiceBillPageParams : BillPageBaseParams
    {
    }
}
