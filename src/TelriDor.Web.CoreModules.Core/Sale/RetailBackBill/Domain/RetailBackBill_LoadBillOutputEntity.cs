/*
 * Describes a retail back bill header as returned on load, extending SaleModules_IndexBaseModel.
 * It mirrors many RetailBackBillEntity fields but adds KInFullName and KOutFullName beside their
 * IDs. It holds Details as RetailBackBillOutputDetailEntity items and stores IfAudit as a plain
 * int. All members are plain properties, and the lists stay null until assigned.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models.Bill.SaleModules;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain
{
	public class RetailBackBill_LoadBillOutputEntity : SaleModules_IndexBaseModel
	{
		public List<ATypeDetailEntity> MultAType { get; set; }

		public int VipId { get; set; }

		public int KInID { get; set; }

		/// <summary>
		/// KInFullName and KOutFullName pair names with KInID and KOutID. RetailBackBillEntity has
		/// no such fields, so they must be filled separately.
		/// </summary>
		public string KInFullName { get; set; }

		public int KOutID { get; set; }

		public string KOutFullName { get; set; }

		public int Poster { get; set; }

		public string PosterName { get; set; }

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

		public string RedReason { get; set; }

		public bool Draft { get; set; }

		/// <summary>
		/// An int here but an IfAuditStatus enum in RetailBackBillEntity, so copying between them
		/// needs a cast.
		/// </summary>
		public int IfAudit { get; set; }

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

		public List<RetailBackBillOutputDetailEntity> Details { get; set; }

		public int CheckIndex { get; set; }

		/// <summary>
		/// Same -999 default as RetailBackBillEntity.ImportType. Copying an untouched value between
		/// the two classes therefore keeps the marker unchanged.
		/// </summary>
		public int ImportType { get; set; } = -999;


	}
}
