/*
 * Row of an invoice's source-bill list that the CreateMapTo attribute pairs with
 * Bill_InvoiceBill_Entity; beside the bill code and source bill, it holds the invoiced amounts, a
 * rate and remarks.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice
{
    [CreateMapToAttribute(typeof(Bill_InvoiceBill_Entity))]
    public class Bill_InvoiceWithBillIndex : IBillDetailsIDAgreeOn

    {
       
        [global::Galbenia.AutoMappers.MapTo("ShowOrder")]
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public string BillCode { get; set; }
        public int ID { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public decimal? NInvoiceMoney { get; set; }
        public decimal? InvoiceMoney { get; set; }
        public string Remarks { get; set; }
        public decimal? Rate { get; set; }

        /// <summary>
        /// Starts at -999 instead of 0, so a row whose ImportType was never set stays
        /// distinguishable from one set to 0.
        /// </summary>
        public int ImportType { get; set; } = -999;


    }
}
