/*
 * Fetches one page of a product's purchase price history, paged on the server. Query passes the
 * operator, product ids, department ids, Cid and sort order to Web_LoadPtypeHistoryBuyPrice,
 * together with a page number and page size worked out from the requested row range. The total row
 * count comes back in an output parameter and goes to SetItemCount for the pager.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using JalviTec.ORM;
	
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders {
	[Serializable]
	public class BillPtypeHistoryBuyPriceProvider : SpDataProviderBase<BillPtypeHistoryBuyPriceParam> {
		
		public BillPtypeHistoryBuyPriceProvider(BillPtypeHistoryBuyPriceParam param): base(DbConnection.ConnectionUtils.GetSessionConnectionString, param, true) {
            //添加原因：解决关闭其他窗口页面不刷新的问题，解决页面首先跳过执行查询功能。
            base.IsFirstSkipQuery = false;
            //END
		}
		
		public override void SetQueryParams(BillPtypeHistoryBuyPriceParam argument) {
			base.queryParams = argument;
		}
		
		protected override DataTable Query(int first, int count) {

			var param = new SqlDbParameters();
			param.Add("@operatorid", SessionManager.EID);
			param.Add("@pids", this.queryParams.PID.AsEmptyIfNull());
			param.Add("@dealbids", this.queryParams.DealBid.AsEmptyIfNull());
			param.Add("@cid", this.queryParams.Cid);
			param.Add("@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull());
			// A zero page size would divide by zero in the page number below, so it is raised to
			// one.
			if(count == 0){
				count = 1;
			}
			// Turns the zero-based row offset into a one-based page number. Example: first 0 and
			// count 25 give page 1, and first 25 gives ceil(26/25) = 2.
			param.Add("@intPageNo", Math.Ceiling(((decimal)first + 1) / count));
			param.Add("@intPageSize", count);
			// Output parameter for the total row count. It starts at 0 and the procedure sets it.
			param.Add("@intRowCount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);

			DataTable table;
			//NOTE:STARTREGION:283|查询窗口，采购进价。
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                table = db.QueryDataTable("Web_LoadPtypeHistoryBuyPrice", param, null, 120, System.Data.CommandType.StoredProcedure);
            }
			//ENDREGION
			SetItemCount(param.Get<int>("@intRowCount"));
			return table;
		}
	}
}
