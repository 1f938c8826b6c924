/*
 * Loads the whole product batch tracking result at once through the stored procedure
 * Web_QueryPTypePC, as a memory data source. The filters come from BatchTrackPageParam. The
 * operator and department come from the session, and the footer sums the qty and ncosttotal
 * columns.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.ReportModules.Stocks.BatchTrack;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Stocks.BatchTrack
{
    /// <summary>
    /// 商品批次跟踪查询
    /// </summary>
    [Serializable]
    public class BatchTrackDataProvider : Core.DataProviderQuery.ReportMemoryDataSource<BatchTrackPageParam>
    {
        public BatchTrackDataProvider(BatchTrackPageParam pageparam)
          : base(ConnectionUtils.GetSessionConnectionString,pageparam, true)
        {
        }

        public override void SetQueryParams(BatchTrackPageParam argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        protected override DataTable Query()
        {
            var pa = new SqlDbParameters();
            //操作员
            pa.Add("@OperatorId", SessionManager.EID);
            // Filters are passed as they are, without AsEmptyIfNull, so null properties reach the
            // procedure as null values.
            pa.Add("@PId", queryParams.Pid);
            pa.Add("@BatchNumber", queryParams.BatchNumber);
            pa.Add("@StartDate", queryParams.StartDate);
            pa.Add("@EndDate", queryParams.EndDate);
            pa.Add("@Brandid", queryParams.Brandid);
            pa.Add("@PCId", queryParams.PCId);
            pa.Add("@DealBid", queryParams.DealBid);
            pa.Add("@Kid", queryParams.Kid);
            // The sort columns are fixed, and only the direction comes from Orderby, which
            // defaults to "desc".
            pa.Add("@SortField", "b.billdate,b.billnumberid");
            pa.Add("@SortType", queryParams.Orderby);
            //部门SID
            pa.Add("@sid", UserInfoSetting.SID);
            pa.Add("@IsReporting", 0);

            using (var db = DbContextFactory.Create())
            {
                // A new context is created for this single call and disposed once the table has
                // been read.
                return db.QueryDataTable("Web_QueryPTypePC", pa, null, null, CommandType.StoredProcedure);
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // The qty and ncosttotal columns are summed. The base overload then adds the remaining
            // sums.
            items.Add("qty");
            items.Add("ncosttotal");
            AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "商品批次跟踪";
        }
    }
}
