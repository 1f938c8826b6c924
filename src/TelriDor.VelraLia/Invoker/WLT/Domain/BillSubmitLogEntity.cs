/*
 * Carries one bill-submission log record as plain settable properties, with no validation or
 * logic.
 */
namespace TelriDor.VelraLia.Invoker.WLT.Domain
{
	public class BillSubmitLogEntity
	{
		public int LoginID { get; set; }
		public string AppBillID { get; set; }
		public string BillType { get; set; }
		public string BillCode { get; set; }
		/// <summary>
		/// Dates stay strings here, so their format is whatever the caller sets.
		/// </summary>
		public string BillDate { get; set; }

		/// <summary>
		/// 提交来源，0未提交，1手机，2第三方，3云服务，4桌面版
		/// </summary>
		public int SubmitBillStatus { get; set; }
		public string CreateTime { get; set; }
		public string Comment { get; set; }
	}
}
