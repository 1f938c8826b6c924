using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator.Data;

namespace TelriDor.Web.CoreModules.UI.Sale.RetailBill
{
    /// <summary>
    /// Retail bill page parameters; it adds nothing to BillPageBaseParams.
    /// </summary>
    public class RetailBillPageParams : BillPageBaseParams
    {
        public RetailBillPageParams() { }
    }
}
