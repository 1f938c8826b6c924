using System;

namespace Ac.Model.CashFlow.Report
{
	/// <summary>
	/// 凭证单据查询实体类
	/// </summary>
	[Serializable]
	public class FlowDataDistributionDetailReportDto
	{
		/// <summary>
		/// 凭证Id
		/// </summary>
		public long VoucherId { get; set; }

		/// <summary>
		/// 业务日期
		/// </summary>
		public DateTime BillDate { get; set; }

		/// <summary>
		/// 字号
		/// </summary>
		public string TypeNo { get; set; }

		/// <summary>
		/// 摘要
		/// </summary>
		public string Comment { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string DetailsComment { get; set; }

		/// <summary>
		/// 借方科目名称
		/// </summary>
		public string AFullName { get; set; }

		/// <summary>
		/// 借方科目编码
		/// </summary>
		public string AUserCode { get; set; }

		/// <summary>
		/// 借方合计
		/// </summary>
		public decimal BorrowTotal { get; set; }

		/// <summary>
		/// 贷方合计
		/// </summary>
		public decimal LoanTotal { get; set; }

		/// <summary>
		/// 贷方科目编码
		/// </summary>
		public string LUserCode { get; set; }

		/// <summary>
		/// 贷方科目名称
		/// </summary>
		public string LFullName { get; set; }

		/// <summary>
		/// 流入合计
		/// </summary>
		public decimal InTotal { get; set; }

		/// <summary>
		/// 流出合计
		/// </summary>
		public decimal OutTotal { get; set; }
	}
}
