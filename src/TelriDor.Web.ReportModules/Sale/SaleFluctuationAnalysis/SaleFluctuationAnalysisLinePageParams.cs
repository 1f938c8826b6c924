using System;

using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Sale.SaleFluctuationAnalysis
{
	/// <summary>
	/// 商品销售波动分析线性表查询参数
	/// </summary>
	[Serializable]
    public class SaleFluctuationAnalysisLinePageParams : PageBaseParams
	{
		
		/// <summary>
		/// 页码
		/// </summary>
		public int ColumnPageIndex { get; set; }
		/// <summary>
		/// 每页列数
		/// </summary>
		public int ColumnPageSize { get; set; } = 10;
		/// <summary>
		/// 页码索引
		/// </summary>
		public int pageNo { get; set; }


		/// <summary>
		/// 商品编码
		/// </summary>
		public string PIDs { get; set; }
		/// <summary>
		/// 商品名称
		/// </summary>
		public string PFullNames { get; set; }
		/// <summary>
		/// 品牌编码
		/// </summary>
		public string BrandIDs { get; set; }
		/// <summary>
		/// 品牌名称
		/// </summary>
		public string BrandNames { get; set; }
		/// <summary>
		/// 类别编码
		/// </summary>
		public string PCIDs { get; set; }
		/// <summary>
		/// 类别名称
		/// </summary>
		public string PCFullNames { get; set; }
		/// <summary>
		/// 门店编码
		/// </summary>
		public string DealBIDs { get; set; }
		/// <summary>
		/// 门店名称
		/// </summary>
		public string DealBNames { get; set; }
		/// <summary>
		/// 组织编码
		/// </summary>
		public string BIDs { get; set; }
		/// <summary>
		/// 组织名称
		/// </summary>
		public string BFullNames { get; set; }
		/// <summary>
		/// 经办编码
		/// </summary>
		public string EIDs { get; set; }
		/// <summary>
		/// 经办姓名
		/// </summary>
		public string EFullNames { get; set; }
		/// <summary>
		/// 部门编码
		/// </summary>
		public string DIDs { get; set; }
		/// <summary>
		/// 部门名称
		/// </summary>
		public string DFullNames { get; set; }
		/// <summary>
		/// 客户编码
		/// </summary>
		public string KIDs { get; set; }
		/// <summary>
		/// 客户名称
		/// </summary>
		public string KFullNames { get; set; }
		/// <summary>
		/// 单据类型
		/// </summary>
		public string BillTypes { get; set; }
		/// <summary>
		/// 单据类型名称
		/// </summary>
		public string BillTypeNames { get; set; }

		/// <summary>
		/// 周期方式
		/// </summary>
		public int PeriodType { get; set; }
		/// <summary>
		/// 年
		/// </summary>
		public int Year { get; set; }
		/// <summary>
		///月
		/// </summary>
		public int Month { get; set; }
		/// <summary>
		/// 是否扣除返利金额
		/// </summary>
		public bool IsDeductShareFee { get; set; }
		/// <summary>
		/// 门店编码
		/// </summary>
		public string SIDs { get; set; }
		/// <summary>
		/// 门店名称
		/// </summary>
		public string SFullNames { get; set; }
		/// <summary>
		/// 金额类型
		/// </summary>
		public int MoneyType { get; set; }
		/// <summary>
		/// ID集
		/// </summary>
		public string Parid { get; set; }
	}
}
