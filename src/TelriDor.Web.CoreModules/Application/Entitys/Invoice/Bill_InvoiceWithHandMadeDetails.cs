/*
 * Row of a hand-entered invoice detail that CreateMapTo pairs with Bill_Invoice_HandMade_Entity.
 * It carries item, unit, quantity, discount, tax and invoice price and amount fields, most money
 * fields beside an N-prefixed twin. Unlike the bill and item-type rows, it has no FromBillNumberID
 * or FromBillType, so it names no source bill.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice
{
    [CreateMapToAttribute(typeof(Bill_Invoice_HandMade_Entity))]
    public class Bill_InvoiceWithHandMadeDetails : IBillDetailsIDAgreeOn
    {
        //列表的显示 暂时显示
        [MapTo("ShowOrder")]
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public int ID { get; set; }
        public int PID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public decimal? NMDiscountPrice { get; set; }
        public decimal? MDiscountPrice { get; set; }
        public decimal? DiscountTotal { get; set; }
        public decimal? NDiscountTotal { get; set; }
        public decimal? Tax { get; set; }
        public decimal? MTaxPrice { get; set; }
        public decimal? NMTaxPrice { get; set; }
        public decimal? TaxMoney { get; set; }
        public decimal? NTaxMoney { get; set; }
        public decimal? TaxTotal { get; set; }
        public decimal? NTaxTotal { get; set; }
        /// <summary>
        /// Nullable here, whereas the item-type row's MUID is a plain int that defaults to 0.
        /// </summary>
        public int? MUID { get; set; }

        /// <summary>
        /// Quantity and money fields are nullable, so a blank value stays null rather than 0.
        /// </summary>
        public decimal? MQty { get; set; }
        public decimal? InvoiceMPrice { get; set; }
        public decimal? InvoiceNMPrice { get; set; }
        public decimal? InvoiceMoney { get; set; }
        public decimal? NInvoiceMoney { get; set; }
        public string Remarks { get; set; }
        public decimal? Rate { get; set; }

        /// <summary>
        /// Same -999 default as the other invoice detail rows.
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
