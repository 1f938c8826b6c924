/*
 * Row of an item-type invoice detail that CreateMapTo pairs with Bill_Invoice_PType_Entity.
 * FromBillNumberID, FromBillType and FromBillID name the source bill, and the row holds the
 * invoiced quantity, unit, unit rate, prices and amounts.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice
{
    [CreateMapToAttribute(typeof(Bill_Invoice_PType_Entity))]
    public class Bill_InvoiceWithPtypeDetails : IBillDetailsIDAgreeOn
    {
        //列表的显示 暂时显示
        [MapTo("ShowOrder")]
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public int ID { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public long FromBillID { get; set; }
        public int PID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public decimal? InvoiceMQty { get; set; }
        /// <summary>
        /// MUID and MUnitRate are not nullable, so an unset unit and unit rate both read 0, unlike
        /// the nullable price and amount fields beside them.
        /// </summary>
        public int MUID { get; set; }
        public decimal MUnitRate { get; set; }
        public decimal? InvoiceMPrice { get; set; }
        public decimal? NInvoiceMPrice { get; set; }
        public decimal? InvoiceMoney { get; set; }
        public decimal? NInvoiceMoney { get; set; }
        public string Remarks { get; set; }
        public decimal? Rate { get; set; }

        public int ImportType { get; set; } = -999;
    }
}
