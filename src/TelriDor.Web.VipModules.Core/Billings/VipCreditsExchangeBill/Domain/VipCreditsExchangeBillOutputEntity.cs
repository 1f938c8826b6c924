/*
 * Two data classes describe an exchange bill of credits for a VIP member as it is handed back to
 * callers: a header and its rows. The header carries ids, dates, audit and posting actors with
 * their display names, the total, and flags such as Draft and RedWord. It owns the row list
 * through Details and any user-defined data through UserDefineIndex and UserDefineDetail. Each row
 * inherits BillBase_DetailsModel and implements the serial, detail-id and ptype interfaces, adding
 * quantity, price, unit, batch and serial fields. Neither class has any logic beyond property
 * initialisers.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.VipModules.Core.Billings.VipCreditsExchangeBill.Domain
{
	/// <summary>
	/// 积分兑换单输出实体
	/// </summary>
	public class VipCreditsExchangeBillOutputEntity
	{
		public Int64 BillNumberId { get; set; }

		/// <summary>
		/// Starts at -999 rather than 0, so an instance whose ImportType was never assigned differs
		/// from one explicitly set to 0.
		/// </summary>
		public int ImportType { get; set; } = -999;

		//单据类型
		public BillType BillType { get; set; }

		public int WithFile { get; set; }

		public int SID { get; set; }

		public int KID { get; set; }

		public string BillDate { get; set; }

		public string BillCode { get; set; }

		public int EID { get; set; }

		public int Maker { get; set; }

		public int DID { get; set; }

		public string Comment { get; set; }

		public string Explain { get; set; }

		public int BID { get; set; }

		public int DealBID { get; set; }

		public int CID { get; set; }

		public decimal Rate { get; set; }

		public int ARAPACID { get; set; }

		public int Atid { get; set; }

		/// <summary>
		/// Not initialised, so it stays null until assigned; readers must allow for null.
		/// </summary>
		public List<ATypeDetailEntity> MultAType { get; set; }

		public int VipId { get; set; }

		public string VipCardNo { get; set; }

		public bool Draft { get; set; }

		public int ModifyAuditBill { get; set; }

		public int CheckIndex { get; set; }

		public string RedReason { get; set; }

		public int WriteOff { get; set; }

		public int Reviser { get; set; }

		public int Poster { get; set; }

		public int RedWord { get; set; }

		/// <summary>
		/// The DateTime properties default to DateTime.MinValue when never assigned, not to null.
		/// </summary>
		public DateTime WriteOffDate { get; set; }

		public DateTime CreateDate { get; set; }

		public DateTime LastUpdateTime { get; set; }

		public DateTime CheckTime { get; set; }

		public DateTime PostTime { get; set; }

		public int IfAudit { get; set; }

		public int Period { get; set; }

		public string SFullName { get; set; }

		public string DealbName { get; set; }

		public string DFullName { get; set; }

		public string BFullName { get; set; }

		public string EFullName { get; set; }

		public string KFullName { get; set; }

		public string FullName { get; set; }

		public string MakerName { get; set; }

		public string ReviserName { get; set; }

		public string PosterName { get; set; }

		public string AuditorName { get; set; }

		public decimal Total { get; set; }

		/// <summary>
		/// Rows of the bill; null until assigned, and the same list object is shared with whoever
		/// set it.
		/// </summary>
		public List<VipCreditsExchangeBillOutputDetailEntity> Details { get; set; }

		public UserDefineBillIndexEntity UserDefineIndex { get; set; }

		public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

		/// <summary>
		/// Nullable but initialised to 9999, so it is null only when a caller assigns null
		/// explicitly.
		/// </summary>
		public int? AlertDay { get; set; } = 9999;
	}

	/// <summary>
	/// 积分兑换单输出明细实体
	/// </summary>
	public class VipCreditsExchangeBillOutputDetailEntity : BillBase_DetailsModel, IBillSerialEntityAgreeOn, IBillDetailsIDAgreeOn<int>, IPtypeEntityAgreeOn_Int, IPtypePropertyAgreeOn
	{
		/// <summary>
		/// KID and KFullName also exist on the header; the row's own values are separate and are
		/// not kept in step with the header's.
		/// </summary>
		public int KID { get; set; }

		public string KFullName { get; set; }

		public int CargoID { get; set; }

		public string CargoFullName { get; set; }

		public string CustomerCode { get; set; }

		public int PID { get; set; }

		public int CostingMethod { get; set; }

		public string UserCode { get; set; }

		public bool IsService { get; set; }

		public decimal Qty { get; set; }

		public decimal MQty { get; set; }

		public decimal Price { get; set; }

		public decimal Total { get; set; }

		public int ItemId { get; set; }

		public int ItemTypeID { get; set; }

		public string ItemName { get; set; }

		public string GoodsNumber { get; set; }

		public string ProduceDate { get; set; }

		public string ValidDate { get; set; }

		public string Remarks { get; set; }

		public int UID { get; set; }

		public string Unit { get; set; }

		public int FloatUID { get; set; }

		public string FloatUnitMsg { get; set; }

		public string FloatUnit { get; set; }

		public decimal FloatQty { get; set; }

		public decimal FloatUnitRate { get; set; }

		public bool IsInputCostPrice { get; set; }

		public decimal InputCostPrice { get; set; }

		public decimal GoodsCostPrice { get; set; }

		public int GoodsCostOrder { get; set; }

		public string Serial { get; set; }

		public int IfSerial { get; set; }

		public int SerialLength { get; set; }

		/// <summary>
		/// RedWord and Draft are repeated per row and are independent of the header's RedWord and
		/// Draft.
		/// </summary>
		public int RedWord { get; set; }

		public string Remarks1 { get; set; }

		public string Remarks2 { get; set; }

		public bool Draft { get; set; }

		public bool IfUseGoodsNum { get; set; }

		public int PBUsercodeID { get; set; }

		public string PBUsercode { get; set; }

		public string PBFullname { get; set; }

		public string PBType { get; set; }

		public string PBStandard { get; set; }

		/// <summary>
		/// Unlike the other string properties, which start as null, FullName starts as an empty
		/// string.
		/// </summary>
		public string FullName { get; set; } = string.Empty;
	}
}
