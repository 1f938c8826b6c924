/*
 * Two providers feed the sales fluctuation report, one for the linear page and one for the tree
 * page. Each one's Query calls a stored procedure that pages rows and also pages period columns.
 * It keeps the returned result sets in the table field and reads the total row count and period
 * column count from output parameters. ExpandColumn and AddSummaryItems then read that cached
 * field, so they depend on Query having run first. If fewer than two result sets come back, both
 * read as null and those methods do nothing.
 */
using System;
using System.Linq;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.ReportModules.Common.ExpandColumn;

using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Sale.SaleFluctuationAnalysis
{
    /// <summary>
    /// Provider for the linear page, backed by Web_QuerySaleFluctuationAnalysisLine.
    /// </summary>
    [Serializable]
    public class SaleFluctuationAnalysisLineDataProvider : SpExpandColumnProvider<SaleFluctuationAnalysisLinePageParams>
    {
        /// <summary>
        /// The first element is the detail rows and the second is the summary rows from the last
        /// Query. Query replaces the array on each call.
        /// </summary>
        private DataTable[] table = new DataTable[2];
        /// <summary>
        /// 构造函数（的重载1）<br/>
        /// </summary>
        public SaleFluctuationAnalysisLineDataProvider(SaleFluctuationAnalysisLinePageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, false)
        {
            queryParams = param;
            // Each period is laid out as three columns, matching the three data fields
            // ExpandColumn adds per caption.
            CustomerCount = 3;
            ColumnPageIndex = 0;
            CustomerStartIndex = 13;
            var ColumnPageSize = param.ColumnPageSize;
            // Only a positive size overrides the provider's column page size; 0 or less keeps the
            // existing value.
            if (ColumnPageSize > 0)
            {
                this.ColumnPageSize = ColumnPageSize;
            }

        }

        /// <summary>
        /// Copies only MoneyType, ColumnPageSize and pageNo into the stored parameters. All other
        /// filters keep the values given to the constructor.
        /// </summary>
        public override void SetQueryParams(SaleFluctuationAnalysisLinePageParams argument)
        {
            this.queryParams.MoneyType = argument.MoneyType;

            var ColumnPageSize = argument.ColumnPageSize;
            if (ColumnPageSize > 0)
            {
                this.ColumnPageSize = ColumnPageSize;
            }

            this.queryParams.pageNo = argument.pageNo;
        }
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameter = new SqlDbParameters();
            decimal pageNo = 1;
            if (count != 0)
            {
                // Turns a zero-based row offset into a one-based page number. For first = 40 and
                // count = 20, Ceiling(41 / 20) = 3; for first = 0 it is 1. When count is 0 the
                // page stays 1 and the page size sent is 0.
                pageNo = Math.Ceiling((new decimal(first) + 1) / count);
            }
            parameter.Add("@OperatorID", SessionManager.EID);
            parameter.Add("@PageNo", pageNo);
            parameter.Add("@PageSize", count);
            parameter.Add("@PeriodPageRows", ColumnPageSize);
            // pageNo is zero-based for the column pager, while the procedure takes a one-based
            // period page.
            parameter.Add("@PeriodPageNo", queryParams.pageNo + 1);
            parameter.Add("@PIDs", queryParams.PIDs.AsEmptyIfNull());
            parameter.Add("@BrandIDs", queryParams.BrandIDs.AsEmptyIfNull());
            parameter.Add("@PCIDs", queryParams.PCIDs.AsEmptyIfNull());
            parameter.Add("@DealBIDs", queryParams.DealBIDs.AsEmptyIfNull());
            parameter.Add("@BIDs", queryParams.BIDs.AsEmptyIfNull());
            parameter.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());
            parameter.Add("@DIDs", queryParams.DIDs.AsEmptyIfNull());
            parameter.Add("@KIDs", queryParams.KIDs.AsEmptyIfNull());
            parameter.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull());
            parameter.Add("@SIDs", queryParams.SIDs.AsEmptyIfNull());
            parameter.Add("@PeriodType", queryParams.PeriodType);
            parameter.Add("@Year", queryParams.Year);
            parameter.Add("@Month", queryParams.Month);
            parameter.Add("@IsDeductShareFee", queryParams.IsDeductShareFee);
            parameter.Add("@MoneyType", queryParams.MoneyType);
            parameter.Add("@Parid", queryParams.Parid.AsEmptyIfNull());
            // These two output parameters return the total row count and the number of period
            // columns. They are read only after the procedure has run.
            parameter.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            parameter.Add("@PeriodColumnCount", 0, DbType.Int32, ParameterDirection.Output);
            using (IDbContext connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                table = TelriDor.DbConnection.CustomDapperExtensions.ExecuteProcedureEx(connection, "Web_QuerySaleFluctuationAnalysisLine", parameter, null, 120, CommandType.StoredProcedure, true);
            }
            // The total row count drives row paging, and ColumnCount records how many period
            // columns the procedure reported.
            SetItemCount(parameter.Get<int>("@RowCount"));
            this.ColumnCount = parameter.Get<int>("@PeriodColumnCount");
            // With fewer than two result sets, the field is reset to two nulls and an empty table
            // is returned. QueryData and QuerySumData then give null, so column expansion and
            // summaries are skipped.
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
            return table[0];
        }
        public DataTable QuerySumData()
        {
            return table[1];
        }
        /// <summary>
        /// Walks the detail columns from DtBeginIndex up to DtEndIndex, stepping three columns per
        /// period. Each caption is the first column's name with its last two characters removed.
        /// For example, "P1数量" gives "P1", which is then paired with the fields "P1数量", "P1金额" and
        /// "P1毛利". Empty or repeated captions are skipped. When IsReporting is true, only captions
        /// are added.
        /// </summary>
        public override void ExpandColumn(ColumnExpandInfo info)
        {
            info.Name = "Customer";
            DataTable dt = QueryData();
            if (dt == null)
            {
                return;
            }
            for (int i = DtBeginIndex; i < DtEndIndex; i = i + CustomerCount)
            {

                string columnName = dt.Columns[i].ColumnName;
                columnName = columnName.Substring(0, columnName.Length - 2);
                if (!info.Captions.Contains(columnName)
                 && !string.Equals(columnName, string.Empty))
                {
                    info.Captions.Add(columnName);
                    if (!IsReporting)
                    {
                        info.DataFields.Add(columnName + "数量");
                    }
                    if (!IsReporting)
                    {
                        info.DataFields.Add(columnName + "金额");
                    }
                    if (!IsReporting)
                    {
                        info.DataFields.Add(columnName + "毛利");
                    }
                    
                }
            }
        }

        /// <summary>
        /// Adds every column of the summary table's first row as a summary item keyed by its column
        /// name, then adds the per-period column count under "_customercount". It reads Rows[0], so
        /// a non-null summary table needs at least one row.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            DataTable dt = QuerySumData();
            if (dt == null)
            {
                return;
            }
            for (int i = 0; i < dt.Columns.Count ; i++)
            {
                string columnName = dt.Columns[i].ColumnName;
                items.Add(dt.Columns[i].ColumnName, dt.Rows[0][dt.Columns[i].ColumnName]);
            }
            items.Add("_customercount", CustomerColCount);
           
        }
    }

    /// <summary>
    /// Provider for the tree page, backed by Web_QuerySaleFluctuationAnalysisList. Paging, caching,
    /// column expansion and summaries work the same way as in the linear provider above.
    /// </summary>
    [Serializable]
    public class SaleFluctuationAnalysisDataProvider : SpExpandColumnProvider<SaleFluctuationAnalysisPageParams>
    {
        private DataTable[] table= new DataTable[2];
        /// <summary>
        /// 构造函数（的重载1）<br/>
        /// </summary>
        public SaleFluctuationAnalysisDataProvider(SaleFluctuationAnalysisPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param ,true)
        {
            queryParams = param;
            CustomerCount = 3;
            ColumnPageIndex = 0;
            CustomerStartIndex = 13;
            var ColumnPageSize = param.ColumnPageSize;
            if (ColumnPageSize > 0)
            {
                this.ColumnPageSize = ColumnPageSize;
            }
        }

        /// <summary>
        /// Unlike the linear provider, this takes the whole argument as the new parameter object,
        /// so every filter changes with each call.
        /// </summary>
        public override void SetQueryParams(SaleFluctuationAnalysisPageParams argument)
        {         
            this.queryParams = argument;

            var ColumnPageSize = argument.ColumnPageSize;
            if (ColumnPageSize > 0)
            {
                this.ColumnPageSize = ColumnPageSize;
            }

            this.queryParams.pageNo = argument.pageNo;
            // Marks later loads as follow-up queries rather than the first.
            IsFirstQuery = false;
        }


        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameter = new SqlDbParameters();
            decimal pageNo = 1;
            if (count != 0)
            {
                // Same conversion as the linear provider: rows 40–59 at page size 20 give page 3.
                pageNo = Math.Ceiling((new decimal(first) + 1) / count);
            }
            parameter.Add("@OperatorID", SessionManager.EID);
            parameter.Add("@PageNo", pageNo);
            parameter.Add("@PageSize", count);
            parameter.Add("@PeriodPageRows", ColumnPageSize);
            parameter.Add("@PeriodPageNo", queryParams.pageNo+1);
            parameter.Add("@PIDs", queryParams.PIDs.AsEmptyIfNull());
            parameter.Add("@BrandIDs", queryParams.BrandIDs.AsEmptyIfNull());
            parameter.Add("@PCIDs", queryParams.PCIDs.AsEmptyIfNull());
            parameter.Add("@DealBIDs", queryParams.DealBIDs.AsEmptyIfNull());
            parameter.Add("@BIDs", queryParams.BIDs.AsEmptyIfNull());
            parameter.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());
            parameter.Add("@DIDs", queryParams.DIDs.AsEmptyIfNull());
            parameter.Add("@KIDs", queryParams.KIDs.AsEmptyIfNull());
            parameter.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull());
            parameter.Add("@SIDs", queryParams.SIDs.AsEmptyIfNull());
            parameter.Add("@PeriodType", queryParams.PeriodType);
            parameter.Add("@Year", queryParams.Year);
            parameter.Add("@Month", queryParams.Month);
            parameter.Add("@IsDeductShareFee", queryParams.IsDeductShareFee);
            parameter.Add("@MoneyType", queryParams.MoneyType);
            parameter.Add("@Parid", queryParams.Parid.AsEmptyIfNull());
            parameter.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            parameter.Add("@PeriodColumnCount", 0, DbType.Int32, ParameterDirection.Output);
            using (IDbContext connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                table = TelriDor.DbConnection.CustomDapperExtensions.ExecuteProcedureEx(connection, "Web_QuerySaleFluctuationAnalysisList", parameter, null, 120, CommandType.StoredProcedure, true);
            }
            SetItemCount(parameter.Get<int>("@RowCount"));
            this.ColumnCount = parameter.Get<int>("@PeriodColumnCount");
            // Falls back to an empty result and null cached tables exactly as the linear provider
            // does.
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
            return table[0];
        }
        public DataTable QuerySumData()
        {
            return table[1];
        }
        /// <summary>
        /// Strips two characters from every third column name to form period captions, and adds
        /// three data fields per new caption unless IsReporting is true.
        /// </summary>
        public override void ExpandColumn(ColumnExpandInfo info)
        {
            info.Name = "Customer";
            DataTable dt = QueryData();
            if (dt == null)
            {
                return;
            }
            for (int i = DtBeginIndex; i < DtEndIndex; i = i + CustomerCount)
            {
               
                string columnName = dt.Columns[i].ColumnName;
                columnName = columnName.Substring(0, columnName.Length - 2);
                if (!info.Captions.Contains(columnName)
                 && !string.Equals(columnName, string.Empty))
                {
                    info.Captions.Add(columnName);
                    if (!IsReporting)
                    {
                        info.DataFields.Add(columnName + "数量");
                    }
                    if (!IsReporting)
                    {
                        info.DataFields.Add(columnName + "金额");
                    }
                    if (!IsReporting)
                    {
                        info.DataFields.Add(columnName + "毛利");
                    }
                    
                }
            }
        }

        /// <summary>
        /// Copies the first summary row into the summary items, then appends "_customercount".
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            DataTable dt = QuerySumData();
            if (dt == null)
            {
                return;
            }
            for (int i = 0; i < dt.Columns.Count ; i++)
            {
                string columnName = dt.Columns[i].ColumnName;
                items.Add(dt.Columns[i].ColumnName, dt.Rows[0][dt.Columns[i].ColumnName]);
            }
            items.Add("_customercount", CustomerColCount);
        }
    }
}
