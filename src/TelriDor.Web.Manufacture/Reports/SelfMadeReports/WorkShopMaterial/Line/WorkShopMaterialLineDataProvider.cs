/*
 * Runs a paged stored procedure for the workshop material line report. It adds a unit-relation
 * text column to each returned row and keeps the procedure's grand totals. Query turns the grid's
 * row offset into a page number and passes every filter from queryParams. It reads the total row
 * count and four decimal sums from output parameters. It stores those sums in sumData, which
 * AddSummaryItems and DoSum later read. SetQueryParams must assign queryParams before Query runs.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.BasicConfigModules.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.Line
{
    [Serializable]
    public class WorkShopMaterialLineDataProvider : SpDataProviderBase<WorkShopMaterialLinePageParams>
    {
        public WorkShopMaterialLineDataProvider(WorkShopMaterialLinePageParams pageparam)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            this.IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(WorkShopMaterialLinePageParams argument)
        {
            // Query reads every filter from this field, so it must be assigned first.
            queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            // Turns a zero-based row offset into a one-based page number. For example, first=40
            // and count=20 gives ceil(41/20)=3. A count of 0 keeps page 1 and avoids dividing by
            // zero.
            decimal pageIndex = 1M;
            if (count != 0)
            {
                pageIndex = Math.Ceiling(Convert.ToDecimal(first + 1) / Convert.ToDecimal(count));
            }

            var dbParams = new DbConnection.SqlDbParameters();

            dbParams.Add("@OperatorId", queryParams.OperatorId);
            // String filters pass through AsEmptyIfNull, while the boolean, date and operator
            // values go in as they are.
            dbParams.Add("@SId", queryParams.SID.AsEmptyIfNull());
            dbParams.Add("@PId", queryParams.PID.AsEmptyIfNull());
            dbParams.Add("@WId", queryParams.WID.AsEmptyIfNull());
            dbParams.Add("@DisplayStop", queryParams.DisplayStop);
            dbParams.Add("@Date", queryParams.SearchDate);
            dbParams.Add("@DisplayZero", queryParams.DisplayZero);
            dbParams.Add("@ItemID", queryParams.ItemID.AsEmptyIfNull());
            dbParams.Add("@GoodsNumber", queryParams.GoodsNumber.AsEmptyIfNull());
            dbParams.Add("@PFullName", queryParams.FullName.AsEmptyIfNull());
            dbParams.Add("@PyCode", queryParams.PyCode.AsEmptyIfNull());
            dbParams.Add("@PUserCode", queryParams.UserCode.AsEmptyIfNull());
            dbParams.Add("@PEntryCode", queryParams.EntryCode.AsEmptyIfNull());
            dbParams.Add("@PArea", queryParams.ProducingArea.AsEmptyIfNull());
            dbParams.Add("@Type", queryParams.Type.AsEmptyIfNull());
            dbParams.Add("@Standard", queryParams.Standard.AsEmptyIfNull());
            dbParams.Add("@vpathVisible", queryParams.DisplayPath);
            dbParams.Add("@PCID", queryParams.PCID.AsEmptyIfNull());

            dbParams.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            dbParams.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());

            dbParams.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            dbParams.Add("@PageNo", pageIndex);
            dbParams.Add("@PageSize", count);
            // After the call, this output is handed to SetItemCount as the total number of items
            // across all pages.
            dbParams.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);

            // These decimal outputs, with precision 28 and scale 8, carry totals for the whole
            // query, not only the current page.
            dbParams.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            dbParams.Add("@sum_kqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            dbParams.Add("@sum_floatqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            dbParams.Add("@sum_total", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            DataTable result = null;

            using (var dbContext = DbContextFactory.Create())
            {
                // Rows go through GetResultTable before they are returned. Output parameters are
                // read only after the context has been disposed.
                result = GetResultTable(dbContext.QueryDataTable("Web_WorkShopMaterial_Line", dbParams, commandType: CommandType.StoredProcedure));
            }
            SetItemCount(dbParams.Get<int>("@StockColumnCount"));

            // Cleared on every query so that totals from an earlier call do not stay. When the
            // page has no rows, sumData stays empty and AddSummaryItems adds nothing.
            sumData.Clear();
            if (result.Rows.Count > 0)
            {
                sumData.Add("qty", dbParams.Get<decimal>("sum_qty"));
                sumData.Add("kqty", dbParams.Get<decimal>("sum_kqty"));
                sumData.Add("floatqty", dbParams.Get<decimal>("sum_floatqty"));
                sumData.Add("total", dbParams.Get<decimal>("sum_total"));
            }

            return result;
        }

        /// <summary>
        /// Adds a dwgx column that describes how the stock unit relates to the base unit. For
        /// example, stock unit "box", rate 12 and base unit "piece" give "1box=12piece", with the
        /// rate formatted by FormaDigit using the TranslateRate digits. The table must contain
        /// baseunitfullname, stockunitfullname, sonnum and stockunitrate. The two numeric columns
        /// must hold values Convert.ToDecimal accepts.
        /// </summary>
        public DataTable GetResultTable(DataTable dt)
        {
            dt.Columns.Add("dwgx");
            string baseunitfullname, stockunitfullname;
            decimal rate = default(decimal), sonnum = default(decimal);
            foreach (DataRow r in dt.Rows)
            {
                baseunitfullname = r["baseunitfullname"].ToString();
                stockunitfullname = r["stockunitfullname"].ToString();
                sonnum = Convert.ToDecimal(r["sonnum"]);
                rate = Convert.ToDecimal(r["stockunitrate"]);
                // Text is built only when sonnum is 0, both unit names are non-empty and the rate
                // is non-zero. Any other row gets an empty string.
                if (sonnum == 0 && stockunitfullname != "" && baseunitfullname != "" && rate != 0)
                {
                    r["dwgx"] = "1" + stockunitfullname + "=" + rate.FormaDigit(DigitType.TranslateRate) + baseunitfullname;
                }
                else
                {
                    r["dwgx"] = "";
                }
            }
            return dt;
        }

        /// <summary>
        /// The keys must match those Query stored. Nothing is added when Query found no rows.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("kqty", sumData["kqty"]);
                items.Add("floatqty", sumData["floatqty"]);
                items.Add("total", sumData["total"]);
            }
        }

        /// <summary>
        /// The count comes from rowCount's "intRowCount" entry, defaulting to 0. The totals are
        /// whatever the last Query left in sumData.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }
    }
}
