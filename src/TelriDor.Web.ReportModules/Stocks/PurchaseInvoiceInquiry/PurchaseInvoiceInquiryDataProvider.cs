/*
 * Empty class with no members and no base type.
 */
namespace TelriDor.Web.ReportModules.Stocks.PurchaseInvoiceInquiry
{
    public class PurchaseInvoiceInquiryDataProvider
    {
    }
}
