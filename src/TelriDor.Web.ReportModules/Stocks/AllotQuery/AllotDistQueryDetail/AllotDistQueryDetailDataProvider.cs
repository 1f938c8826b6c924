/*
 * Loads the rows for the transfer-distribution detail report in one stored-procedure call.
 * SetQueryParams copies the page's filter and sort fields into queryParams. Query turns those
 * fields into procedure parameters and returns the single DataTable. AddSummaryItems names the
 * three columns the grid totals.
 */
#region

using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using TelriDor.Web.CommonModules.Selectors;
using System.Data;
using TelriDor;
using TelriDor.Web.Core.DataProviderQuery;

#endregion

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotDistQueryDetail
{
	/*
	 * 调拨分布表-明细 表 获取数据 
	 * */

    [System.Serializable]
    public class AllotDistQueryDetailDataProvider : MemoryDataProviderBase<AllotDistQueryDetailPageParam>
    {
        public AllotDistQueryDetailDataProvider(AllotDistQueryDetailPageParam argument) 
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
			// Set to false so the first load is not skipped.
			IsFirstSkipQuery = false;	
        }

        /// <summary>
        /// Only these nine fields are copied; aPageNo and bCount from the page parameters never
        /// reach the query.
        /// </summary>
        public override void SetQueryParams(AllotDistQueryDetailPageParam argument)
        {
            queryParams.PID = argument.PID;
            queryParams.EID = argument.EID;
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.KINID = argument.KINID;
            queryParams.KOUTID = argument.KOUTID;
            queryParams.OrderField = argument.OrderField;
            queryParams.OrderType = argument.OrderType;
            queryParams.SID = argument.SID;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // @OperatorID is always the signed-in session employee, while @EID is the employee
            // filter chosen on the page.
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@PID", queryParams.PID);
            parameters.Add("@EID", queryParams.EID);
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            // The string lists and sort options are passed through AsEmptyIfNull. The dates go in
            // unchanged, and PID and SID are ints, so they are never null.
            parameters.Add("@KInID", queryParams.KINID.AsEmptyIfNull());
            parameters.Add("@KOutID", queryParams.KOUTID.AsEmptyIfNull());
            parameters.Add("@strOrderField", queryParams.OrderField.AsEmptyIfNull());
            parameters.Add("@strOrderType", queryParams.OrderType.AsEmptyIfNull());
            parameters.Add("@SID", queryParams.SID);

            DataTable dt = null;

            using (var context = this.DbContextFactory.Create())
            {
                // The table is assigned inside the using block and returned after the context has
                // been disposed.
                dt = context.QueryDataTable("Web_QueryADistDetail", parameters, null, null, CommandType.StoredProcedure);
            }

            return dt;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
			// These names must match the column names returned by Web_QueryADistDetail for the
			// totals to be filled in.
			items.Add("qty");
			items.Add("costtotal");
			items.Add("total");  			
        }
    }
}
