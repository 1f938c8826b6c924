		using System;
using System.Web;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.GoodsEnsurePeriodSel
{
	[Serializable]
	public class GoodsEnsurePeriodSelPageParam : PageBaseParams
	{
		/// <summary>
		/// OperatorId is taken from the session when the object is built, so a parameter made
		/// outside a logged-in request carries whatever SessionManager.EID returns then.
		/// </summary>
		public GoodsEnsurePeriodSelPageParam()
		{
			// The data provider sends SessionManager.EID again when it queries, not this stored
			// value.
			OperatorId = SessionManager.EID;
		}

		/// <summary>
		///     SessionId
		/// </summary>
		public string SID { get; set; }

		/// <summary>
		///     操作员Id(表示登陆账号)
		/// </summary>
		public int OperatorId { get; set; }

		/// <summary>
		///     仓库
		/// </summary>
		public string Kid { get; set; }

		/// <summary>
		///     商品
		/// </summary>
		public string Pid { get; set; }

		/// <summary>
		///     品牌
		/// </summary>
		public string  PCID { get; set; }

		/// <summary>
		///     品牌
		/// </summary>
		public string BrandID { get; set; }

		/// <summary>
		///     商品类别
		/// </summary>
		public int Lostptype { get; set; }
		
		/// <summary>
		///     提前天数
		/// </summary>
		public string TS { get; set; }

		/// <summary>
		///     预警数量
		/// </summary>
		public string Alertishu { get; set; }



		
	}
}
