/*
 * Carries one line of a goods exchange bill on its way to being saved.
 * BuyGoodsExchange_SaveBillInput holds two lists of this same class, DetailsIn and DetailsOut. The
 * class attribute names BuyGoodsExchange_SaveBillEntityDetail as its mapping target. The class has
 * only auto-properties and no logic, so every rule on these values is applied wherever they are
 * read. Most amounts and ids are nullable, so a field the caller leaves out stays null instead of
 * becoming zero; the plain int, long and bool fields fall back to 0 or false.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain;
using System;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos
{
    /// <summary>
    /// The one-element Type array lists BuyGoodsExchange_SaveBillEntityDetail as the only type this
    /// line is mapped to.
    /// </summary>
    [Galbenia.AutoMappers.CreateMapToAttribute(new Type[1]
    {
    typeof (BuyGoodsExchange_SaveBillEntityDetail)
    })]
    public class BuyGoodsExchangeBillInputDetail
    {
        // This is a plain int, so a line sent without it reads as 0 rather than null.
        public int __RowIndex { get; set; }

        public long BillNumberId { get; set; }

        // The dates here (BillDate, ProduceDate, ValidDate) are held as strings, and nothing in
        // this class parses them, so any text, including a malformed date, is stored as given.
        public string BillDate { get; set; }

        // The same class serves both the in and out lists, and this nullable flag sits on each
        // line; nothing here ties its value to the list that holds the line.
        public int? InOrOut { get; set; }

        public int? PID { get; set; }

        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public bool IsService { get; set; }

        public string Remarks { get; set; }

        public int RedWord { get; set; }

        public int TeamNo { get; set; }

        public int ID { get; set; }

        // Both InputCostPrice and its bool companion IsInputCostPrice are plain properties, so
        // this class does not keep them consistent: a price can be set while the flag is false.
        public Decimal? InputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public Decimal? GoodsCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        // Quantities and totals come in pairs with an N-prefixed twin
        // (IniCompleteTotal/IniNCompleteTotal, Price/NPrice, TaxMoney/NTaxMoney and so on), and
        // this class derives neither member from the other.
        public Decimal? IniCompleteQTY { get; set; }

        public Decimal? IniCompleteTotal { get; set; }

        public Decimal? IniNCompleteTotal { get; set; }

        public Decimal? CompleteQTY { get; set; }

        public Decimal? CompleteTotal { get; set; }

        public Decimal? NCompleteTotal { get; set; }

        public int? KID { get; set; }

        public string KFullName { get; set; }

        public int? SID { get; set; }

        public Decimal? CostPrice { get; set; }

        public int? UID { get; set; }

        public Decimal? Qty { get; set; }

        public Decimal? Price { get; set; }

        public Decimal? NPrice { get; set; }

        public Decimal? Total { get; set; }

        public Decimal? NTotal { get; set; }

        public Decimal? Discount { get; set; }

        public Decimal? DiscountPrice { get; set; }

        public Decimal? NDiscountPrice { get; set; }

        public Decimal? DiscountTotal { get; set; }

        public Decimal? NDiscountTotal { get; set; }

        public Decimal? Tax { get; set; }

        public Decimal? TaxPrice { get; set; }

        public Decimal? NTaxPrice { get; set; }

        public Decimal? TaxTotal { get; set; }

        public Decimal? NTaxTotal { get; set; }

        public Decimal? TaxMoney { get; set; }

        public Decimal? NTaxMoney { get; set; }

        // The M-prefixed members form a separate set alongside Qty and Price, and MUnitRate is
        // just another nullable value; no product of quantity and rate is computed here.
        public int? MUID { get; set; }

        public bool IsBaseUnitID { get; set; }

        public Decimal? MQty { get; set; }

        public Decimal? MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        public Decimal? MPrice { get; set; }

        public Decimal? NMPrice { get; set; }

        public Decimal? MDiscountPrice { get; set; }

        public Decimal? NMDiscountPrice { get; set; }

        public Decimal? MTaxPrice { get; set; }

        public Decimal? NMTaxPrice { get; set; }

        // The Float-prefixed members repeat the unit idea with their own id, rate, message, name
        // and quantity, each independently nullable.
        public int? FloatUID { get; set; }

        public Decimal? FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public string FloatUnit { get; set; }

        public Decimal? FloatQty { get; set; }

        public int? CargoID { get; set; }

        public string CargoFullName { get; set; }

        public int? ItemID { get; set; }

        public Decimal? InvoiceQty { get; set; }

        public Decimal? InvoiceFloatQty { get; set; }

        public Decimal? InvoiceMoney { get; set; }

        public Decimal? NInvoiceMoney { get; set; }

        public bool IsGift { get; set; }

        // These three references to an earlier bill are non-nullable, so a line with no earlier
        // bill carries 0 in each.
        public long OldBillNumberID { get; set; }

        public int OldBillID { get; set; }

        public int OldBillType { get; set; }

        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        public bool IsIni { get; set; }

        public string PriceSource { get; set; }

        public string Serial { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        // A non-nullable int, so it reads as 0 when the caller omits it.
        public int PBUsercodeID { get; set; }
    }
}
