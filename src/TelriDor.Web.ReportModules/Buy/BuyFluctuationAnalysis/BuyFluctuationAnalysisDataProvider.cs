/*
 * Supplies rows, expanded period columns and a summary row for the tree-form purchase fluctuation
 * report by calling the stored procedure Web_QueryBuyFluctuationAnalysisList. Query binds the row
 * paging, the period-column paging and every filter in queryParams. It stores both returned tables
 * in the table field and reports the row and period-column counts to the base provider.
 * ExpandColumn and AddSummaryItems then read that stored state, so they reflect whatever the
 * latest Query returned. SetQueryParams replaces the whole parameter object between queries and
 * marks later queries as not the first.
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
    public class BuyFluctuationAnalysisDataProvider : SpExpandColumnProvider<BuyFluctuationAnalysisPageParams>
    {
        /// <summary>
        /// Holds the procedure's result sets: index 0 is the detail rows and index 1 the summary
        /// row. Both stay null until a Query succeeds.
        /// </summary>
        private DataTable[] table = new DataTable[2];

        public BuyFluctuationAnalysisDataProvider(BuyFluctuationAnalysisPageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            this.queryParams = param;
            // Each expanded period spans two result columns, the quantity and amount pair that
            // ExpandColumn adds as data fields.
            this.CustomerCount = 2;
            this.ColumnPageIndex = 0;
            this.CustomerStartIndex = 12;
            // A non-positive ColumnPageSize leaves the base provider's column page size unchanged;
            // the parameter class defaults it to 10.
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
        public override void SetQueryParams(BuyFluctuationAnalysisPageParams argument)
        {
            // The whole argument replaces the stored filters, so every filter, not only the paging
            // values, takes effect on the next Query.
            this.queryParams = argument;
            int pageSize = argument.ColumnPageSize;
            if (pageSize > 0)
            {
                this.ColumnPageSize = pageSize;
            }

            this.queryParams.pageNo = argument.pageNo;

            this.IsFirstQuery = false;
            
        }

       

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            decimal pageNo = 1;
            if (count != 0)
            {
                // Converts the zero-based first-row offset into a one-based page number. First 20
                // and count 10 give ceil(21/10) = 3, and first 0 gives 1. With count 0 the page
                // stays 1 and the procedure is asked for a page size of 0.
                pageNo = Math.Ceiling((first + 1) / Convert.ToDecimal(count));
            }
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@PageNo", pageNo);
            parameters.Add("@PageSize", count);
            parameters.Add("@PeriodPageRows", ColumnPageSize);
            // pageNo in the parameters is zero-based, but the procedure takes a one-based period
            // page, hence the +1.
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
            // Both output values are read after the connection is disposed: the total row count
            // feeds the pager and the period column count feeds column paging.
            parameters.Add("@RowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            parameters.Add("@PeriodColumnCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            using (var cn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                table = cn.ExecuteProcedureEx("Web_QueryBuyFluctuationAnalysisList", parameters, null, 120, CommandType.StoredProcedure, true);
            }
            SetItemCount(parameters.Get<int>("@RowCount"));
            this.ColumnCount = parameters.Get<int>("@PeriodColumnCount");
            // If the procedure returns fewer than two result sets, both stored tables are reset to
            // null so that ExpandColumn and AddSummaryItems do nothing, and an empty table is
            // returned.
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

            // Steps two columns at a time between the base-class bounds DtBeginIndex and
            // DtEndIndex, so only the first column of each pair is inspected.
            for (var i = this.DtBeginIndex; i < this.DtEndIndex; i += this.CustomerCount)
            {
                string col = dataTable.Columns[i].ColumnName;
                // Drops the last two characters to form the period caption. For a column named
                // "A数量" the caption is "A", and the pair gets the data fields "A数量" and "A金额".
                col = col.Substring(0, col.Length - 2);
                // Duplicate and empty captions are skipped, so each period is listed once.
                if (!info.Captions.Contains(col) && !String.Equals(col, String.Empty))
                {
                    info.Captions.Add(col);
                    // In reporting mode only the caption is added, without its data fields.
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
            // Expects the summary table to hold at least one row, because Rows[0] is read for
            // every column and stored under that column's name.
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
            // After the summary values, adds the base provider's CustomerColCount under the key
            // "_customercount".
            items.Add("_customercount", this.CustomerColCount);
        }
    }

}
