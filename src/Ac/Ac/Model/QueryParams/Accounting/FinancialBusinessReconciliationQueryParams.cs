using System;

namespace Ac.Model.QueryParams.Accounting
{
	/// <summary>
	/// 财务业务勾兑表查询条件
	/// </summary>
	[Serializable]
	public class FinancialBusinessReconciliationQueryParams
	{
		/// <summary>
		/// 账套Id
		/// </summary>
		public int Sid { get; set; }

		/// <summary>
		/// 开始时间
		/// </summary>
		public DateTime BillDateStart { get; set; }

		/// <summary>
		/// 结束时间
		/// </summary>
		public DateTime BillDateEnd { get; set; }

		/// <summary>
		/// 核对类型  1快速核对，2精确核对
		/// </summary>
		public int ReconciliationType { get; set; }

		/// <summary>
		/// 包含未记账凭证
		/// </summary>
		public bool IncludeUnbookkeptVouchers { get; set; }
	}
}
