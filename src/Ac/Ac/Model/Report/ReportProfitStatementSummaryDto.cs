using System;
using System.Collections.Generic;

namespace Ac.Model.Report
{
    /// <summary>
    /// 统计数据模型
    /// </summary>
    [Serializable]
	public class ReportProfitStatementSummaryDto
	{
		/// <summary>
		/// 主数据
		/// </summary>
		public List<Model.Report.ReportProfitStatementDto> MainData { get; set; }

		/// <summary>
		/// 从数据
		/// </summary>
		public List<ReportProfitStatementDetailDto> DetailData { get; set; }
	}
}
