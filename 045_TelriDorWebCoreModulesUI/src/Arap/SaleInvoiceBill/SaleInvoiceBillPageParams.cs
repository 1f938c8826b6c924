using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Application.ArapBill;

namespace TelriDor.Web.CoreModules.UI.Arap.SaleInvoiceBill
{
    public class SaleInvoiceBillPageParams : BillPageBaseParams
    {
    }
}
