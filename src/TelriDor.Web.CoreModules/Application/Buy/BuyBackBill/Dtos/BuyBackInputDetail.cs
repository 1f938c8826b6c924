/*
 * Holds one submitted line of a buy-back bill and is the element type of BuyBackBillInput.Details.
 * CreateMapTo names BuyBackBillDetailEntity as its target. A line carries the product and its
 * codes, and quantities and prices in the base unit plus M-prefixed and Float-prefixed unit
 * variants. It also holds plain and N-prefixed variants of prices and totals, cost and invoice
 * figures, and links to an earlier bill through the OldBill fields.
 */
using System;
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos
{
    [CreateMapTo(typeof(BuyBackBillDetailEntity))]
    public class BuyBackInputDetail
    {
        /// <summary>
        /// The line's position as sent by the client; because it is a non-nullable int, it is 0
        /// when the client omits it.
        /// </summary>
        public int __RowIndex { get; set; }
        public Int64  BillNumberID { get; set; }
        /// <summary>
        /// Each line carries its own required date, separate from the header BillDate on
        /// BuyBackBillInput. Required rejects null, empty or whitespace-only text.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string  BillDate { get; set; }
        /// <summary>
        /// Most ids and amounts from here on are nullable, so an omitted value stays null and can
        /// be told apart from an explicit zero. The plain bool and int fields, such as
        /// CostingMethod, IsGift, IfSerial and SerialLength, fall back to false or 0 instead.
        /// </summary>
        public int?  PID { get; set; }
        public int  CostingMethod { get; set; }
        public string  UserCode { get; set; }
        public string  FullName { get; set; }
        public bool  IsService { get; set; }
        public string  Remarks { get; set; }
        public int  TeamNo { get; set; }
        public int?  ID { get; set; }
        /// <summary>
        /// OldBillID, OldBillNumberID and OldBillType are nullable here but plain int and long on
        /// BuyBackBillDetailOutput.
        /// </summary>
        public int?  OldBillID { get; set; }
        public Int64?  OldBillNumberID { get; set; }
        public int?  OldBillType { get; set; }
        public decimal?  InputCostPrice { get; set; }
        public int?  GoodsCostOrder { get; set; }
        /// <summary>
        /// RedWord, ProduceDate and ValidDate are held as text, not as DateTime or numbers, just as
        /// on BuyBackBillDetailOutput.
        /// </summary>
        public string  RedWord { get; set; }
        public string  GoodsNumber { get; set; }
        public string  ProduceDate { get; set; }
        public string  ValidDate { get; set; }
        public decimal?  GoodsCostPrice { get; set; }
        public bool  IsInputCostPrice { get; set; }
        public decimal?  IniCompleteQTY { get; set; }
        public decimal?  IniCompleteTotal { get; set; }
        public decimal?  IniNCompleteTotal { get; set; }
        public decimal?  CompleteQTY { get; set; }
        public decimal?  CompleteTotal { get; set; }
        public decimal?  NCompleteTotal { get; set; }
        public int?  KID { get; set; }
        public string KFullName { get; set; }
        public int?  SID { get; set; }
        public decimal?  CostPrice { get; set; }
        public int?  UID { get; set; }
        public decimal?  Qty { get; set; }
        public decimal?  Price { get; set; }
        public decimal?  NPrice { get; set; }
        public decimal?  Total { get; set; }
        public decimal?  NTotal { get; set; }
        public decimal?  Discount { get; set; }
        public decimal?  DiscountPrice { get; set; }
        public decimal?  NDiscountPrice { get; set; }
        public decimal?  DiscountTotal { get; set; }
        public decimal?  NDiscountTotal { get; set; }
        public decimal?  Tax { get; set; }
        public decimal?  TaxPrice { get; set; }
        public decimal?  NTaxPrice { get; set; }
        public decimal?  TaxTotal { get; set; }
        public decimal?  NTaxTotal { get; set; }
        public decimal?  TaxMoney { get; set; }
        public decimal? NTaxMoney { get; set; }
        public int?  MUID { get; set; }
        public bool  IsBaseUnitID { get; set; }
        public decimal?  MQty { get; set; }
        /// <summary>
        /// MUnitRate and FloatUnitRate sit beside their M and Float quantities and prices. The DTO
        /// holds them as sent and performs no conversion between units.
        /// </summary>
        public decimal?  MUnitRate { get; set; }
        public string  MUnitMsg { get; set; }
        public decimal?  MPrice { get; set; }
        public decimal?  NMPrice { get; set; }
        public decimal?  MDiscountPrice { get; set; }
        public decimal?  NMDiscountPrice { get; set; }
        public decimal?  MTaxPrice { get; set; }
        public decimal?  NMTaxPrice { get; set; }
        public int?  FloatUID { get; set; }
        public decimal?  FloatUnitRate { get; set; }
        public string  FloatUnitMsg { get; set; }
        public string  FloatUnit { get; set; }
        public decimal?  FloatQty { get; set; }
        public int?  CargoID { get; set; }
        public string CargofullName { get; set; }
        public int?  ItemID { get; set; }
        public decimal?  InvoiceQty { get; set; }
        public decimal? InvoiceFloatQty { get; set; }
        public decimal?  InvoiceMoney { get; set; }
        public decimal? NInvoiceMoney { get; set; }
        public bool  IsGift { get; set; }
        public int?  PriceStyle { get; set; }
        public bool  Draft { get; set; }
        public bool  IsIni { get; set; }
        public string  PriceSource { get; set; }
        public int?  ShowOrder { get; set; }
        public int  IfInvoice { get; set; }
        public string  Serial { get; set; }
        public int  IfSerial { get; set; }
        public int  SerialLength { get; set; }
        public int?  Eid { get; set; }
        public string  EFullName { get; set; }
        public string  Remarks1 { get; set; }
        public string  Remarks2 { get; set; }
        /// <summary>
        /// Non-nullable, so a line sent without it binds as 0.
        /// </summary>
        public int  PBUsercodeID { get; set; }
    }
}
