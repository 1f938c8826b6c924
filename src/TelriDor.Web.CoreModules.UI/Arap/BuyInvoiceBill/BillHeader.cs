/*
 * Purchase-invoice header that adds the invoice making mode and invoice mode to the shared bill
 * header fields.
 */
using TelriDor.Web.BillPublicService.Common.Dto;

namespace TelriDor.Web.CoreModules.UI.Arap.BuyInvoiceBill
{
    public class BillHeader : BillHeaderDto
    {
        /// <summary>
        /// 发票制作方式
        /// </summary>
        public int MakeOutMode { get; set; }
        /// <summary>
        /// 发票方式
        /// </summary>
        public int InvoiceMode { get; set; }
    }
}
