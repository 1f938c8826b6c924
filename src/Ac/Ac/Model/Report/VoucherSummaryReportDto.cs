using System;
using System.Collections.Generic;

namespace Ac.Model.Report
{
    /// <summary>
    /// 凭证汇总实体
    /// </summary>
    [Serializable]
	public class VoucherSummaryReportDto
    {
		/// <summary>
		/// 数据
		/// </summary>
		public List<Model.Report.VoucherSummaryListDto> ReportData { get; set; }

		/// <summary>
		/// 凭证总数
		/// </summary>
		public int CountVoucher { get; set; }

		/// <summary>
		/// 记账凭证总数
		/// </summary>
		public int CountJi { get; set; }

		/// <summary>
		/// 收款凭证总数
		/// </summary>
		public int CountShou { get; set; }

		/// <summary>
		/// 付款凭证总数
		/// </summary>
		public int CountFu { get; set; }

		/// <summary>
		/// 转账凭证总数
		/// </summary>
		public int CountZhuan { get; set; }

		/// <summary>
		/// 附件张数总数
		/// </summary>
		public int CountAttach { get; set; }

		/// <summary>
		/// 凭证字
		/// </summary>
		public Enum.Bill.BillVoucherType VoucherType { get; set; }
    }
}
