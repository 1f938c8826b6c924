/*
 * Carries one costing detail record as mutable public fields with no behaviour; what each flag and
 * amount means rests on the code that fills and reads it.
 */
namespace TelriDor.Web.BillPublicService.Costing
{
	using System;

	public class BillDetailEntity
	{
		public long ID;
		public int PID;
		public long BillNumberID;
		public int BillType;
		public int CostingMethod;
		public int KID;
		public bool InOrOut;
		public decimal IniQty;
		public decimal Qty;
		public decimal CostPrice;
		public decimal CostTotal;
		public decimal Price;
		public decimal Total;
		public decimal DiscountPrice;
		public decimal DiscountTotal;
		public int PacketDiff;
		public long OldBillNumberID; //原始单号
		public long OldBillID; //原始单据
		public int OldBillType; //原始单类
		/// <summary>
		/// Unset DateTime fields stay DateTime.MinValue and unset numbers stay zero, so a missing
		/// value looks like a real zero.
		/// </summary>
		public DateTime BillTime;
		public DateTime PostTime;
		public long MoveBillNumberID;
		public long MoveBillID;
		public int MoveBillType;
		public decimal MoveBjPrice;
		public decimal MoveBjTotal;
		/// <summary>
		/// The only property here; serializers that skip fields by default, such as
		/// System.Text.Json, would write this member alone.
		/// </summary>
		public string CostPriceSource { get; set; }
		public bool IsAllot;
		public int AllotStock;
		public int NeedCompute;
		public int IsWorkShop;
		public int IsSubcontract;
		public int WID;
		public int DealBID;
		public int IsProduct;
		public int RelativeProductRowID;
		public decimal TotalFee;
		public int AllowNegativeStock;
		public decimal ShareFee;
		public decimal OtherFee;
		public decimal ShareRate;
		public int IsCostSet;
		public decimal InputCostPrice;
		public int IsNormalCost;
		public string CostSetType;
		public int AdjustType;
		public int ReceiveCount;
	}
}
