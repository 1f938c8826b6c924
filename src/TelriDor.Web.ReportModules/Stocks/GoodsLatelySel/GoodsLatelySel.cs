using System;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using Dapper;
using TelriDor.Versions;
using System.Data;
using TelriDor.Web.Config;
namespace TelriDor.Web.ReportModules.Stocks.GoodsLatelySel
{
	/// <summary>
	/// This is the near-expiry goods report. Export and print rights are passed to the page through
	/// Context.
	/// </summary>
	[NeedLogin]
	public class GoodsLatelySel : ReportBaseController<GoodsLatelySelPageParam>
	{
		public override void Initialize()
		{
			base.Initialize();
			Context["DataSource"] = new GoodsLatelySelDataProvider(pageParams);
			Context["isExport"] = LimitSetting.LIMIT_PTYPE_NEAR_VALIDDATE_EXPORT;
			Context["isPrint"] = LimitSetting.LIMIT_PTYPE_NEAR_VALIDDATE_PRINT;
		}

		public override ReportPageInfo GetPageInfo()
		{
			return new ReportPageInfo() { PageID = "LIMIT_NEAR_VALIDDATE_QUERY", PageTitle = "商品近效期查询" };
		}

		/// <summary>
		/// [按类型]商品查询SelectID
		/// </summary>
		/// <param name="pno"></param>
		/// <returns></returns>
		[WebMethod]
		public string SelectID(string pno)
		{
			using (DbHelper sql = new DbHelper(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString))
			{
				sql.AddParameter("@usercode", pno);
				// Looks up the product ID by user code. If no product matches, "0" is returned, and
				// with duplicate codes the first row is used.
				var rows = sql.Select("select PID from Bas_PType where UserCode = @usercode");
				if (rows.Count == 0)
				{
					return "0";
				}
				var sid = Convert.ToInt32(rows[0]["PID"].ToString());

				return sid.ToString();
			}
		}
	}
}
