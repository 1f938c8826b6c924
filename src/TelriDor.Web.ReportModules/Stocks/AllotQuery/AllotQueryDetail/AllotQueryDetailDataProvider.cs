/*
 * Data source for the goods allot detail report. Query packs the page parameters into arguments
 * for the Web_QueryPtypeAllotDetail stored procedure and returns its table. The base class handles
 * paging, sorting and summaries around it. SetQueryParams keeps the caller's parameter object
 * itself rather than copying its fields.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotQueryDetail
{
    /// <summary>
    /// 商品调拨查询明细表
    /// </summary>
    [Serializable]
    public class AllotQueryDetailDataProvider : ReportMemoryDataSource<AllotQueryDetailPageParam>//base class (provides paging, sort, query data)
    {
        /// <summary>
        /// Passes false as the base's third argument, where the line and list providers pass true.
        /// </summary>
        public AllotQueryDetailDataProvider(AllotQueryDetailPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        #region MemoryDataProviderBase抽象方法

        /// <summary>
        /// set queryParams through pageParams
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(AllotQueryDetailPageParam argument)
        {
            // Assigns the reference, so later changes to the page parameter object are seen by
            // Query.
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();

            parameters.Add("@OperatorID", queryParams.OperatorID);
            parameters.Add("@StartDate", queryParams.StartDate);
            // Keeps only the first 10 characters, so "yyyy-MM-dd HH:mm" becomes "yyyy-MM-dd". A
            // non-empty value shorter than 10 characters makes Substring throw. Null or empty is
            // sent as an empty string.
            parameters.Add("@EndDate", !string.IsNullOrEmpty(queryParams.EndDate) ? queryParams.EndDate.Substring(0, 10) : "");
            parameters.Add("@PID", queryParams.PID);
            parameters.Add("@PCID", queryParams.PCID);
            parameters.Add("@ETypeID", queryParams.ETypeID);
            parameters.Add("@KInID", queryParams.KInID);
            parameters.Add("@KOutID", queryParams.KOutID);
            // Sorting is fixed to ascending with no field name, and @IsReporting is always sent as
            // 0.
            parameters.Add("@sortfield", "");
            parameters.Add("@SortKind", "ASC");
            parameters.Add("@QueryType", queryParams.QueryType);
            parameters.Add("@BillType", queryParams.BillType);
            // The procedure's @WhichK argument is fed from KtypeIDAll.
            parameters.Add("@WhichK", queryParams.KtypeIDAll);
            parameters.Add("@SID", queryParams.SID);
            parameters.Add("@IsReporting", 0);

            DataTable dataTable;
            using (var dbContext = DbContextFactory.Create())
            {
                dataTable = dbContext.QueryDataTable("Web_QueryPtypeAllotDetail", parameters, null, null, CommandType.StoredProcedure);
            }

            return dataTable;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("costtotal");
            items.Add("receiveqty");
            items.Add("refundqty");
            // Registers the four column sums, then lets the base apply its options; the last
            // option is taken from the user setting IsUseDefineTextSum.
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        #endregion

        public override string reportName()
        {
            return "商品调拨查询";
        }
    }
}
