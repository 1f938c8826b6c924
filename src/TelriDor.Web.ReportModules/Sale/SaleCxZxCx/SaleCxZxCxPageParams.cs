using System;

using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Sale.SaleCxZxCx
{
	/// <summary>
	/// 畅消滞销分析 参数
	/// </summary>
	[Serializable]
    public class SaleCxZxCxPageParams : PageBaseParams
	{
		
		
 		/// <summary>
		/// 起始日期
		/// </summary>
		public string StartDate { get; set; }
		/// <summary>
		/// 结束日期
		/// </summary>
		public string EndDate { get; set; }
	    /// <summary>
        /// 客户
        /// </summary>
		public string Kid { get; set; }
        /// <summary>
        /// 百分比
        /// </summary>
		public decimal Percents { get; set; }
        /// <summary>
        /// 条码/自由条码
        /// </summary>
		public string Model { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
		public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
		public string FullName { get; set; }
        /// <summary>
        /// 前端排序字段
        /// </summary>
		public string SortField { get; set; }
        /// <summary>
        /// 排序方式
        /// </summary>
		public string SortType { get; set; }
        /// <summary>
        /// 是否畅销标志
        /// </summary>
		public string SaleFlag { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
		public string Sid { get; set; }
        /// <summary>
        /// 单位规格
        /// </summary>
		public int UnitConvert { get; set; }
    }
}
