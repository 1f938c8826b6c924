/*
 * Supplies paged rows for the stock turnover report from the Web_StockTurnoverList procedure. The
 * page calls SetQueryParams to copy new filters onto the stored parameters. Query then runs the
 * procedure and keeps both returned tables: the first is the page of rows, and the second holds
 * totals that AddSummaryItems reads afterwards. The procedure's @StockColumnCount output becomes
 * the item count, and the column page size comes from the page parameters when it is positive.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.Config;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Web;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.ExpandColumn;

namespace TelriDor.Web.ReportModules.Stocks.StockTurnover
{
    [Serializable]
    public class StockTurnoverDataProvider : SpExpandColumnProvider<StockTurnoverPageParam>
    {
        /// <summary>
        /// Both slots stay null until Query runs, so QuerySumData returns null before the first
        /// query and AddSummaryItems then adds nothing.
        /// </summary>
        DataTable[] table = new DataTable[2];

        public StockTurnoverDataProvider(StockTurnoverPageParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            queryParams = param;
            CustomerCount = 4;
            var pageSize = param.ColumnPageSize;
            // A size of zero or below leaves the base class's column page size in place.
            if (pageSize > 0)
            {
                ColumnPageSize = pageSize;
            }
        }

        public override void SetQueryParams(StockTurnoverPageParam argument)
        {
            var pageSize = argument.ColumnPageSize;
            if (pageSize > 0)
            {
                ColumnPageSize = pageSize;
            }
            // Fields are copied one by one onto the stored instance, so the object given to the
            // constructor stays the one Query reads.
            queryParams.pageNo = argument.pageNo;
            queryParams.PID = argument.PID;
            queryParams.BrandID = argument.BrandID;
            queryParams.KID = argument.KID;
            queryParams.PCID = argument.PCID;
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.SID = argument.SID;
            queryParams.BillType = argument.BillType;
            queryParams.ParID = argument.ParID;
            queryParams.IsShowZero = argument.IsShowZero;
            IsFirstQuery = false;
        }

        protected override DataTable Query(int first, int count)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var queryParams = new SqlDbParameters();
                decimal pageNumber = 1;
                // Converts the zero-based first row into a one-based page number: first 20 with
                // count 10 gives ceil(21/10) = 3; a count of 0 falls back to page 1.
                if (count != 0)
                    pageNumber = Math.Ceiling((first + 1) / (decimal)count);
                queryParams.Add("@OperatorID", SessionManager.EID);
                queryParams.Add("@ParID", base.queryParams.ParID.AsEmptyIfNull());
                queryParams.Add("@PID", base.queryParams.PID.AsEmptyIfNull());
                queryParams.Add("@BrandID", base.queryParams.BrandID.AsEmptyIfNull());
                queryParams.Add("@KID", base.queryParams.KID.AsEmptyIfNull());
                queryParams.Add("@PCID", base.queryParams.PCID.AsEmptyIfNull());
                // Empty dates default to the first day of the current month and to today.
                queryParams.Add("@StartDate", string.IsNullOrEmpty(base.queryParams.StartDate) ? DateTime.Now.FirstDayOfMonth_String("yyyy-MM-dd") : base.queryParams.StartDate);
                queryParams.Add("@EndDate", string.IsNullOrEmpty(base.queryParams.EndDate) ? DateTime.Today.FormatCN() : base.queryParams.EndDate);
                queryParams.Add("@SID", base.queryParams.SID);
                queryParams.Add("@ISSHOWZERO", base.queryParams.IsShowZero);
                queryParams.Add("@BillType", base.queryParams.BillType);
                queryParams.Add("@ROWCOUNT", count);
                queryParams.Add("@PAGENUM", pageNumber);
                queryParams.Add("@StockColumnCount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                table = db.ExecuteProcedureEx("Web_StockTurnoverList", queryParams);
                // The item count comes from the output parameter, not from the number of rows in
                // the returned page.
                SetItemCount(queryParams.Get<int>("@StockColumnCount"));
                return table[0];
            }
        }

        public DataTable QuerySumData()
        {
            return table[1];
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            var data = QuerySumData();
            if (data == null) return;

            for (int i = 0; i < data.Columns.Count; i++)
            {
                // Every total column except pusercode and pfullname is added with its value from
                // the first summary row, and the custom column count is then appended as
                // _customercount.
                if (data.Columns[i].ColumnName != "pusercode" && data.Columns[i].ColumnName != "pfullname")
                    items.Add(data.Columns[i].ColumnName, data.Rows[0][data.Columns[i].ColumnName]);
            }
            items.Add("_customercount", CustomerColCount);
        }
    }
}
