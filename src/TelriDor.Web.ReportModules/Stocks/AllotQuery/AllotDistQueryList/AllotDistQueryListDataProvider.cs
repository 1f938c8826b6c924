/*
 * Feeds the main transfer-distribution grid, whose warehouse columns are paged sideways as well as
 * paged by row. Query calls Web_QueryADistList and keeps both returned tables. It also reads the
 * total row count and the warehouse column count from output parameters. ExpandColumn builds
 * warehouse captions from the first table's column names, and AddSummaryItems reads totals from
 * the second. Query must run before either of them; until then, both tables are null and both
 * methods return early.
 */
#region

using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using AutoMapper;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

#endregion

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotDistQueryList
{
    /*
     *   调拨分布表数据提供类
     * */

    [System.Serializable]
    public class AllotDistQueryListDataProvider : SpExpandColumnProvider<AllotDistQueryListPageParam>
    {
        /// <summary>
        /// Index 0 is the data rows and index 1 the summary row; both are null until Query runs.
        /// </summary>
        private DataTable[] table = new DataTable[2];

        public AllotDistQueryListDataProvider(AllotDistQueryListPageParam argument, bool IsFirstQuery)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            queryParams = argument;
            // Five fields are kept for each warehouse, matching the five data fields added in
            // ExpandColumn.
            CustomerCount = 5;

            ColumnPageIndex = 0;
            CustomerStartIndex = 6;

            //继续加载滚动区域
            int  pageSize = argument.ColumnPageSize;
            // A zero or negative page size leaves the base ColumnPageSize in place.
            if (pageSize > 0)
            {
                this.ColumnPageSize = pageSize;
            }

        }

        public override void SetQueryParams(AllotDistQueryListPageParam argument)
        {
            // queryParams becomes the argument object itself, so fields not copied below, such as
            // SID, Pids, BrandIDs and ParID, still reach Query.
            queryParams = argument;

            int pageSize = argument.ColumnPageSize;
            if (pageSize > 0)
            {
                this.ColumnPageSize = pageSize;
            }

            this.ColumnPageIndex = argument.ColumnPageIndex;
            queryParams.PID = argument.PID;
            queryParams.EID = argument.EID;
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.KINID = argument.KINID;
            queryParams.KOUTID = argument.KOUTID;
            queryParams.ColumnPageIndex = argument.ColumnPageIndex;   //页码
            queryParams.ShowTotal = argument.ShowTotal;
            queryParams.ShowQtyCj = argument.ShowQtyCj;
            queryParams.PCID = argument.PCID;
            queryParams.FULLNAME = argument.FULLNAME;
            queryParams.PTypeId = argument.PTypeId;
            // IsFirstQuery becomes false only once parameters have been applied here, since the
            // constructor leaves it unchanged.
            this.IsFirstQuery = false;
        }

        protected override DataTable Query(int first, int count)
        {
            //客户每一滚动页显示的数量
            int c = 0;
            // On screen only one page of warehouse columns is fetched. In reporting mode, 9999999
            // asks for all warehouse columns in a single page.
            if (!this.IsReporting)
            {
                c = this.ColumnPageSize;
            }
            else
            {
                c = 9999999;
            }
            //first 和 count都是DataGrid传过来的
            decimal pageno = 1;
            if (count != 0)
            {
                // Converts the grid's zero-based first row into a one-based page number. For
                // example, first=20 and count=20 gives ceil(21/20)=2. When count is 0, pageno
                // stays 1 and no division happens.
                pageno = Math.Ceiling(((decimal)first + 1) / (decimal)(count));
            }

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@PId", queryParams.PID.AsEmptyIfNull());
            parameters.Add("@Pids", queryParams.Pids.AsEmptyIfNull());
            parameters.Add("@BrandIDs", queryParams.BrandIDs.AsEmptyIfNull());
            parameters.Add("@EId", queryParams.EID.AsEmptyIfNull());
            // Empty or null dates are sent as null, unlike the other string filters, which become
            // empty strings.
            parameters.Add("@StartDate", string.IsNullOrEmpty(queryParams.StartDate) ? null : queryParams.StartDate);
            parameters.Add("@EndDate", string.IsNullOrEmpty(queryParams.EndDate) ? null : queryParams.EndDate);
            parameters.Add("@KINID", queryParams.KINID);
            parameters.Add("@KOUTID", queryParams.KOUTID.AsEmptyIfNull());
            // Converts the zero-based column page to one-based: ColumnPageIndex 2 becomes @aPageNo
            // 3.
            parameters.Add("@aPageNo", queryParams.ColumnPageIndex + 1);
            parameters.Add("@bCount", c);
            parameters.Add("@showTotal", queryParams.ShowTotal);
            parameters.Add("@showQtyCj", queryParams.ShowQtyCj);
            parameters.Add("@SID", queryParams.SID);
            parameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            // When no ParID is given, "00000" is sent.
            parameters.Add("@Parid", queryParams.ParID ?? "00000");
            parameters.Add("@FULLNAME", queryParams.FULLNAME.AsEmptyIfNull());
            parameters.Add("@PTypeId1", queryParams.PTypeId.AsEmptyIfNull());
            parameters.Add("@PageNo", pageno);
            parameters.Add("@PageSize", count);
            // Both output parameters start at 0 and are read after the call. @RowCount sets the
            // total row count for grid paging, and @StockColumnCount sets ColumnCount.
            parameters.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);
            using (var context = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Replaces both stored tables at once, so QueryData and QuerySumData always return
                // results from the same call.
                table = context.ExecuteProcedureEx("Web_QueryADistList", parameters);
            }
            SetItemCount(parameters.Get<int>("@RowCount"));
            ColumnCount = parameters.Get<int>("@StockColumnCount");
            return table[0];
        }

        public DataTable QueryData()
        {
            return table[0];
        }

        public DataTable QuerySumData()
        {
            return table[1];
        }

        /// <summary>
        /// 以仓库为中心展开列
        /// </summary>
        /// <param name="info"></param>
        public override void ExpandColumn(ColumnExpandInfo info)
        {
            info.Name = "Customer";

            DataTable cDt = QueryData();
            if (cDt == null)
            {
                return;
            }
            // DtBeginIndex and DtEndIndex come from the base provider. The loop steps five columns
            // at a time, one group per warehouse.
            for (int dtIndex = this.DtBeginIndex; dtIndex < this.DtEndIndex; dtIndex += CustomerCount)
            {
                string cap = cDt.Columns[dtIndex].ColumnName;
                // Removes the four-character suffix from the group's first column name. For
                // example, "南仓入库数量" becomes "南仓".
                cap = cap.Substring(0, cap.Length - 4);
                // Repeated warehouse names and names that are empty once trimmed are skipped.
                if (!info.Captions.Contains(cap) && !string.Equals(cap, string.Empty))   //没有重复
                {
                    info.Captions.Add(cap);
                    // When reporting, only the captions are added and the data fields are left
                    // out.
                    if (!IsReporting)
                    {
                        info.DataFields.Add(cap + "入库数量");
                        info.DataFields.Add(cap + "入库金额");
                        info.DataFields.Add(cap + "出库数量");
                        info.DataFields.Add(cap + "出库金额");
                        info.DataFields.Add(cap + "调数量差");
                    }
                }
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            DataTable sumData = QuerySumData();
            //求合计

            if (sumData == null)
            {
                return;
            }
            for (int i = 0; i < sumData.Columns.Count; i++)
            {
                String columName = sumData.Columns[i].ColumnName;
                // Keeps quantity, amount and difference columns; 数量差 is checked separately because
                // it does not end in 数量. Values come from the first summary row only.
                if (columName.EndsWith("数量") || columName.EndsWith("金额") || columName.EndsWith("数量差"))
                {
                    if (sumData.Rows.Count > 0)
                    {
                        items.Add(sumData.Columns[i].ColumnName, sumData.Rows[0][sumData.Columns[i].ColumnName]);
                    }
                }
            }
            // Added whenever sumData exists, including when it has no rows.
            items.Add("_customercount", this.CustomerColCount);
        }
    }
}
