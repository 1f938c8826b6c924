/*
 * Parameter type for the sale bill page; it adds nothing to BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Sale.SaleBill
{
    public class SaleBillPageParams : BillPageBaseParams
    {
        public SaleBillPageParams() : base()
        {

        }
        
    }
}
