/*
 * Defines what an other-in bill looks like when returned. It is one partial class declared in
 * several pieces in this file. Together they add warehouse, totals, period, red-word, write-off
 * and revision fields on top of OtherBill_IndexBaseModel, plus lists of multi-account rows, detail
 * rows and user-defined data. OtherInBillDetailOutputEntity describes each detail row.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models.Bill.OtherBills;
using TelriDor.Web.Models.Bill.OtherInOutBills;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;


namespace TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain
{
	#region Properties

	#region Output

	[CreateMapFrom(typeof(OtherInBillOutputEntity))]
	[EntityClass(LowerCaseKey = true)]
	public partial class OtherInBillOutputEntity : OtherBill_IndexBaseModel
	{
		public Int32 KInID { get; set; }
		public string KInFullName { get; set; }
		public Int32 KOutID { get; set; }
		public string KOutFullName { get; set; }
		public System.Decimal TotalMoney { get; set; }
		public System.Decimal TotalQty { get; set; }
		public System.Int32 Period { get; set; }
		public System.String RedReason { get; set; }
		public System.Int32 IfAudit { get; set; }
		public Int32 RedWord { get; set; }
		public Int32 ATID { get; set; }
		public Int32 ARAPACID { get; set; }
		public Int32 WriteOff { get; set; }
		/// <summary>
		/// Not nullable, so an unset write-off date reads as DateTime.MinValue and not as null.
		/// </summary>
		public System.DateTime WriteOffDate { get; set; }
		public Int32 IsRevisedAfterChecked { get; set; }
		public Int32 IsAppended { get; set; }
		public System.DateTime BillTime { get; set; }


		/// <summary>
		/// Starts at -999 unless it is assigned, the same default as the input entity's ImportType.
		/// </summary>
		public int ImportType { get; set; } = -999;

	}

	#endregion

	#region MultAType

	#region Output

	public partial class OtherInBillOutputEntity
	{
		/// <summary>
		/// Like the other list properties of this class, it is null until something assigns it,
		/// because no initializer is given.
		/// </summary>
		public List<ATypeDetailEntity> MultAType { get; set; }
	}

	#endregion

	#endregion

	#region Details

	#region Output

	public partial class OtherInBillOutputEntity
	{
		/// <summary>
		/// Each element is one detail row of the bill, typed by the class below and not by the
		/// input detail entity.
		/// </summary>
		public List<OtherInBillDetailOutputEntity> Details { get; set; }
	}

	public class OtherInBillDetailOutputEntity : OtherBill_DetailsBaseModel
	{
		public decimal InputCostPrice { get; set; }
		public int GoodsCostOrder { get; set; }
		public string GoodsNumber { get; set; }
		/// <summary>
		/// Produce and valid dates are carried as strings, so their format is whatever the code
		/// filling them writes.
		/// </summary>
		public System.String ProduceDate { get; set; }
		public System.String ValidDate { get; set; }
		public decimal GoodsCostPrice { get; set; }
		public System.Boolean IsInputCostPrice { get; set; }
		/// <summary>
		/// A Byte on each row, while the header's RedWord is an Int32.
		/// </summary>
		public System.Byte RedWord { get; set; }
		public System.String Serial { get; set; }
		/// <summary>
		/// IfSerial and SerialLength are plain ints, separate from the Serial text itself.
		/// </summary>
		public int IfSerial { get; set; }
		public int SerialLength { get; set; }
		public System.String Remarks1 { get; set; }
		public System.String Remarks2 { get; set; }
		public bool IfUseGoodsNum { get; set; }
	}

	#endregion

	#endregion

	#region UserDefineIndex

	#region Output

	public partial class OtherInBillOutputEntity
	{
		/// <summary>
		/// One user-defined index record per bill, while UserDefineDetail holds a list.
		/// </summary>
		public UserDefineBillIndexEntity UserDefineIndex { get; set; }
	}

	#endregion

	#endregion

	#region UserDefineDetail

	#region Output

	public partial class OtherInBillOutputEntity
	{
		public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
	}

	#endregion

	#endregion

	#endregion
}
