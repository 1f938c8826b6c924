/*
 * Feeds a grid whose warehouse columns are paged sideways as well as paged by row. Query calls
 * Web_QueryADistLine, keeps both result tables in the table field, and reads the row count and
 * warehouse column count from output parameters. ExpandColumn builds the warehouse captions from
 * the first table's column names. AddSummaryItems reads totals from the second table. Both depend
 * on Query having run first; before that, the table entries are null and both return without doing
 * anything.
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
using AutoMapper;
using TelriDor.Web.Core.Pages;


using TelriDor.Web.FrameWorks;

#endregion

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotDistQueryLine
{
    /*
     *  调拨分布  线性表 数据提供类
     */

    [System.Serializable]
    public class AllotDistQueryLineDataProvider : SpExpandColumnProvider<AllotDistQueryLinePageParam>
    {
        /// <summary>
        /// Index 0 holds the data rows and index 1 holds the one-row summary; both entries start
        /// out null.
        /// </summary>
        private DataTable[] table = new DataTable[2];

        public AllotDistQueryLineDataProvider(AllotDistQueryLinePageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            queryParams = argument;
            // Five is the number of data fields added for each warehouse in ExpandColumn, and it
            // is the step used to walk the columns.
            CustomerCount = 5;
            ColumnPageIndex = 0; 
            CustomerStartIndex = 6;
            //继续加载滚动区域
            int pageSize = argument.ColumnPageSize;
            // A value of zero or less keeps the base ColumnPageSize, so the caller can leave the
            // size unset.
            if (pageSize > 0)
            {
                this.ColumnPageSize = pageSize;
            }
            this.IsFirstQuery = false;
        }

        /// <summary>
        /// Since queryParams becomes the argument object itself, SID is also taken from the
        /// argument even though it is not listed below.
        /// </summary>
        public override void SetQueryParams(AllotDistQueryLinePageParam argument)
        {
            queryParams = argument;
            int pageSize = argument.ColumnPageSize;
            if (pageSize > 0)
            {
                this.ColumnPageSize = pageSize;
            }

            this.ColumnPageIndex = argument.ColumnPageIndex;
            queryParams.PTypeId = argument.PTypeId;
            queryParams.EID = argument.EID;
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.KINID = argument.KINID;
            queryParams.KOUTID = argument.KOUTID;
            queryParams.ColumnPageIndex = argument.ColumnPageIndex;
            queryParams.ShowTotal = argument.ShowTotal;
            queryParams.ShowQtyCj = argument.ShowQtyCj;
            queryParams.PCID = argument.PCID;
            queryParams.BrandIDs = argument.BrandIDs;
        }

        protected override DataTable Query(int first, int count)
        {
            //客户每一滚动页显示的数量
            int c = 0;
            // Unlike the list provider, this size is used in reporting mode too, so reports here
            // also get one column page at a time.
            c = this.ColumnPageSize;

            //first 和 count都是DataGrid传过来的
            decimal pageno = 1;
            if (count != 0)
            {
                // Converts the grid's zero-based first row into a one-based page number. For
                // example, first=40 and count=20 gives ceil(41/20)=3, and first=0 gives 1. When
                // count is 0, pageno stays 1, which avoids dividing by zero.
                pageno = Math.Ceiling(((decimal)first + 1) / (decimal)(count));
            }

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@PId", queryParams.PTypeId.AsEmptyIfNull());
            parameters.Add("@EId", queryParams.EID.AsEmptyIfNull());
            parameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            parameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            // KINID is an int here, so it is passed without AsEmptyIfNull.
            parameters.Add("@KINID", queryParams.KINID);
            parameters.Add("@KOUTID", queryParams.KOUTID.AsEmptyIfNull());
            // Converts the zero-based column page to one-based: ColumnPageIndex 0 becomes @aPageNo
            // 1.
            parameters.Add("@aPageNo", queryParams.ColumnPageIndex + 1);
            parameters.Add("@bCount", c);
            parameters.Add("@showTotal", queryParams.ShowTotal);
            parameters.Add("@showQtyCj", queryParams.ShowQtyCj);
            parameters.Add("@SID", queryParams.SID);
            parameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            parameters.Add("@BrandIDs", queryParams.BrandIDs.AsEmptyIfNull());
            parameters.Add("@PageNo", pageno);
            parameters.Add("@PageSize", count);
            // These two output parameters are read back after the procedure runs. @RowCount sets
            // the total row count for grid paging, and @StockColumnCount sets ColumnCount.
            parameters.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);

            using (var context = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Replaces both stored tables at once, so QueryData and QuerySumData always refer
                // to the latest call.
                table = context.ExecuteProcedureEx("Web_QueryADistLine", parameters);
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
            // Steps through the data columns in groups of five. Each group's first column names
            // the warehouse.
            for (int dtIndex = DtBeginIndex; dtIndex < DtEndIndex; dtIndex += CustomerCount)
            {
                string cap = cDt.Columns[dtIndex].ColumnName;
                // Drops the last four characters, which are the field suffix. For example,
                // "北仓入库数量" becomes "北仓".
                cap = cap.Substring(0, cap.Length - 4);
                // Each warehouse is added once; if the name would be empty once trimmed, that
                // group is skipped.
                if (!info.Captions.Contains(cap) && !string.Equals(cap, string.Empty))	//没有重复
                {
                    info.Captions.Add(cap);
                    // In reporting mode only the captions are collected, and no data fields are
                    // added.
                    if (!this.IsReporting)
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
              
                // The three suffixes are all needed, because a name ending in 数量差 does not end in
                // 数量. Only the values in the first summary row are used, and a summary table with
                // no rows adds nothing here.
                if (columName.EndsWith("数量") || columName.EndsWith("金额") || columName.EndsWith("数量差"))
                {
                    if (sumData.Rows.Count > 0)
                    {
                        items.Add(sumData.Columns[i].ColumnName, sumData.Rows[0][sumData.Columns[i].ColumnName]);
                    }
                }
            }
            // Added after the loop even when the summary has no rows; it is skipped only when
            // sumData is null.
            items.Add("_customercount", this.CustomerColCount);
        }
    }
}
