using TelriDor.Web.Core.Pages;
using System;
using System.Web;
using TelriDor.Web.Config;
namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalDetail
{
	/// <summary>
	/// 出入库明细参数
	///</summary>
	[Serializable]
	public class InOutStockTotalDetailPageParam : PageBaseParams
	{

		/// <summary>
		///  起始日期
		///</summary>
		public string StartDate { get; set; }
		/// <summary>
		///  结束日期
		///</summary>
		public string EndDate { get; set; }
		/// <summary>
		/// PID
		///</summary>
		public string PID { get; set; }

		/// <summary>
		/// This is a display name paired with PID, and it is not passed to any procedure.
		/// </summary>
		public string PFullName { get; set; }
		/// <summary>
		/// KID
		///</summary>
		public string KID { get; set; }

		public string KFullName { get; set; }
		/// <summary>
		/// EID
		///</summary>
		public string EID { get; set; }

		public string EFullName { get; set; }
		/// <summary>
		///  商品供应商商品
		///</summary>
		public string Categoryid { get; set; }
		/// <summary>
		///排序字段 
		///</summary>
		public string SortField { get; set; }
		/// <summary>
		/// 排序方式
		///</summary>
		public string SortType { get; set; }
		/// <summary>
		/// 同一个单据内的商品数量
		///</summary>
		public int Sonnum { get; set; }
	}
}
