/*
 * Feeds the workshop material tree report from the stored procedure Web_WorkShopMaterial_List.
 * Query turns the grid's row offset and page size into a page number and sends the filters from
 * the page params. It reads back the row count and four totals through output parameters, and
 * GetResultTable adds a display column for unit conversion. SetOrders writes the sort clause into
 * queryParams.OrderBy, which the next Query sends. The totals stored in sumData are handed out
 * later by DoSum and AddSummaryItems, so those values come from the most recent Query.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.Tree
{
    [Serializable]
    public class WorkShopMaterialListDataProvider : SpDataProviderBase<WorkShopMaterialListPageParams>
    {
        public WorkShopMaterialListDataProvider(WorkShopMaterialListPageParams pageparam)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {

        }

        public override void SetQueryParams(WorkShopMaterialListPageParams argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// Serves one page of rows; first is a zero-based row offset and count is the page size.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters p = new SqlDbParameters();
            decimal currentPageIndex = 1;
            // A count of 0 keeps page 1, so there is no division by zero. Otherwise the page is
            // the ceiling of (first + 1) / count: first 40 and count 20 give ceil(41/20) = 3.
            if (count != 0)
            {
                currentPageIndex = Math.Ceiling((decimal)(first + 1) / count);
            }
            // Null strings are sent as empty strings, so the procedure gets no NULL for these
            // filters.
            p.Add("@OperatorId", queryParams.OperatorId);
            p.Add("@Parid", queryParams.ParId);
            p.Add("@SId", queryParams.SID.AsEmptyIfNull());
            p.Add("@PID", queryParams.PID.AsEmptyIfNull());
            p.Add("@WId", queryParams.WID.AsEmptyIfNull());
            p.Add("@DisplayStop", queryParams.DisplayStop);
            p.Add("@Date", queryParams.SearchDate);
            p.Add("@DisplayZero", queryParams.DisplayZero);
            p.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            p.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            p.Add("@PFullName", queryParams.FullName.AsEmptyIfNull());
            p.Add("@EntryCode", queryParams.EntryCode.AsEmptyIfNull());
            p.Add("@Standard", queryParams.Standard.AsEmptyIfNull());
            p.Add("@Type", queryParams.Type.AsEmptyIfNull());
            p.Add("@ProducingArea", queryParams.ProducingArea.AsEmptyIfNull());
            p.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            p.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
            p.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            p.Add("@PageNo", currentPageIndex);
            p.Add("@PageSize", count);
            // Output parameters: the procedure returns the total row count and the four column
            // totals here, and the totals use decimal(28,8).
            p.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);
            p.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            p.Add("@sum_kqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            p.Add("@sum_floatqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            p.Add("@sum_total", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            DataTable dataSource = null;
            using (var context = DbContextFactory.Create())
            {
                dataSource = GetResultTable(context.QueryDataTable("Web_WorkShopMaterial_List", p, null, null, CommandType.StoredProcedure));
            }
            // The output values can be read only after the procedure has run and the context has
            // been disposed.
            this.SetItemCount(p.Get<int>("@StockColumnCount"));
            // Cleared on every query, so an empty result leaves no totals. AddSummaryItems then
            // adds nothing.
            this.sumData.Clear();
            if (dataSource.Rows.Count > 0)
            {
                sumData.Add("qty", p.Get<decimal>("sum_qty"));
                sumData.Add("kqty", p.Get<decimal>("sum_kqty"));
                sumData.Add("floatqty", p.Get<decimal>("sum_floatqty"));
                sumData.Add("total", p.Get<decimal>("sum_total"));
            }
            return dataSource;
        }

        /// <summary>
        /// Adds a string column dwgx that shows each row's unit conversion, and returns the same
        /// table.
        /// </summary>
        public DataTable GetResultTable(DataTable dt)
        {
            dt.Columns.Add("dwgx", typeof(string));
            string bufullname;
            string kufullname;
            decimal sonnum = 0;
            decimal rate = 0;
            foreach (DataRow dr in dt.Rows)
            {
                bufullname = dr["bufullname"].ToString();
                kufullname = dr["kufullname"].ToString();
                sonnum = Convert.ToDecimal(dr["sonnum"]);
                rate = Convert.ToDecimal(dr["rate"]);
                // The text is built only when sonnum is 0, both unit names are non-empty and rate
                // is nonzero. For example, kufullname "box", rate 12 and bufullname "piece" give
                // "1box=12piece", with the rate formatted by the TranslateRate digit setting.
                // Every other row gets an empty string.
                if (sonnum == 0 && kufullname != "" && bufullname != "" && rate != 0)
                {
                    dr["dwgx"] = "1" + kufullname + "=" + TelriDor.Web.Config.DigitConfigSetting.FormaDigit(rate, DigitType.TranslateRate) + bufullname;
                }
                else
                {
                    dr["dwgx"] = "";
                }
            }
            return dt;
        }

        /// <summary>
        /// Only the first sort entry is examined.
        /// </summary>
        public override void SetOrders(DataOrder[] orders)
        {
            // IndexOf > 0 matches "rate" only after the field's first character. A field name that
            // begins with "rate" falls through to the later branches.
            if (orders[0].DataField.IndexOf("rate") > 0)
            {
                this.queryParams.OrderBy = "rate";
                base.SetOrders(orders);
            }
            else if (orders[0].DataField.IndexOf("dwgx") >= 0)
            {
                this.queryParams.OrderBy = "kufullname";
                base.SetOrders(orders);
            }
            else if (orders[0].BaseInfoExpand || orders[0].ReportFormlula)
            {
                // Expanded base-info and report-formula columns send no database sort and leave
                // ordering to the base class.
                this.queryParams.OrderBy = "";
                base.SetOrders(orders);
            }
            else
            {
                // Any other field is bracketed with each "]" doubled, so the name cannot close the
                // bracket early. For example, qty descending becomes " [qty] desc". This branch
                // does not call base.SetOrders.
                string asc = orders[0].Ascending ? "asc" : "desc";
                this.queryParams.OrderBy = " [" + orders[0].DataField.Replace("]", "]]") + "] " + asc;
            }
        }
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // sumData is filled only when the last query returned rows.
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("kqty", sumData["kqty"]);
                items.Add("floatqty", sumData["floatqty"]);
                items.Add("total", sumData["total"]);
            }
        }

        /// <summary>
        /// itemCount comes from the base rowCount entry "intRowCount" and defaults to 0. The totals
        /// are the ones stored by the last Query.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
    }
}
