/*
 * Loads the sales bill history for the current selection as one in-memory table. Query passes the
 * bill ids, the Pid and the Cid from the page parameters, plus the operator id of the current
 * session, to the Web_SaleBillHistory stored procedure. SetQueryParams replaces the whole
 * parameter object, so the next Query uses the new values.
 */
using System;
using System.Data;
using System.Data.SqlClient;
	
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders {
	[Serializable]
	public class BillHistoryDataProvider : MemoryDataProviderBase<HistoryBillPageParam> {
		
		public BillHistoryDataProvider(HistoryBillPageParam queryParams): base(DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false) {
		}
		
		public override void SetQueryParams(HistoryBillPageParam argument) {
			base.queryParams = argument;
		}
		
		/// <summary>
		/// A fresh database context is created through the IoC container on each call and disposed
		/// before the method returns, so no connection is kept between queries.
		/// </summary>
		protected override DataTable Query()
		{
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var param = new SqlDbParameters();
                param.Add("@bids", base.queryParams.BIds);
                param.Add("@pid", base.queryParams.Pid);
                param.Add("@cid", base.queryParams.Cid);
                param.Add("@OperatorID", SessionManager.EID);

                // Result column names come back in lower case.
                return db.QueryDataTable("Web_SaleBillHistory", param, commandType: CommandType.StoredProcedure, columnNameToLower: true);
            }
		}
	}
}
