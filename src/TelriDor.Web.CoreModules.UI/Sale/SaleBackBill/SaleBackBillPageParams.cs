/*
 * Parameters for the sale-back bill page; adds nothing to the inherited BillPageBaseParams
 * members.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Sale.SaleBackBill
{
    public class SaleBackBillPageParams : BillPageBaseParams
    {
        public SaleBackBillPageParams() { }
    }
}
