/*
 * Holds the header of a retail back bill: its number, date, code and type, and the integer IDs of
 * related records. It also holds money totals, audit and posting details, and lists for detail
 * lines, MultAType entries and user-defined detail. The class only stores values. Its lists have
 * no initialiser, so they stay null until assigned, and the non-nullable DateTime fields read as
 * DateTime.MinValue when never set.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain
{
	public class RetailBackBillEntity
	{
		public long BillNumberId { get; set; }

		/// <summary>
		/// BillDate is a string, while CreateDate, LastUpdateTime, CheckTime and Posttime are
		/// DateTime. Moving values between them requires parsing or formatting.
		/// </summary>
		public string BillDate { get; set; }

		public string BillCode { get; set; }

		public BillType BillType { get; set; }

		public bool IfMulAccount { get; set; }

		/// <summary>
		/// Null until assigned, as Details and UserDefineDetail are too. Code that iterates any of
		/// them without setting it first meets a null list, not an empty one.
		/// </summary>
		public List<ATypeDetailEntity> MultAType { get; set; }

		public int AID { get; set; }

		public int BID { get; set; }

		public int DealBID { get; set; }

		public int EID { get; set; }

		public int KInID { get; set; }

		public int KOutID { get; set; }

		public int DID { get; set; }

		public int SID { get; set; }

		public int CID { get; set; }

		public decimal Rate { get; set; }

		public int Maker { get; set; }

		public int Reviser { get; set; }

		public int Poster { get; set; }

		public string ReviserName { get; set; }

		public string PosterName { get; set; }

		public DateTime CreateDate { get; set; }

		public DateTime LastUpdateTime { get; set; }

		public DateTime CheckTime { get; set; }

		public DateTime Posttime { get; set; }

		public decimal TotalMoney { get; set; }

		public decimal NTotalMoney { get; set; }

		public decimal DiscountMoney { get; set; }

		public decimal NDiscountMoney { get; set; }

		public decimal ServiceDiscountMoney { get; set; }

		public decimal NServiceDiscountMoney { get; set; }

		public decimal TaxMoney { get; set; }

		public decimal NTaxMoney { get; set; }

		public decimal TotalInMoney { get; set; }

		public decimal NTotalInMoney { get; set; }

		public decimal NChange { get; set; }

		public decimal Change { get; set; }

		public decimal PreferenceMoney { get; set; }

		public decimal NPreferenceMoney { get; set; }

		public decimal TotalQty { get; set; }

		public decimal Discount { get; set; }

		public decimal Tax { get; set; }

		public int Period { get; set; }

		public string Explain { get; set; }

		public string Comment { get; set; }

		public string RedReason { get; set; }

		public bool Draft { get; set; }

		/// <summary>
		/// Typed as the IfAuditStatus enum here, but RetailBackBill_LoadBillOutputEntity stores
		/// IfAudit as int. Copying between the two classes needs a cast.
		/// </summary>
		public IfAuditStatus IfAudit { get; set; }

		public int RedWord { get; set; }

		public int PrePriceNum { get; set; }

		public int IsInvoiceRefer { get; set; }

		public decimal InvoiceMoney { get; set; }

		public decimal NInvoiceMoney { get; set; }

		public bool IsFromPos { get; set; }

		public int ATID { get; set; }

		public int ARAPACID { get; set; }

		public int WriteOff { get; set; }

		public DateTime WriteOffDate { get; set; }

		public List<RetailBackBillDetailEntity> Details { get; set; }

		public int CheckIndex { get; set; }

		public int VipId { get; set; }

		public UserDefineBillIndexEntity UserDefineIndex { get; set; }

		public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

		public bool SkipCostPrice { get; set; }

		public string FileIDList { get; set; }

		/// <summary>
		/// Starts at -999 rather than 0, so an entity whose ImportType was never set can be told
		/// apart from one set to 0.
		/// </summary>
		public int ImportType { get; set; } = -999;


	}
}
