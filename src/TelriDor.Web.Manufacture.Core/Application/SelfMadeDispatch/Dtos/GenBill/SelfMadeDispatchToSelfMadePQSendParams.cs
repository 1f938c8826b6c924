using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.GenBill {
	/// <summary>
	/// 自制加工任派工单到自制加工送检单DTO
	/// </summary>
	public class SelfMadeDispatchToSelfMadePQSendParams {
		/// <summary>
		/// 生成单据的类型
		/// </summary>
		public GenBillType GenBillType { get; set; }
		/// <summary>
		/// 自动审核
		/// </summary>
		public bool IsAutoAudit { get; set; }
		/// <summary>
		/// CollectType is set together with CollectCount, which sets the summary level used when
		/// detail lines are merged into the generated bill.
		/// </summary>
		public CollectType CollectType { get; set; }
		/// <summary>
		/// 厂区
		/// </summary>
		public int EID { get; set; }
		/// <summary>
		/// 厂区
		/// </summary>
		public string EFullName { get; set; }
		/// <summary>
		/// 部门
		/// </summary>
		public int DID { get; set; }
		/// <summary>
		/// 部门
		/// </summary>
		public string DFullName { get; set; }
		/// <summary>
		/// 目标列表页面
		/// </summary>
		public string ShowType { get; set; }
		/// <summary>
		/// 合计层级
		/// </summary>
		public int CollectCount { get; set; }

		/// <summary>
		/// UserId is long here while user keys elsewhere in these carriers, such as Auditor, are
		/// int.
		/// </summary>
		public long UserId { get; set; }
		public string UserName { get; set; }

		/// <summary>
		/// Each detail names a source dispatch line by its BillNumberID and row ID; a null or empty
		/// list gives the generator no lines to work from.
		/// </summary>
		public List<SelfMadeDispatchToSelfMadePQSendDetail> Details { get; set; }
	}
	/// <summary>
	/// 自制加工任派工单到自制加工送检单DTO
	/// </summary>
	public class SelfMadeDispatchToSelfMadePQSendDetail {
		/// <summary>
		/// 源单ID
		/// </summary>
		public long BillNumberID { get; set; }
		/// <summary>
		/// 源单子表ID
		/// </summary>
		public long ID { get; set; }
		/// <summary>
		/// 源单编号
		/// </summary>
		public string BillCode { get; set; }
	}
}
