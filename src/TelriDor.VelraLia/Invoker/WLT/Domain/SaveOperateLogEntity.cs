/*
 * Carries one operation-log record as plain settable properties: operation type, operator and the
 * affected bill's fields, with no logic.
 */
namespace TelriDor.VelraLia.Invoker.WLT.Domain
{
	public class SaveOperateLogEntity
	{
		/// <summary>
		/// 操作类型、1=新增、2=修改、3=审核单据、4=删除
		/// </summary>
		public string OperateType { get; set; }
		/// <summary>
		/// 操作人
		/// </summary>
		public string OperateEID { get; set; }

		#region 单据信息
		public string BillnumberID { get; set; }
		/// <summary>
		/// Unlike the submit log's string BillType, this one is an int, so copying between them
		/// needs conversion.
		/// </summary>
		public int BillType { get; set; }
		public string BillCode { get; set; }
		public string BillDate { get; set; }
		public string Draft { get; set; }
		public string RedWord { get; set; }
		public string BID { get; set; }
		public string DealBID { get; set; }
		public string EID { get; set; }
		public string DID { get; set; }
		public string NTotalMoney { get; set; }
		#endregion
	}
}
