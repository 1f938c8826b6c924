/*
 * Carries the other-in bill page's parameters, including the BillNumberId used for visit checks.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Stocks.OtherInBill
{
    public class OtherInBillPageParams : BillPageBaseParams
    {
        public OtherInBillPageParams()
        {
        }
    }
}
