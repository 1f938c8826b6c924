/*
 * Supplies the stock summary configuration page with an in-memory table filled from one stored
 * procedure, and keeps the page parameters exactly as they arrive.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Web;

namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalConfig
{
	/// <summary>
	/// This provider calls Comm_StockChangeRep with no parameters and holds the result in memory.
	/// </summary>
	[Serializable]
	public class InOutStockTotalConfigDataprovider : MemoryDataProviderBase<InOutStockTotalConfigPageParam>
	{
		public InOutStockTotalConfigDataprovider(InOutStockTotalConfigPageParam param)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, param, true)
		{ }

		/// <summary>
		/// 设置QueryParams跳过格式化
		/// </summary>
		/// <param name="argument"></param>
		public override void SetQueryParams(InOutStockTotalConfigPageParam argument)
		{
			// The argument is assigned directly, with no mapping or formatting step.
			this.queryParams = argument;
		}

		/// <summary>
		/// queryParams is never read here, so page filters do not change the rows returned.
		/// </summary>
		protected override DataTable Query()
		{
			SqlDbParameters sqlap = new SqlDbParameters();

			DataTable dt = null;
			using (IDbContext db = DbContextFactory.Create())
			{
				dt = db.QueryDataTable("Comm_StockChangeRep",sqlap);
			}
			return dt;
		}
	}
}
