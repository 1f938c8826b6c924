/*
 * Describes one bill line in output form, extending SaleModules_DetailsBaseModel with cost, batch,
 * completion, invoice, source-bill and serial fields; SaleGoodsExchangeBillOutputEntity holds two
 * lists of it.
 */
using TelriDor.Web.Models.Bill.SaleModules;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain
{
    public class SaleGoodsExchangeBillOutputDetailEntity : SaleModules_DetailsBaseModel
    {
        public string EFullName { get; set; }
        public string customercode { get; set; }
        /// <summary>
        /// Non-nullable here, unlike the decimal? CostPrice on SaleGoodsExchangeBillDetailEntity,
        /// so a null input cost has no direct counterpart.
        /// </summary>
        public decimal CostPrice { get; set; }
        public decimal InputCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal GoodsCostPrice { get; set; }
        public bool IsInputCostPrice { get; set; }
        public decimal IniCompleteQTY { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal CompleteQTY { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public int SID { get; set; }
        public decimal InvoiceQty { get; set; }
        public decimal InvoiceMoney { get; set; }
        public decimal NInvoiceMoney { get; set; }
        public bool IsGift { get; set; }
        public decimal ReferCostPrice { get; set; }
        public string PriceStyle { get; set; }
        public int OldBillID { get; set; }
        public int OldBillNumberID { get; set; }
        public int OldBillType { get; set; }
        public int EID { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// A string here against an int on the input detail line.
        /// </summary>
        public string RedWord { get; set; }
        public string Serial { get; set; }
        /// <summary>
        /// Serial, HasSerial and IfSerial are three unrelated properties as far as this class goes;
        /// none is computed from another.
        /// </summary>
        public string HasSerial { get; set; }
        public int IfSerial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public bool IfUseGoodsNum { get; set; }

    }
}
