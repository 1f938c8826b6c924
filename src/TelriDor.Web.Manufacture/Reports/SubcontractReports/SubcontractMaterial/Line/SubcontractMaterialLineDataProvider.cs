/*
 * Serves the line report's rows in pages from the Web_SearchSubcontractMaterialLine stored
 * procedure. Query turns the grid's first/count window into a page number and sends the filters
 * held in queryParams. It reads back the total count and four sums from output parameters, and
 * GetResultTable post-processes the rows. SetOrders rewrites queryParams.OrderBy, which the next
 * Query sends to the procedure. AddSummaryItems and DoSum expose the sumData filled by the most
 * recent Query, so sums stay empty until a Query has returned rows.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Line
{
    [Serializable]
    public class SubcontractMaterialLineDataProvider : SpDataProviderBase<SubcontractMaterialLinePageParams>
    {
        public SubcontractMaterialLineDataProvider(SubcontractMaterialLinePageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        public override void SetQueryParams(SubcontractMaterialLinePageParams argument)
        {
            // Keeps the argument object itself, so later SetOrders changes go into this same
            // instance.
            queryParams = argument;
        }


        protected override DataTable Query(int first, int count)
        {
            var parm = new SqlDbParameters();
            // The page is 1-based, taken from the 0-based first row. For example, first = 40 and
            // count = 20 give ceil(41/20) = 3. When count is 0 the page stays 1 and PageSize is
            // sent as 0.
            decimal iPageNo = 1;
            if (count != 0)
            {
                iPageNo = Math.Ceiling((first + 1.0M) / count);
            }
            parm.Add("@OperatorId", SessionManager.EID);
            parm.Add("@SIds", queryParams.SId.AsEmptyIfNull());
            parm.Add("@PID", queryParams.PID.AsEmptyIfNull());
            parm.Add("@DealBIds", queryParams.DealBId.AsEmptyIfNull());
            parm.Add("@PCIDs", queryParams.PcId.AsEmptyIfNull());
            parm.Add("@BrandIDs", queryParams.BrandId.AsEmptyIfNull());
            parm.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
            parm.Add("@SearchDate", queryParams.SearchDate.AsEmptyIfNull());
            parm.Add("@DisplayStop", queryParams.DisplayStop);
            parm.Add("@DisplayZero", queryParams.DisplayZero);
            parm.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            // Item ID and goods number are trimmed, unlike the other text filters.
            parm.Add("@ItemID", queryParams.ItemID.AsEmptyTrimIfNull());
            parm.Add("@GoodsNumber", queryParams.GoodsNumber.AsEmptyTrimIfNull());
            parm.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            parm.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            parm.Add("@PyCode", queryParams.PyCode.AsEmptyIfNull());
            parm.Add("@EntryCode", queryParams.EntryCode.AsEmptyIfNull());
            parm.Add("@Standard", queryParams.Standard.AsEmptyIfNull());
            parm.Add("@Type", queryParams.Type.AsEmptyIfNull());
            parm.Add("@ProducingArea", queryParams.ProducingArea.AsEmptyIfNull());
            parm.Add("@PageNo", iPageNo);
            parm.Add("@PageSize", count);
            // These are output parameters. The sums are declared as precision 28, scale 8, and all
            // of them are read only after the procedure has run.
            parm.Add("@ColumnCount", 0, DbType.Int32, ParameterDirection.Output);
            parm.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parm.Add("@sum_kqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parm.Add("@sum_floatqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parm.Add("@sum_total", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //结果表
            DataTable dtResult;
            using (var statement = DbContextFactory.Create())
            {
                dtResult = GetResultTable(
                    statement.QueryDataTable("Web_SearchSubcontractMaterialLine", parm, null, null, CommandType.StoredProcedure));
            }

            SetItemCount(parm.Get<int>("@ColumnCount"));
            // Clearing on every query means an empty result leaves no stale sums, so
            // AddSummaryItems adds nothing for it.
            sumData.Clear();
            if (dtResult.Rows.Count <= 0) return dtResult;
            sumData.Add("qty", parm.Get<decimal>("sum_qty"));
            sumData.Add("kqty", parm.Get<decimal>("sum_kqty"));
            sumData.Add("floatqty", parm.Get<decimal>("sum_floatqty"));
            sumData.Add("total", parm.Get<decimal>("sum_total"));
            return dtResult;
        }

        /// <summary>
        /// Adds a dwgx text column describing the unit relation. For example, kufullname "box",
        /// rate 12 and bufullname "piece" give "1box=12piece", with the rate formatted using
        /// TranslateRate digits.
        /// </summary>
        public DataTable GetResultTable(DataTable dt)
        {
            dt.Columns.Add("dwgx", typeof(string));
            bool doubleUnit = UserConfigSetting.DoubleUnit;
            foreach (DataRow dr in dt.Rows)
            {
                // When double unit is off, rows with children lose bufullname before dwgx is
                // built.
                if (!doubleUnit && dr["sonnum"].ToString() != "0")
                {
                    dr["bufullname"] = "";
                }

                // A zero rate means there is no second unit, so the relation text is left empty.
                if (Convert.ToDouble(dr["rate"]) == 0)
                {
                    dr["dwgx"] = "";
                }

                else
                {
                    dr["dwgx"] = "1" + dr["kufullname"] + "=" + DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["rate"]), TelriDor.DigitType.TranslateRate) + dr["bufullname"];
                }

                // Rows with children always end with empty unit texts, overriding whatever the
                // steps above produced.
                if (Convert.ToDecimal(dr["sonnum"]) != 0)
                {
                    dr["dwgx"] = "";
                    dr["bufullname"] = "";
                    dr["kufullname"] = "";
                }
            }
            return dt;
        }

        /// <summary>
        /// Only the first order entry is used. Fields containing "rate" sort by rate, dwgx sorts by
        /// kufullname, and expanded base-info or report-formula columns clear OrderBy before
        /// deferring to the base class.
        /// </summary>
        public override void SetOrders(DataOrder[] orders)
        {
            if (orders[0].DataField.IndexOf("rate", StringComparison.Ordinal) > 0)
            {
                queryParams.OrderBy = " rate ";
                base.SetOrders(orders);
                return;
            }
            if (orders[0].DataField.IndexOf("dwgx", StringComparison.Ordinal) >= 0)
            {
                queryParams.OrderBy = " kufullname ";
                base.SetOrders(orders);
                return;
            }
            if (orders[0].BaseInfoExpand || orders[0].ReportFormlula)
            {
                queryParams.OrderBy = "";
                base.SetOrders(orders);
                return;
            }
            var dir = orders[0].Ascending ? "asc" : "desc";

            // The field is bracket-quoted, with any ] doubled. For example, "a]b" descending
            // becomes " [a]]b] desc".
            queryParams.OrderBy = " [" + orders[0].DataField.Replace("]", "]]") + "] " + dir;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count <= 0)
                return;
            items.Add("qty", sumData["qty"]);
            items.Add("kqty", sumData["kqty"]);
            items.Add("floatqty", sumData["floatqty"]);
            items.Add("total", sumData["total"]);
        }
        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count comes from the rowCount entry "intRowCount", defaulting to 0 when it
            // is absent.
            itemCount = rowCount.GetValue("intRowCount", 0);
            return sumData;
        }
    }
}
