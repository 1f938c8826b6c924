using System;

namespace TelriDor.Web.BillPublicService.Costing
{
	/// <summary>
	/// 成本计算-用户操作日志需要的参数
	/// </summary>
	public class CostingUserLogParam
	{
		/// <summary>
		/// SID
		/// </summary>
		public int Sid { get; set; }
		/// <summary>
		/// 不允许负库存算成本
		/// </summary>
		public int notAllowNegativeCompute { get; set; }

		/// <summary>
		/// 入库单出库成本参与负结存重算
		/// </summary>
		public int nearByCostPriceAfter { get; set; }

		/// <summary>
		/// 选择异常处理
		/// </summary>
		public int selectexceptioncostingstrategy { get; set; }

		/// <summary>
		/// 异常处理策略
		/// </summary>
		public string exceptioncostingstrategy { get; set; }

		/// <summary>
		/// 计算选项
		/// </summary>
		public string costingOption { get; set; }

		/// <summary>
		/// 成本开始时间
		/// </summary>
		public DateTime calculateBeginTime { get; set; }

		/// <summary>
		/// 成本结束时间
		/// </summary>
		public DateTime calculateEndTime { get; set; }

		/// <summary>
		/// 全部成本计算-开始时间
		/// </summary>
		public string allBeginDate { get; set; }

		/// <summary>
		/// 全部成本计算-结束时间
		/// </summary>
		public string allEndDate { get; set; }
		/// <summary>
		/// 成本计算未出现异常时该字段为空
		/// </summary>
		public string ErrorCode { get; set; } = string.Empty;
		/// <summary>
		/// 成本计算注释
		/// </summary>
		public string Comment { get; set; } = string.Empty;
		/// <summary>
		/// 成本计算进度
		/// </summary>
		public int CostingProgress { get; set; } = 0;
	}
}
