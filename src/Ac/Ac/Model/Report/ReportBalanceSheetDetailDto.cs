using Ac.Model.Enum.Report;
using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// One operand of a balance sheet cell formula: Operator says how Total joins the running
    /// result of the row identified by Mid.
    /// </summary>
    [Serializable]
	public class ReportBalanceSheetDetailDto
	{
		/// <summary>
		/// 主表Id
		/// </summary>
		public long Mid { get; set; }

		/// <summary>
		/// 列类型
		/// </summary>
		public ReportColumnType ColumnType { get; set; }

		/// <summary>
		/// 运算符
		/// </summary>
		public ReportOperator Operator { get; set; }

		/// <summary>
		/// 科目编号
		/// </summary>
		public string UserCode { get; set; } = string.Empty;

		/// <summary>
		/// 科目名称
		/// </summary>
		public string FullName { get; set; } = string.Empty;

		/// <summary>
		/// 关联科目 Id
		/// </summary>
		public int Aid { get; set; }

		/// <summary>
		/// 合计金额
		/// </summary>
		public decimal Total { get; set; }
	}
}
