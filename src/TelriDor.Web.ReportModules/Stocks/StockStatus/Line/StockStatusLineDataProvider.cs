/*
 * Serves one page of the stock status line report. Query turns the grid's row window into a page
 * number and sends it, with the filters, to Web_Stock_LineList. It reads back a row count and
 * seven totals through output parameters, then runs the rows through GetResultTable to add display
 * columns. SetOrders turns the grid's sort into the OrderBy string sent on the next Query, or
 * hands it to the base class. Query stores the totals in sumData, which DoSum and AddSummaryItems
 * later read, so the totals exist only after a query has run.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Line
{
    [Serializable]
    public class StockStatusLineDataProvider : SpDataProviderBase<StockStatusLinePageParam>
    {
        public StockStatusLineDataProvider(StockStatusLinePageParam pageparam) : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            this.IsFirstSkipQuery = false;

        }

        public override void SetQueryParams(StockStatusLinePageParam argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            // The page number is derived from first, the zero-based row offset, as ceil((first +
            // 1) / count). For example, first = 40 and count = 20 give ceil(2.05) = 3, the page
            // covering rows 40 to 59. When count is 0, page 1 is used and 0 is sent as the page
            // size.
            var pageIndex = (decimal)1;
            if (count != 0)
            {
                pageIndex = Math.Ceiling(((decimal)first + (decimal)1) / (decimal)count);
            }
            var parameter = new SqlDbParameters();
            // Unlike the distribute provider, this operator id comes from the page parameters,
            // whose constructor takes it from the session.
            parameter.Add("@OperatorId", this.queryParams.OperatorId);
            parameter.Add("@PId", this.queryParams.PID.AsEmptyIfNull());
            parameter.Add("@SId", this.queryParams.SID.AsEmptyIfNull());
            parameter.Add("@KId", this.queryParams.KID.AsEmptyIfNull());
            parameter.Add("@DisplayActual", this.queryParams.DisplayTrueStockData);
            parameter.Add("@DisplayStop", this.queryParams.DisplayStop);
            parameter.Add("@PriceType", this.queryParams.PriceType.AsEmptyIfNull());
            parameter.Add("@Date",this.queryParams.SearchDate);
            parameter.Add("@DisplayZero",this.queryParams.DisplayZero);
            parameter.Add("@DisplayAllot", this.queryParams.DisplayAllot);
            parameter.Add("@ItemID", this.queryParams.ItemID.AsEmptyIfNull());
            parameter.Add("@GoodsNumber", this.queryParams.GoodsNumber.AsEmptyIfNull());
            parameter.Add("@PFullName", this.queryParams.PFullName.AsEmptyIfNull());
            // Several procedure parameters are named differently from their properties: UserCode
            // maps to @PUserCode, EntryCode to @PEntryCode, ProducingArea to @PArea, and
            // DisplayPath further down to @vpathVisible.
            parameter.Add("@PUserCode", this.queryParams.UserCode.AsEmptyIfNull());
            parameter.Add("@pycode", this.queryParams.pycode.AsEmptyIfNull());
            parameter.Add("@PEntryCode", this.queryParams.EntryCode.AsEmptyIfNull());
            parameter.Add("@PArea", this.queryParams.ProducingArea.AsEmptyIfNull());
            parameter.Add("@Type", this.queryParams.Type.AsEmptyIfNull());
            parameter.Add("@Standard", this.queryParams.Standard.AsEmptyIfNull());
            parameter.Add("@vpathVisible", this.queryParams.DisplayPath);
            parameter.Add("@PCID", this.queryParams.PCID.AsEmptyIfNull());
            parameter.Add("@BrandID", this.queryParams.BrandID.AsEmptyIfNull());
            parameter.Add("@StockTypeID", this.queryParams.StockTypeID.AsEmptyIfNull());
            parameter.Add("@MinQty", this.queryParams.MinQty.AsEmptyIfNull());
            parameter.Add("@MaxQty", this.queryParams.MaxQty.AsEmptyIfNull());
            // OrderBy holds whatever SetOrders last wrote: empty, "stockunitrate", or a bracketed
            // column with a direction.
            parameter.Add("@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull());
            parameter.Add("@PageNo", pageIndex);
            parameter.Add("@PageSize", count);
            //库存列数
            parameter.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);
            // Each total is a decimal output parameter with precision 28 and scale 8, filled by
            // the procedure and read only after the call.
            parameter.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameter.Add("@sum_kqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameter.Add("@sum_allotqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameter.Add("@sum_allotkqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameter.Add("@sum_floatqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameter.Add("@sum_allotfloatqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameter.Add("@sum_total", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            DataTable dataSource = null;
            using (var helper = this.DbContextFactory.Create())
            {
                // The procedure is run as a stored procedure, and its table goes through
                // GetResultTable before the helper is disposed.
                dataSource = this.GetResultTable(helper.QueryDataTable("Web_Stock_LineList", parameter, null, 120, CommandType.StoredProcedure, true));
            }
            //设置总行数
            this.SetItemCount(parameter.Get<int>("@StockColumnCount"));
            // sumData is cleared on every query so that totals from an earlier query cannot
            // remain. When the page has no rows it stays empty, and AddSummaryItems then adds
            // nothing.
            sumData.Clear();
            if (dataSource.Rows.Count > 0)
            {
                sumData.Add("qty", parameter.Get<decimal>("sum_qty"));
                sumData.Add("kqty", parameter.Get<decimal>("sum_kqty"));
                sumData.Add("allotqty", parameter.Get<decimal>("sum_allotqty"));
                sumData.Add("allotkqty", parameter.Get<decimal>("sum_allotkqty"));
                sumData.Add("floatqty", parameter.Get<decimal>("sum_floatqty"));
                sumData.Add("allotfloatqty", parameter.Get<decimal>("sum_allotfloatqty"));
                sumData.Add("total", parameter.Get<decimal>("sum_total"));
            }

            return dataSource;
        }

        public DataTable GetResultTable(DataTable dt)
        {
            // Adds eight formatted string columns and six decimal columns to the procedure's
            // table, then fills them row by row.
            bool DoubleUnit = UserConfigSetting.DoubleUnit;
            dt.Columns.Add("dwgx", typeof(string));
            dt.Columns.Add("kunitrate", typeof(string));
            dt.Columns.Add("jj", typeof(string));
            dt.Columns.Add("jc", typeof(string));
            dt.Columns.Add("sjczkc", typeof(string));
            dt.Columns.Add("wtwjs", typeof(string));
            dt.Columns.Add("stwjs", typeof(string));
            dt.Columns.Add("sjyykc", typeof(string));
            dt.Columns.Add("sumjj", typeof(decimal));
            dt.Columns.Add("sumjc", typeof(decimal));
            dt.Columns.Add("sumsjczkc", typeof(decimal));
            dt.Columns.Add("sumwtwjs", typeof(decimal));
            dt.Columns.Add("sumstwjs", typeof(decimal));
            dt.Columns.Add("sumsjyykc", typeof(decimal));
            string baseunitfullname;//基本计量单位
            string stockunitfullname;//库存计量单位
            decimal stockunitrate;//基本计量单位换算率
            foreach (DataRow row in dt.Rows)
            {
                // The sum columns keep the raw decimal quantities, while the matching string
                // columns below hold the same values formatted for display.
                row["sumjj"] = row["borrowqty"];
                row["sumjc"] = row["lendqty"];
                row["sumsjczkc"] = row["sjczqty"];
                row["sumwtwjs"] = row["wnqty"];
                row["sumstwjs"] = row["snqty"];
                row["sumsjyykc"] = row["sjyyqty"];
                baseunitfullname = row["baseunitfullname"].ToString();
                stockunitfullname = row["stockunitfullname"].ToString();
                decimal sonnum = Convert.ToDecimal(row["sonnum"]);
                stockunitrate = Convert.ToDecimal(row["stockunitrate"]);
                // The unit relation text is built only for rows with sonnum 0, both unit names
                // present and a non-zero rate. For example, stock unit box, base unit pc and rate
                // 12 give "1box=12pc", with 12 formatted using the conversion-rate digit setting.
                // Every other row gets an empty string.
                if (sonnum == 0 && stockunitfullname != "" && baseunitfullname != "" && stockunitrate != 0)
                {
                    row["dwgx"] = "1" + stockunitfullname + "=" + DigitConfigSetting.FormaDigit(stockunitrate, DigitType.TranslateRate) + baseunitfullname;
                }
                else
                {
                    row["dwgx"] = "";
                }

                // kunitrate becomes 0 when either the rate or the quantity is zero. Otherwise the
                // quantity, rate and both unit names are passed to LimitConfig.Translate.
                if (Convert.ToDouble(row["stockunitrate"]) == 0 || Convert.ToDouble(row["qty"]) == 0)
                {
                    row["kunitrate"] = 0;
                }
                else
                {
                    row["kunitrate"] = TelriDor.Web.ReportModules.Common.ReportCommonSettings.LimitConfig.Translate(Convert.ToDecimal(row["qty"]), stockunitrate, baseunitfullname, stockunitfullname);
                }
                // Each quantity is formatted with the quantity digit setting and kept as text.
                row["jj"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["borrowqty"]), DigitType.Qty);
                row["jc"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["lendqty"]), DigitType.Qty);
                row["sjczkc"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["sjczqty"]), DigitType.Qty);
                row["wtwjs"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["wnqty"]), DigitType.Qty);
                row["stwjs"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["snqty"]), DigitType.Qty);
                row["sjyykc"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["sjyyqty"]), DigitType.Qty);
            }
            return dt;
        }

        /// <summary>
        /// Only the first sort order is examined, and three cases are handled.
        /// </summary>
        public override void SetOrders(DataOrder[] orders)
        {
            var NormalOrders = orders;
            if (NormalOrders == null || NormalOrders.Length == 0)
            {
                this.queryParams.OrderBy = "";
            }
            else
            {
                // kunitrate and dwgx are columns added in GetResultTable, not procedure columns,
                // so the procedure is asked to order by stockunitrate and the grid's orders are
                // kept in Orders. Because of the > 0 test, a field counts only when "rate" appears
                // after its first character, as in stockunitrate.
                if (NormalOrders[0].DataField.IndexOf("kunitrate") >= 0 || NormalOrders[0].DataField.IndexOf("rate") > 0 || NormalOrders[0].DataField == "dwgx")
                {
                    //因为要按库存单位的换算率先进行排序，然后才是按库存基本单位排序
                    this.queryParams.OrderBy = "stockunitrate";
                    this.Orders = orders;
                }
                else if (NormalOrders[0].BaseInfoExpand || NormalOrders[0].ReportFormlula)
                {
                    this.queryParams.OrderBy = "";
                    base.SetOrders(orders);
                }
                else
                {
                    // Otherwise the field is wrapped in brackets with any ] doubled, followed by
                    // asc or desc. For example, a descending sort on field a]b gives " [a]]b]
                    // desc".
                    var value = "";
                    value = NormalOrders[0].Ascending ? "asc" : "desc";
                    this.queryParams.OrderBy = " [" + NormalOrders[0].DataField.Replace("]", "]]") + "] " + value;
                }
            }
        }

        /// <summary>
        /// Totals are added only when the last Query returned rows and so filled sumData.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("kqty", sumData["kqty"]);
                items.Add("allotqty", sumData["allotqty"]);
                items.Add("allotkqty", sumData["allotkqty"]);
                items.Add("floatqty", sumData["floatqty"]);
                items.Add("allotfloatqty", sumData["allotfloatqty"]);
                items.Add("total", sumData["total"]);
            }
        }

        /// <summary>
        /// The item count is read from rowCount's intRowCount entry, defaulting to 0. The totals
        /// cached by the last Query are returned as they stand.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
    }
}
