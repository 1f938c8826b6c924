using System;

namespace Ac.Model.QueryParams.Accounting
{
	/// <summary>
	/// 用户自定义公式报表查询参数
	/// </summary>
	[Serializable]
	public class FormulaReportQueryParams
	{
		/// <summary>
		/// 会计账套ID
		/// </summary>
		public int Sid { get; set; }

		/// <summary>
		/// 单据日期-起始
		/// </summary>
		public DateTime DateStart { get; set; }

		/// <summary>
		/// 单据日期-结束
		/// </summary>
		public DateTime DateEnd { get; set; }

		/// <summary>
		/// 是否包含未记账凭证
		/// </summary>
		public bool IncludeUnbookkeptVouchers { get; set; }

		/// <summary>
		/// 查询类型 0-月度、1-季度
		/// </summary>
		public byte QueryType { get; set; }

		/// <summary>
		/// 季度、月份其一的文本描述
		/// </summary>
		public string QuarterText { get; set; }
	}
}
