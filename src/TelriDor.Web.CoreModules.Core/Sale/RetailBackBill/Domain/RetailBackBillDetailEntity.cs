/*
 * Holds one detail line of a retail back bill as settable properties with no behaviour. These
 * cover product, unit and quantity fields, and price and total figures at the discount and tax
 * stages. There are also invoice amounts, references to an earlier bill, promotion data and
 * free-text remarks. Nothing here computes or checks the values, so any agreement between a price,
 * a quantity and a total depends on the code that fills the object.
 */
namespace TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain
{
	public class RetailBackBillDetailEntity
	{
		public int PBUsercodeID { get; set; }

		public int __RowIndex { get; set; }

		public long BillNumberID { get; set; }

		public string Remarks { get; set; }

		public int PID { get; set; }

		public int CostingMethod { get; set; }

		public string UserCode { get; set; }

		public int TeamNo { get; set; }

		public int ID { get; set; }

		public bool IsInputCostPrice { get; set; }

		public decimal InputCostPrice { get; set; }

		public int GoodsCostOrder { get; set; }

		public string GoodsNumber { get; set; }

		/// <summary>
		/// ProduceDate and ValidDate are raw strings. No date format is enforced here, and any
		/// parsing or comparison happens in whatever code reads them.
		/// </summary>
		public string ProduceDate { get; set; }

		public string ValidDate { get; set; }

		public decimal GoodsCostPrice { get; set; }

		public decimal GoodsCostTotal { get; set; }

		public decimal CostPrice { get; set; }

		public int SID { get; set; }

		/// <summary>
		/// Qty and the other quantity fields are decimal, so fractional quantities such as 1.5 are
		/// kept exactly.
		/// </summary>
		public decimal Qty { get; set; }

		public int UID { get; set; }

		public decimal Price { get; set; }

		public decimal NPrice { get; set; }

		public decimal Total { get; set; }

		public decimal NTotal { get; set; }

		public decimal Discount { get; set; }

		public decimal DiscountPrice { get; set; }

		public decimal NDiscountPrice { get; set; }

		public decimal DiscountTotal { get; set; }

		public decimal NDiscountTotal { get; set; }

		public decimal Tax { get; set; }

		public decimal TaxPrice { get; set; }

		public decimal NTaxPrice { get; set; }

		public decimal TaxTotal { get; set; }

		public decimal NTaxTotal { get; set; }

		public decimal TaxMoney { get; set; }

		public decimal NTaxMoney { get; set; }

		public int MUID { get; set; }

		public bool IsBaseUnitID { get; set; }

		public decimal MQty { get; set; }

		public decimal MUnitRate { get; set; }

		public string MUnitMsg { get; set; }

		public decimal MPrice { get; set; }

		public decimal NMPrice { get; set; }

		public decimal MDiscountPrice { get; set; }

		public decimal NMDiscountPrice { get; set; }

		public decimal MTaxPrice { get; set; }

		public decimal NMTaxPrice { get; set; }

		/// <summary>
		/// Starts as an empty string, unlike most string properties here, which start as null. Code
		/// that concatenates or compares an unset FullName therefore gets "" and needs no null
		/// check.
		/// </summary>
		public string FullName { get; set; } = string.Empty;


		public int FloatUID { get; set; }

		public decimal FloatUnitRate { get; set; }

		public string FloatUnitMsg { get; set; }

		public string FloatUnit { get; set; }

		public decimal FloatQty { get; set; }

		public int CargoID { get; set; }

		public int ItemID { get; set; }

		public decimal InvoiceQty { get; set; }

		public decimal InvoiceFloatQty { get; set; }

		public decimal InvoiceMoney { get; set; }

		public decimal NInvoiceMoney { get; set; }

		/// <summary>
		/// A non-nullable bool, so a line built without setting it reads as not a gift.
		/// </summary>
		public bool IsGift { get; set; }

		/// <summary>
		/// OldBillID, OldBillNumberId and OldBillType are non-nullable ints. An unset reference
		/// therefore reads as 0 and looks the same as one explicitly set to 0.
		/// </summary>
		public int OldBillID { get; set; }

		public int OldBillNumberId { get; set; }

		public int OldBillType { get; set; }

		public int PosID { get; set; }

		public decimal ReferCostPrice { get; set; }

		public int PriceStyle { get; set; }

		public string PromotionIDs { get; set; }

		public bool IfPromotion { get; set; }

		public string PriceSource { get; set; }

		public string Serial { get; set; }

		public int ShowOrder { get; set; }

		public bool Draft { get; set; }

		public int RedWord { get; set; }

		public int KID { get; set; }

		public int EID { get; set; }

		public bool IsService { get; set; }

		public string Remarks1 { get; set; }


		public string Remarks2 { get; set; }


		/// <summary>
		/// Also defaults to an empty string, so an unset CostPriceSource reads as "" and not null.
		/// </summary>
		public string CostPriceSource { get; set; } = string.Empty;

	}
}
