/*
 * Supplies rows, expanded period columns and a summary row for the linear-form purchase
 * fluctuation report by calling Web_QueryBuyFluctuationAnalysisLine with the same parameter set as
 * the tree provider. Query binds the row paging, the period-column paging and the filters kept in
 * queryParams. It stores both result sets in the table field and reports the row and period-column
 * counts to the base provider. ExpandColumn and AddSummaryItems then read that stored state.
 * Unlike the tree provider, SetQueryParams keeps the filters given at construction and updates
 * only the money type and the paging values.
 */
using System;
using System.Linq;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using System.Data.SqlClient;
using TelriDor.DbConnection;
using Galbenia;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Buy.BuyFluctuationAnalysis
{
    [Serializable]
    public class BuyFluctuationAnalysisLineDataProvider : SpExpandColumnProvider<BuyFluctuationAnalysisLinePageParams>
    {
        /// <summary>
        /// Index 0 holds the detail rows and index 1 the summary row from the latest Query; both
        /// are null until then.
        /// </summary>
        private DataTable[] table = new DataTable[2];

        /// <summary>
        /// Passes false as the base constructor's third argument, where the tree provider passes
        /// true.
        /// </summary>
        public BuyFluctuationAnalysisLineDataProvider(BuyFluctuationAnalysisLinePageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, false)
        {
            this.queryParams = param;
            // Each expanded period is a pair of result columns, matching the two data fields
            // ExpandColumn adds for each caption.
            this.CustomerCount = 2;
            this.ColumnPageIndex = 0;
            this.CustomerStartIndex = 12;
            // ColumnPageSize is applied only when it is positive; otherwise the base provider
            // keeps its own value.
            int pageSize = param.ColumnPageSize;
            if (pageSize > 0)
            {
                this.ColumnPageSize = pageSize;
            }
        }

        /// <summary>
        /// 拆分columnpagesize
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(BuyFluctuationAnalysisLinePageParams argument)
        {
            // Only MoneyType and the paging values are copied into the existing queryParams. Year,
            // month, period type and the ID filters stay as they were when the provider was built.
            this.queryParams.MoneyType = argument.MoneyType;
            int pageSize = argument.ColumnPageSize;
            if (pageSize > 0)
            {
                this.ColumnPageSize = pageSize;
            }
            this.queryParams.pageNo = argument.pageNo;
        }



        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            decimal pageNo = 1;
            if (count != 0)
            {
                // Computes a one-based page number from the zero-based offset. First 0 and count
                // 50 give 1, and first 100 and count 50 give ceil(101/50) = 3. A count of 0 leaves
                // the page at 1.
                pageNo = Math.Ceiling((first + 1) / Convert.ToDecimal(count));
            }
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@PageNo", pageNo);
            parameters.Add("@PageSize", count);
            parameters.Add("@PeriodPageRows", ColumnPageSize);
            // Converts the zero-based pageNo into the procedure's one-based period page.
            parameters.Add("@PeriodPageNo", queryParams.pageNo + 1);
            parameters.Add("@PIDs", this.queryParams.PIDs.AsEmptyIfNull());
            parameters.Add("@BrandIDs", this.queryParams.BrandIDs.AsEmptyIfNull());
            parameters.Add("@PCIDs", this.queryParams.PCIDs.AsEmptyIfNull());
            parameters.Add("@DealBIDs", this.queryParams.DealBIDs.AsEmptyIfNull());
            parameters.Add("@BIDs", this.queryParams.BIDs.AsEmptyIfNull());
            parameters.Add("@EIDs", this.queryParams.EIDs.AsEmptyIfNull());
            parameters.Add("@DIDs", this.queryParams.DIDs.AsEmptyIfNull());
            parameters.Add("@KIDs", this.queryParams.KIDs.AsEmptyIfNull());
            parameters.Add("@BillTypes", this.queryParams.BillTypes.AsEmptyIfNull());
            parameters.Add("@SIDs", this.queryParams.SIDs.AsEmptyIfNull());
            parameters.Add("@PeriodType", this.queryParams.PeriodType);
            parameters.Add("@Year", this.queryParams.Year);
            parameters.Add("@Month", this.queryParams.Month);
            parameters.Add("@MoneyType", this.queryParams.MoneyType);
            parameters.Add("@Parid", this.queryParams.Parid.AsEmptyIfNull());
            parameters.Add("@RowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            parameters.Add("@PeriodColumnCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            using (var cn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                table = cn.ExecuteProcedureEx("Web_QueryBuyFluctuationAnalysisLine", parameters, null, 120, CommandType.StoredProcedure, true);
            }
            // Output values are read after the connection is disposed: the total row count goes to
            // the pager and the period column count to column paging.
            SetItemCount(parameters.Get<int>("@RowCount"));
            this.ColumnCount = parameters.Get<int>("@PeriodColumnCount");

            // If fewer than two result sets come back, both stored tables are cleared to null so
            // the expand and summary methods return early, and an empty table is returned.
            if (table.Count() < 2)
            {
                table = new DataTable[2];
                table[0] = null;
                table[1] = null;
                return new DataTable();
            }

            return table[0];
        }

        public DataTable QueryData()
        {
            return this.table[0];
        }

        public DataTable QuerySumData()
        {
            return this.table[1];
        }

        public override void ExpandColumn(ColumnExpandInfo info)
        {
            info.Name = "Customer";
            DataTable dataTable = this.QueryData();
            if (dataTable == null)
            {
                return;
            }

            // Walks the base-class column range two columns at a time, inspecting only the first
            // column of each pair.
            for (var i = this.DtBeginIndex; i < this.DtEndIndex; i += this.CustomerCount)
            {
                string col = dataTable.Columns[i].ColumnName;
                // Removes the last two characters to form the caption, so a column named "A数量"
                // gives "A".
                col = col.Substring(0, col.Length - 2);
                // Skips empty and already-added captions, so each period is listed once.
                if (!info.Captions.Contains(col) && !String.Equals(col, String.Empty))
                {
                    info.Captions.Add(col);
                    // In reporting mode captions are added without their two data fields.
                    if (!this.IsReporting)
                    {
                        info.DataFields.Add(col + "数量");
                    }
                    if (!this.IsReporting)
                    {
                        info.DataFields.Add(col + "金额");
                    }

                }

            }

        }

        /// <summary>
        /// 添加汇总行
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Requires at least one summary row, because Rows[0] is read for each column and
            // stored under that column's name.
            DataTable dataTable = this.QuerySumData();
            if (dataTable == null)
            {
                return;
            }

            for (int i = 0; i < dataTable.Columns.Count; i++)
            {
                string ss_colname = dataTable.Columns[i].ColumnName;
                items.Add(dataTable.Columns[i].ColumnName, dataTable.Rows[0][dataTable.Columns[i].ColumnName]);
            }
            // CustomerColCount from the base provider is added last, under "_customercount".
            items.Add("_customercount", this.CustomerColCount);
        }

    }

}
