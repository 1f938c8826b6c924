/*
 * Key of one bill in a batch audit request; BillCode starts as an empty string, not null.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice
{
    public class InvoiceAuditBill : IBillIndexEntity
    {
        public InvoiceAuditBill()
        {
        }
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public string BillCode { get; set; } = "";
    }
}
