/*
 * Fetches one page of a product's history of estimated purchase prices, paged on the server. Query
 * turns the row offset and page size into a page number and calls
 * Web_LoadPtypeHistoryAskReponsePrice, passing the operator, product ids, department ids, Cid,
 * Flag and sort order. It then reports the total row count from an output parameter to
 * SetItemCount, so the pager knows how many pages there are.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using JalviTec.ORM;
	
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders {
	[Serializable]
	public class BillPtypeAskResponseHistoryPriceProvider : SpDataProviderBase<BillPtypeAskResponseHistoryPriceParam> {
		
		public BillPtypeAskResponseHistoryPriceProvider(BillPtypeAskResponseHistoryPriceParam param): base(DbConnection.ConnectionUtils.GetSessionConnectionString, param, true) {
            //添加原因：解决关闭其他窗口页面不刷新的问题，解决页面首先跳过执行查询功能。
            base.IsFirstSkipQuery = false;
            //END
		}
		
		public override void SetQueryParams(BillPtypeAskResponseHistoryPriceParam argument) {
			base.queryParams = argument;
		}
		
		protected override DataTable Query(int first, int count) {

			var param = new SqlDbParameters();
			param.Add("@operatorid", SessionManager.EID);
			param.Add("@pids", this.queryParams.PID.AsEmptyIfNull());
			param.Add("@dealbids", this.queryParams.DealBid.AsEmptyIfNull());
			param.Add("@cid", this.queryParams.Cid);
			param.Add("@flag", this.queryParams.Flag);
			param.Add("@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull());
			// A page size of zero is treated as one, so the division below never divides by zero.
			if(count == 0){ 
				count = 1;
			}
			// first is the zero-based offset of the first row. Example: first 40 and count 20 give
			// ceil(41/20) = 3, the third page of 20 rows.
			param.Add("@intPageNo", Math.Ceiling(((decimal)first + 1) / count));
			param.Add("@intPageSize", count);
			// The procedure writes the total number of matching rows here. It is read only after
			// the context is disposed, and is then passed to SetItemCount.
			param.Add("@intRowCount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);

			DataTable table;
			//NOTE:STARTREGION:283|采购预估价查询历史
			using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
			{
				 table = db.QueryDataTable("Web_LoadPtypeHistoryAskReponsePrice", param, null, 120, System.Data.CommandType.StoredProcedure);
			}
			//ENDREGION
			SetItemCount(param.Get<int>("@intRowCount"));
			return table;
		}
	}
}
