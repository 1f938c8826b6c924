/*
 * Page for the purchase invoice inquiry; its setup does nothing beyond the base Page
 * initialization.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.PurchaseInvoiceInquiry
{
    public class PurchaseInvoiceInquiry : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
