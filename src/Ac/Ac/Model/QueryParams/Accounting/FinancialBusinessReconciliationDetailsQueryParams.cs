using System;

namespace Ac.Model.QueryParams.Accounting
{
	/// <summary>
	/// 财务业务勾兑表科目详情查询条件
	/// </summary>
	[Serializable]
	public class FinancialBusinessReconciliationDetailsQueryParams
	{
		/// <summary>
		/// 科目编号
		/// </summary>
		public string ACode { get; set; }

		/// <summary>
		/// Aid and ACode both point at the account; send a matching pair.
		/// </summary>
		public int Aid { get; set; }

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

		#region 财务核对数据
		/// <summary>
		/// 借方合计财务数据
		/// </summary>
		public decimal AddTotalCw { get; set; }

		/// <summary>
		/// 借方合计业务数据
		/// </summary>
		public decimal AddTotalYw { get; set; }

		/// <summary>
		/// 贷方合计财务数据
		/// </summary>
		public decimal MinTotalCw { get; set; }

		/// <summary>
		/// 贷方合计业务数据
		/// </summary>
		public decimal MinTotalYw { get; set; }
		#endregion

		/// <summary>
		/// 行号
		/// </summary>
		public decimal RowNo { get; set; }
	}
}
