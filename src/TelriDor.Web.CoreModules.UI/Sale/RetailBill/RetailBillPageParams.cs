/*
 * Retail bill page parameters, adding nothing beyond the inherited BillPageBaseParams members.
 */
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Sale.RetailBill
{
    public class RetailBillPageParams : BillPageBaseParams
    {
        public RetailBillPageParams() { }
    }
}
