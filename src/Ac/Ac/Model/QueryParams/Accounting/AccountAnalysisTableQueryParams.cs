using System;

namespace Ac.Model.QueryParams.Accounting
{
	/// <summary>
	/// 科目分析表查询条件
	/// </summary>
	[Serializable]
	public class AccountAnalysisTableQueryParams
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
		/// 历史数据 开始时间
		/// </summary>
		public DateTime BillDateStartH { get; set; }

		/// <summary>
		/// 历史数据 结束时间
		/// </summary>
		public DateTime BillDateEndH { get; set; }

		/// <summary>
		/// 是否查询历史数据
		/// </summary>
		public bool QueryHistory { get; set; }

		/// <summary>
		/// 指定科目编号
		/// </summary>
		public string AccountUserCode { get; set; }

		/// <summary>
		/// 指定科目名称
		/// </summary>
		public string AccountFullName { get; set; }

		/// <summary>
		/// 包含未记账凭证
		/// </summary>
		public bool IncludeUnbookkeptVouchers { get; set; }

		/// <summary>
		/// 只看有发生额的科目
		/// </summary>
		public bool ShowAccountsWithTotalData { get; set; }
	}
}
