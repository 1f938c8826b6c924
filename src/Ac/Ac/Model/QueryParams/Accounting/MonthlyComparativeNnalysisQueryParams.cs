using System;

namespace Ac.Model.QueryParams.Accounting
{
    /// <summary>
    /// 月份入参实体类
    /// </summary>
    [Serializable]
	public class MonthlyComparativeNnalysisQueryParams: PageParamsDto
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
		/// 科目ID
		/// </summary>
		public int Aid { get; set; }

		/// <summary>
		/// 科目编码
		/// </summary>
		public string UserCode { get; set; }

		/// <summary>
		/// 科目名称
		/// </summary>
		public string FullName { get; set; }

		/// <summary>
		/// 包含未记账凭证
		/// </summary>
		public bool IncludeUnbookkeptVouchers { get; set; }

		/// <summary>
		/// 包含反结转凭证
		/// </summary>
		public bool IncludingProfitVoucher { get; set; }
	}
}
