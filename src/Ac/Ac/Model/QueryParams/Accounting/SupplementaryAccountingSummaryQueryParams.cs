using Ac.Model.Enum.Report;
using System;

namespace Ac.Model.QueryParams.Accounting
{
	/// <summary>
	/// 辅助核算汇总表
	/// </summary>
	[Serializable]
	public class SupplementaryAccountingSummaryQueryParams
	{
		/// <summary>
		/// 会计账套ID
		/// </summary>
		public int Sid { get; set; }
		/// <summary>
		/// 制单日期-起始
		/// </summary>
		public DateTime BillDateStart { get; set; }
		/// <summary>
		/// 制单日期-截止
		/// </summary>
		public DateTime BillDateEnd { get; set; }
		/// <summary>
		/// 科目编号
		/// </summary>
		public string UserCode { get; set; }
		/// <summary>
		/// 核算项目
		/// 0 -客商、1-部门、2-职员、3-费用、4-品牌、5-项目
		/// 6-商品、7-摘要、8-合同、9-仓库
		/// </summary>
		public int AuxiliaryType { get; set; }
		/// <summary>
		/// 是否包含未记录凭证
		/// </summary>
		public bool IncludeUnbookkeptVouchers { get; set; }
		/// <summary>
		/// 是否只显示有发生额的科目账
		/// </summary>
		public bool ShowAccountsWithTotalData { get; set; }
	}
}
