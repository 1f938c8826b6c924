/*
 * Defines the input shape of an other-in bill. OtherInBillEntity carries the header fields (ids,
 * dates, warehouses, people, totals, draft and audit state), plus lists of multi-account rows,
 * detail rows and user-defined data, and a file id string. OtherInBillDetailEntity holds one row's
 * product, warehouse, batch, cost, quantity, unit, price and serial fields.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain
{
	 #region Properties

	 #region Input

	/// <summary>
	/// Unlike the output entity, this one is standalone rather than derived from a base model, so
	/// every header field it needs is declared here.
	/// </summary>
	public class OtherInBillEntity
	{
		public System.Int64 BillNumberId { get; set; }

		public System.String BillDate { get; set; }

		public System.String BillCode { get; set; }

		/// <summary>
		/// Typed as the BillType enum here, while each detail row stores its BillType as a plain
		/// Int32.
		/// </summary>
		public BillType BillType { get; set; }

		public System.Int32 BID { get; set; }

		public System.Int32 DealBID { get; set; }

		public System.Int32 EID { get; set; }

		/// <summary>
		/// In and out warehouses are non-nullable ints on the header, whereas each detail row's KID
		/// is nullable.
		/// </summary>
		public Int32 KInID { get; set; }

		public System.String KInFullName { get; set; }

		public Int32 KOutID { get; set; }

		public System.String KOutFullName { get; set; }

		public System.Int32 DID { get; set; }

		public System.Int32 SID { get; set; }

		public System.Int32 Maker { get; set; }

		public System.Int32 Reviser { get; set; }

		public System.Int32 Poster { get; set; }

		/// <summary>
		/// These timestamps are non-nullable DateTime values, so any that are unset read as
		/// DateTime.MinValue.
		/// </summary>
		public System.DateTime CreateDate { get; set; }

		public System.DateTime LastUpdateTime { get; set; }

		public System.DateTime CheckTime { get; set; }

		public System.DateTime PostTime { get; set; }

		public decimal TotalMoney { get; set; }

		public System.Decimal TotalQty { get; set; }

		public System.Int32 Period { get; set; }

		public System.String Explain { get; set; }

		public System.String Comment { get; set; }

		public System.String RedReason { get; set; }

		/// <summary>
		/// Only the input carries Draft, and IfAudit here is the IfAuditStatus enum rather than the
		/// Int32 used on the output entity.
		/// </summary>
		public System.Boolean Draft { get; set; }

		public IfAuditStatus IfAudit { get; set; }

		public Int32 RedWord { get; set; }

		public Int32 OtherInOutType { get; set; }

		public Int32 ATID { get; set; }

		public Int32 ARAPACID { get; set; }

		public Int32 WriteOff { get; set; }

		public System.DateTime WriteOffDate { get; set; }

		public Int32 IsRevisedAfterChecked { get; set; }

		public Int32 IsAppended { get; set; }

		public System.DateTime BillTime { get; set; }


		/// <summary>
		/// Starts at -999 unless it is assigned, the same default as on OtherInBillOutputEntity.
		/// </summary>
		public int ImportType { get; set; } = -999;

		public Boolean IfCargo { get; set; }


		#endregion

		#endregion

		#region MultAType
		public List<ATypeDetailEntity> MultAType { get; set; }
		#endregion

		#region Details

		/// <summary>
		/// Null until assigned, so code walking the rows has to handle a missing list as well as an
		/// empty one.
		/// </summary>
		public List<OtherInBillDetailEntity> Details { get; set; }

		#endregion

		#region UserDefineIndex

		public UserDefineBillIndexEntity UserDefineIndex { get; set; }

		#endregion

		#region UserDefineDetail

		public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

		#endregion

		/// <summary>
		/// A single string rather than a list, and this class does not define its format.
		/// </summary>
		public string FileIDList { get; set; }

	}

	#region Details

	/// <summary>
	/// Detail rows carry their own BillNumberID, BillType, SID and Draft fields next to the
	/// header's values.
	/// </summary>
	public class OtherInBillDetailEntity
	{
		/// <summary>
		/// A row position carried with the row, separate from ID and ShowOrder.
		/// </summary>
		public Int32 __RowIndex { get; set; }
		public System.Int64 BillNumberID { get; set; }

		public Int32 BillType { get; set; }

		public Int32 PID { get; set; }

		public Int32 CostingMethod { get; set; }

		public System.String UserCode { get; set; }

		/// <summary>
		/// Nullable, so a row can leave its warehouse unset, which the header's KInID and KOutID
		/// cannot do.
		/// </summary>
		public Nullable<int> KID { get; set; }

		public string KFullName { get; set; }

		public System.String Remarks { get; set; }

		public Int32 ID { get; set; }

		public decimal InputCostPrice { get; set; }

		public int GoodsCostOrder { get; set; }

		public string GoodsNumber { get; set; }

		/// <summary>
		/// Produce and valid dates stay as strings, as they do on the output row.
		/// </summary>
		public System.String ProduceDate { get; set; }

		public System.String ValidDate { get; set; }

		public decimal GoodsCostPrice { get; set; }

		/// <summary>
		/// Stored next to InputCostPrice and GoodsCostPrice, so whether the cost was entered is
		/// recorded apart from the two amounts.
		/// </summary>
		public System.Boolean IsInputCostPrice { get; set; }

		public System.Byte RedWord { get; set; }

		public System.Int32 SID { get; set; }

		public decimal Qty { get; set; }

		public decimal NMPrice { get; set; }

		public decimal Price { get; set; }

		public System.Decimal Total { get; set; }

		public Boolean IsBaseUnitID { get; set; }

		public Int32 UID { get; set; }

		/// <summary>
		/// The row keeps its base unit (UID) and a second unit (MUID) with its own quantity, rate,
		/// message and price, plus a further floating-unit group.
		/// </summary>
		public Int32 MUID { get; set; }

		public decimal MQty { get; set; }

		public Decimal MUnitRate { get; set; }

		public string MUnitMsg { get; set; }

		public decimal MPrice { get; set; }

		public Int32 FloatUID { get; set; }

		public Decimal FloatUnitRate { get; set; }

		public string FloatUnitMsg { get; set; }

		public System.String FloatUnit { get; set; }

		public Decimal FloatQty { get; set; }

		public Int32 CargoID { get; set; }

		public Int32 ItemID { get; set; }

		public Int32 ShowOrder { get; set; }

		public System.Boolean Draft { get; set; }

		public System.Boolean IsIni { get; set; }

		public System.String Serial { get; set; }

		public Int32 IfSerial { get; set; }

		public Int32 SerialLength { get; set; }

		public System.String Remarks1 { get; set; }

		public System.String Remarks2 { get; set; }

		/// <summary>
		/// Starts as an empty string, unlike the other string properties, which stay null until
		/// they are assigned.
		/// </summary>
		public string FullName { get; set; } = string.Empty;
	}

	#endregion
}
