using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.ReportModules.Stocks.GoodsLatelySel
{
	/// <summary>
	/// 商品查询参数
	///</summary>
	[Serializable]
	public class GoodsLatelySelPageParam : PageBaseParams
	{
		public GoodsLatelySelPageParam()
		{
			// The constructor fills OperatorId from the session, but Query reads
			// SessionManager.EID directly.
			OperatorId = SessionManager.EID;
		}
		/// <summary>
		///商品类型 
		///</summary>
		public String NType { get; set; }
		/// <summary>
		///店内商品 ID
		///</summary>
		public String SID { get; set; }
		/// <summary>
		/// 操作员id
		///</summary>
		public int OperatorId { get; set; }
		/// <summary>
		/// 店面条件
		///</summary>
		public string Kid { get; set; }
		/// <summary>
		/// 商品条件
		///</summary>
		public string Pid { get; set; }
		/// <summary>
		///分类条件 
		///</summary>
		public string PCID { get; set; }

		/// <summary>
		/// 商品品牌
		///</summary>
		public string BrandID { get; set; }

		/// <summary>
		/// 排序字段
		///</summary>
		public string SortField { get; set; }

		/// <summary>
		/// 排序方式
		///</summary>
		public string SortType { get; set; }
		/// <summary>
		/// sid
		///</summary>
		public string Sid { get; set; }
		/// <summary>
		/// 是否登录命中
		///</summary>
		public string IsLoginHit { get; set; }
	}
}
