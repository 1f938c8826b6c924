/*
 * Groups balance sheet main rows with detail rows, each of which carries a Mid that refers back to
 * a main record.
 */
using System;
using System.Collections.Generic;

namespace Ac.Model.Report
{
    [Serializable]
	public class ReportBalanceSheetSummaryDto
	{
		/// <summary>
		/// 主数据
		/// </summary>
		public List<ReportBalanceSheetDto> MainData { get; set; }

		/// <summary>
		/// 从数据
		/// </summary>
		public List<ReportBalanceSheetDetailDto> DetailData { get; set; }

	}
}
