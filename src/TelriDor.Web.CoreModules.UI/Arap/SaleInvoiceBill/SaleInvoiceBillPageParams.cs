/*
 * Adds nothing to BillPageBaseParams, and gives this page its own type for the validator's cast.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Arap.SaleInvoiceBill
{
    public class SaleInvoiceBillPageParams : BillPageBaseParams
    {
    }
}
