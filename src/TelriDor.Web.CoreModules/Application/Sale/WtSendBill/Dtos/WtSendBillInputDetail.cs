/*
 * Holds one line of the bill. The service reads only a few fields and maps the rest onto
 * WtSendBillEntityDetail unchanged. Qty, TaxTotal, NTaxTotal, DiscountTotal, NDiscountTotal,
 * TaxMoney and NTaxMoney are summed into the header with null counted as zero, and IsService
 * decides which discount bucket a row joins. Nothing here checks or computes any relation between
 * quantities, prices and totals.
 */
using TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Domain;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Sale.WtSendBill.Dtos
{
    /// <summary>
    /// Mapped through the auto attribute map that the service registers for this type alongside the
    /// header's map.
    /// </summary>
    [CreateMapTo(typeof(WtSendBillEntityDetail))]
    public class WtSendBillInputDetail
    {
        public int __RowIndex { get; set; }
         
        public long BillNumberId { get; set; }
        
        public BillType BillType { get; set; }
        
        public int? PID { get; set; }
        
        public int CostingMethod { get; set; }
        
        public string UserCode { get; set; }
        
        /// <summary>
        /// Only the first row's name is used, and only in the comment built when the header comment
        /// is empty and auto-resume is on.
        /// </summary>
        public string FullName { get; set; }
        
        /// <summary>
        /// True sends this row's DiscountTotal and NDiscountTotal into ServiceDiscountMoney and
        /// NServiceDiscountMoney; false sends them to DiscountMoney and NDiscountMoney.
        /// </summary>
        public bool IsService { get; set; }
        
        public decimal? CostPrice { get; set; }
        
        public string Remarks { get; set; }
        
        public long? OrderBillNumberID { get; set; }
        
        public int? OrderBillID { get; set; }
        
        public int? OrderBillType { get; set; }
        
        public int? ID { get; set; }
        
        public int? TeamNo { get; set; }
        
        public decimal? InputCostPrice { get; set; }
        
        public int GoodsCostOrder { get; set; }
        
        public int OldBillID { get; set; }
        
        public long OldBillNumberID { get; set; }
        
        public int OldBillType { get; set; }
        
        public decimal? BackQty { get; set; }
        
        public decimal? IniCompleteQTY { get; set; }
        
        public decimal? IniCompleteTotal { get; set; }
        
        public decimal? IniNCompleteTotal { get; set; }
        
        public decimal? CompleteQTY { get; set; }
        
        public decimal? CompleteTotal { get; set; }
        
        public decimal? NCompleteTotal { get; set; }
        
        public string GoodsNumber { get; set; }
        
        public string ProduceDate { get; set; }
        
        public string ValidDate { get; set; }
        
        public decimal? GoodsCostPrice { get; set; }
        
        public decimal? GoodsCostTotal { get; set; }
        
        public bool IsInputCostPrice { get; set; }
        
        public decimal? BQTY { get; set; }
        
        public int? KID { get; set; }
        
        public string KFullName { get; set; }
        
        public int? SID { get; set; }
        
        public int? UID { get; set; }
        
        /// <summary>
        /// Added to the header TotalQty, while a row with null Qty adds nothing. For example, rows
        /// of 3, null and 2.5 give a TotalQty of 5.5.
        /// </summary>
        public decimal? Qty { get; set; }
        
        public decimal? Price { get; set; }
        
        public decimal? NPrice { get; set; }
        
        /// <summary>
        /// Total and NTotal are not summed by the service; the header money totals come from
        /// TaxTotal and NTaxTotal instead.
        /// </summary>
        public decimal? Total { get; set; }
        
        public decimal? NTotal { get; set; }
        
        public decimal? Discount { get; set; }
        
        public decimal? DiscountPrice { get; set; }
        
        public decimal? NDiscountPrice { get; set; }
        
        /// <summary>
        /// For example, a non-service row with 10 and a service row with 4 give DiscountMoney 10
        /// and ServiceDiscountMoney 4.
        /// </summary>
        public decimal? DiscountTotal { get; set; }
        
        public decimal? NDiscountTotal { get; set; }
        
        public decimal? Tax { get; set; }
        
        public decimal? TaxPrice { get; set; }
        
        public decimal? NTaxPrice { get; set; }
        
        /// <summary>
        /// Summed into the header TotalMoney, while NTaxTotal goes into NTotalMoney. Unprefixed and
        /// N-prefixed values are never added together.
        /// </summary>
        public decimal? TaxTotal { get; set; }
        
        public decimal? NTaxTotal { get; set; }
        
        /// <summary>
        /// TaxMoney and NTaxMoney are summed into the header fields of the same names.
        /// </summary>
        public decimal? TaxMoney { get; set; }
        
        public decimal? NTaxMoney { get; set; }
        
        public int? MUID { get; set; }
        
        public bool IsBaseUnitID { get; set; }
        
        public decimal? MQty { get; set; }
        
        public decimal? MUnitRate { get; set; }
        
        public string MUnitMsg { get; set; }
        
        public decimal? MPrice { get; set; }
        
        public decimal? NMPrice { get; set; }
        
        public decimal? MDiscountPrice { get; set; }
        
        public decimal? NMDiscountPrice { get; set; }
        
        public decimal? MTaxPrice { get; set; }
        
        public decimal? NMTaxPrice { get; set; }

        public int FloatUID { get; set; }
         
        public decimal? FloatUnitRate { get; set; }
         
        public string FloatUnitMsg { get; set; }
         
        public string FloatUnit { get; set; }
         
        public decimal? FloatQty { get; set; }
         
        public int? CargoID { get; set; }
         
        public string CargoFullName { get; set; }
         
        public int? ItemID { get; set; }
         
        public decimal? InvoiceQty { get; set; }
         
        public decimal? InvoiceMoney { get; set; }
         
        public decimal? NInvoiceMoney { get; set; }
         
        public decimal? ReferCostPrice { get; set; }
         
        public int PriceStyle { get; set; }
         
        public int ShowOrder { get; set; }
         
        public decimal? SentQty { get; set; }
         
        public decimal? PickedQty { get; set; }
         
        public decimal? InflowQty { get; set; }
         
        public decimal? InFactQty { get; set; }
         
        public decimal? OutFactQty { get; set; }
         
        /// <summary>
        /// Row-level Draft, IsIni and RedWord are mapped as sent, because the service does not copy
        /// them from the header.
        /// </summary>
        public bool Draft { get; set; }
         
        public bool IsIni { get; set; }
         
        public int RedWord { get; set; }
         
        public string PriceSource { get; set; }
         
        public string Serial { get; set; }
         
        public string Remarks1 { get; set; }
         
        public string Remarks2 { get; set; }
    }
}
