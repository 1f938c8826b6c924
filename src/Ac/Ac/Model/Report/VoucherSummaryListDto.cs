using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// 凭证汇总列表实体类
    /// </summary>
    [Serializable]
	public class VoucherSummaryListDto
	{
		/// <summary>
		/// 科目Id
		/// </summary>
		public int Aid { get; set; }

		/// <summary>
		/// 下级科目数量
		/// </summary>
		public int SonNum { get; set; }

		/// <summary>
		/// 科目名称
		/// </summary>
		public string FullName { get; set; }
		
		/// <summary>
		/// 科目编号
		/// </summary>
		public string UserCode { get; set; }

		/// <summary>
		/// 借方合计
		/// </summary>
		public decimal BorrowTotal { get; set; }

		/// <summary>
		/// 贷方合计
		/// </summary>
		public decimal LoanTotal { get; set; }

		/// <summary>
		/// 是否是末级科目
		/// </summary>
		public bool SonHasData { get; set; }
	}
}
