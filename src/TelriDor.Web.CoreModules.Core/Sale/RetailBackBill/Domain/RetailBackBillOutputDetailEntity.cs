/*
 * Adds the fields a loaded retail back bill line carries beyond SaleModules_DetailsBaseModel.
 * These include cost, invoice, gift, promotion, earlier-bill and remark fields. It is the element
 * type of RetailBackBill_LoadBillOutputEntity.Details. Like the stored detail entity, it holds
 * values only and does no checking.
 */
using TelriDor.Web.Models.Bill.SaleModules;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain
{
	public class RetailBackBillOutputDetailEntity : SaleModules_DetailsBaseModel
	{
		public int TeamNo { get; set; }

		public bool IsInputCostPrice { get; set; }

		public decimal InputCostPrice { get; set; }

		public int GoodsCostOrder { get; set; }

		public string GoodsNumber { get; set; }

		public string ProduceDate { get; set; }

		public string ValidDate { get; set; }

		public decimal GoodsCostPrice { get; set; }

		public decimal GoodsCostTotal { get; set; }

		public decimal CostPrice { get; set; }

		public int SID { get; set; }

		public decimal InvoiceQty { get; set; }

		public decimal InvoiceFloatQty { get; set; }

		public decimal InvoiceMoney { get; set; }

		public decimal NInvoiceMoney { get; set; }

		public bool IsGift { get; set; }

		public int OldBillID { get; set; }

		public int OldBillNumberId { get; set; }

		public int OldBillType { get; set; }

		public int PosID { get; set; }

		public decimal ReferCostPrice { get; set; }

		public int PriceStyle { get; set; }

		public string PromotionIDs { get; set; }

		public bool IfPromotion { get; set; }

		public string Serial { get; set; }

		public bool Draft { get; set; }

		public int RedWord { get; set; }

		public int EID { get; set; }

		/// <summary>
		/// EUserCode and EFullName carry text for the EID entry, which RetailBackBillDetailEntity
		/// does not have. Whatever fills this object must supply them separately.
		/// </summary>
		public string EUserCode { get; set; }

		public string EFullName { get; set; }

		public string Remarks1 { get; set; }

		public string Remarks2 { get; set; }

		/// <summary>
		/// Has no counterpart in RetailBackBillDetailEntity, so mapping from that class leaves it
		/// false.
		/// </summary>
		public bool IfUseGoodsNum { get; set; }


	}
}
