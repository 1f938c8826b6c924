/*
 * Serves the virtual stock status detail grid from the stored procedure
 * Gp_VirtualStockStatus_Details. The page parameters are copied into queryParams by
 * SetQueryParams, and SetOrders turns a grid sort into an OrderBy string. Query then sends all of
 * them, plus the page number and size, to the procedure. The first result set becomes the grid
 * rows once display columns are added. The second result set fills sumData, which DoSum and
 * AddSummaryItems then hand to the grid footer. Translating and MyFormat are static helpers for
 * showing a quantity split into two units.
 */
namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Details
{
    using Galbenia.Web.Script;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.DataProviderQuery;
    using TelriDor.Web.Core.Pages;
    using System;
    using System.Data;
    using DbType = System.Data.DbType;
    using System.Text.RegularExpressions;

    [Serializable]
    public class DetailsVirtualStockLineDataProvider : SpDataProviderBase<DetailsVirtualStockLinePageParam>
    {
        /// <summary>
        /// The connection string comes from the session. The base class interprets the third
        /// argument and IsFirstSkipQuery.
        /// </summary>
        public DetailsVirtualStockLineDataProvider(DetailsVirtualStockLinePageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            this.IsFirstSkipQuery = false;
        }

        /// <summary>
        /// OrderBy is not copied here; SetOrders sets it on the same queryParams before Query reads
        /// it.
        /// </summary>
        public override void SetQueryParams(DetailsVirtualStockLinePageParam argument)
        {
            this.queryParams.PID = argument.PID;
            this.queryParams.KID = argument.KID;
            this.queryParams.SID = argument.SID;
            this.queryParams.UnitConvert = argument.UnitConvert;
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.ShowStockStop = argument.ShowStockStop;
        }

        protected override DataTable Query(int first, int count)
        {
            // The procedure pages by 1-based page number, not by row offset. For example, first=40
            // and count=20 gives ceil(41/20) = 3. A count of 0 keeps page 1.
            decimal pageno = 1M;
            if (count != 0)
            {
                pageno = Math.Ceiling(Convert.ToDecimal((decimal)first + 1) / ((decimal)count));
            }
            // This fixed list of bill types is always sent as @billtype. The page parameters
            // cannot change it.
            string str = "11,45,305,160,140,142,215,402,403";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@KID", this.queryParams.KID.AsEmptyIfNull());
            parameters.Add("@showzeroqty", 1);
            parameters.Add("@SID", this.queryParams.SID.AsEmptyIfNull());
            parameters.Add("@virtualqtysql", UserConfigSetting.VirtualQtySQL);
            parameters.Add("@unitconvert", this.queryParams.UnitConvert.AsEmptyIfNull());
            parameters.Add("@billtype", str);
            parameters.Add("@startdate", this.queryParams.StartDate.AsEmptyIfNull());
            parameters.Add("@enddate", this.queryParams.EndDate.AsEmptyIfNull());
            parameters.Add("@showstockstop", this.queryParams.ShowStockStop.AsEmptyIfNull());
            parameters.Add("@PID", this.queryParams.PID.AsEmptyIfNull());
            parameters.Add("@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull());
            parameters.Add("@PageNo", pageno);
            parameters.Add("@PageSize", count);
            // This output parameter is read back after the procedure has run and becomes the
            // grid's item count.
            parameters.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output, null, null, null);
            DataTable[] resultList = null;
            using (IDbContext context = base.DbContextFactory.Create())
            {
                resultList = context.ExecuteProcedureEx("Gp_VirtualStockStatus_Details", parameters, null, null, CommandType.StoredProcedure, true);
            }
            // The procedure must return at least two tables: index 0 holds the rows and index 1
            // holds the totals.
            resultList[0] = this.GetResultTable(resultList[0]);
            this.SetItemCount(parameters.Get<int>("@StockColumnCount"));
            // sumData is cleared and refilled only when a totals row exists. With no totals row,
            // the values from the previous call stay in place.
            if (resultList[1].Rows.Count > 0)
            {
                this.sumData.Clear();
                this.sumData.Add("sum_zmqty", resultList[1].Rows[0]["sum_zmqty"]);
                this.sumData.Add("sum_xnkcqty", resultList[1].Rows[0]["sum_xnkcqty"]);
                this.sumData.Add("sum_rkqty", resultList[1].Rows[0]["sum_rkqty"]);
                this.sumData.Add("sum_ckqty", resultList[1].Rows[0]["sum_ckqty"]);
                this.sumData.Add("sum_kfhdqty", resultList[1].Rows[0]["sum_kfhdqty"]);
                this.sumData.Add("sum_ycgdhqty", resultList[1].Rows[0]["sum_ycgdhqty"]);
                this.sumData.Add("sum_yxsdhqty", resultList[1].Rows[0]["sum_yxsdhqty"]);
                this.sumData.Add("sum_kxsdhqty", resultList[1].Rows[0]["sum_kxsdhqty"]);
            }
            return resultList[0];
        }

        /// <summary>
        /// Adds display columns under the grid's field names, then copies each raw procedure
        /// quantity into them, formatted with the Qty digit setting. For example, the procedure's
        /// virtualqty shows as xnkcqty. Add throws if the procedure already returns a column with
        /// one of these names.
        /// </summary>
        public DataTable GetResultTable(DataTable dt)
        {
            dt.Columns.Add("unitrelationship", typeof(string));
            dt.Columns.Add("fzsl1", typeof(string));
            dt.Columns.Add("fzsl2", typeof(string));
            dt.Columns.Add("zmqty", typeof(decimal));
            dt.Columns.Add("jj", typeof(decimal));
            dt.Columns.Add("jc", typeof(decimal));
            dt.Columns.Add("sjczkc", typeof(decimal));
            dt.Columns.Add("rkqty", typeof(decimal));
            dt.Columns.Add("ckqty", typeof(decimal));
            dt.Columns.Add("kfhdqty", typeof(decimal));
            dt.Columns.Add("ycgdhqty", typeof(decimal));
            dt.Columns.Add("yxsdhqty", typeof(decimal));
            dt.Columns.Add("kxsdhqty", typeof(decimal));
            dt.Columns.Add("xnkcqty", typeof(decimal));
            dt.Columns.Add("saleqty1", typeof(decimal));
            foreach (DataRow row in dt.Rows)
            {
                // Convert.ToDecimal throws on DBNull, so unitrate and each quantity column below
                // must be non-null in every row.
                decimal unitRate = Convert.ToDecimal(row["unitrate"]);
                row["zmqty"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["qty"]), DigitType.Qty);
                row["jj"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["borrowqty"]), DigitType.Qty);
                row["jc"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["lendqty"]), DigitType.Qty);
                row["sjczkc"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["factqty"]), DigitType.Qty);
                row["rkqty"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["rqty"]), DigitType.Qty);
                row["ckqty"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["cqty"]), DigitType.Qty);
                row["kfhdqty"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["kfhqty"]), DigitType.Qty);
                row["ycgdhqty"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["buyorderqty"]), DigitType.Qty);
                row["yxsdhqty"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["saleorderqty"]), DigitType.Qty);
                row["kxsdhqty"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["salecanqty"]), DigitType.Qty);
                row["xnkcqty"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["virtualqty"]), DigitType.Qty);
            }
            return dt;
        }

        /// <summary>
        /// Writes a quantity held in unit2 as whole unit2 plus the remainder in unit1, where
        /// unitrate is the number of unit1 in one unit2. For example, qty 2.5 with unitrate 12
        /// gives "2" + unit2 + "6" + unit1.
        /// </summary>
        public static string Translating(decimal qty, decimal unitrate, string unit1, string unit2)
        {
            decimal result = default(decimal);
            decimal wholeQty = default(decimal);
            string str = string.Empty;
            // When both units are the same, no split is needed; zero is shown with unit1.
            if (unit1 == unit2)
            {
                if (qty == decimal.Zero)
                {
                    return ("0" + unit1);
                }
                return (MyFormat(qty) + unit2);
            }
            // A quantity whose MyFormat text is a whole number, such as 3.00 giving "3", is shown
            // in unit2 alone.
            if (Regex.IsMatch(MyFormat(qty), @"^-?[1-9]\d*$") && (Math.Abs(qty) != 0M))
            {
                return (MyFormat(qty) + unit2);
            }
            if ((Math.Abs(qty) < 1M) && (Math.Abs(qty) > 0M))
            {
                // A fraction below one is shown only in unit1. For example, 0.5 with unitrate 12
                // rounds to 6, giving "6" + unit1.
                result = Math.Round((Math.Round(qty, 4, MidpointRounding.AwayFromZero) * unitrate), 0);
                return (Convert.ToDecimal(MyFormat(result)) + unit1);
            }
            if (Math.Abs(qty) > 1M)
            {
                wholeQty = Math.Floor(Math.Abs(qty));
                // Only the fractional part is converted; it is rounded to 4 places before and
                // after multiplying by unitrate. If that remainder rounds to zero, only the whole
                // part is shown.
                result = Math.Round((Math.Round((Math.Abs(qty) - wholeQty), 4, MidpointRounding.AwayFromZero) * unitrate), 4);
                if (result == 0M)
                {
                    return (MyFormat(wholeQty) + unit2);
                }
                if (qty < 0M)
                {
                    // The sign is taken from qty and written once, in front, because wholeQty and
                    // result come from Math.Abs.
                    return ("-" + MyFormat(wholeQty) + unit2 + Convert.ToDecimal(MyFormat(result)) + unit1);
                }
                return (MyFormat(wholeQty) + unit2 + Convert.ToDecimal(MyFormat(result)) + unit1);
            }
            // Every non-zero quantity has already returned above, so only zero reaches here and is
            // shown as "0" + unit1.
            if (Math.Abs(qty) == 0M)
            {
                str = "0" + unit1;
            }
            return str;
        }

        /// <summary>
        /// Splits decimal.ToString() at '.' and drops trailing zeros from the fractional part. A
        /// fraction made only of zeros returns the integer part alone: 2.500 gives "2.5" and 3.000
        /// gives "3".
        /// </summary>
        public static string MyFormat(decimal number)
        {
            string str = string.Empty;
            string[] strArray = number.ToString().Split(new char[] { '.' });
            bool flag = true;
            if (strArray.Length == 2)
            {
                foreach (char ch in strArray[1].ToCharArray())
                {
                    if (ch != '0')
                    {
                        flag = false;
                        break;
                    }
                }
            }
            if (((strArray.Length == 2) && flag) || (strArray.Length == 1))
            {
                return strArray[0];
            }
            return (strArray[0] + "." + strArray[1].TrimEnd(new char[] { '0' }));
        }

        /// <summary>
        /// Only the first sort order is used, and orders must contain at least one entry. Grid
        /// field names are mapped back to the procedure's column names. For example, descending on
        /// xnkcqty gives "virtualqty desc". Fields without a mapping are passed through unchanged.
        /// </summary>
        public override void SetOrders(DataOrder[] orders)
        {
            string procedureField = "";
            switch (orders[0].DataField)
            {
                case "zmqty":
                    procedureField = "qty";
                    break;

                case "xnkcqty":
                    procedureField = "virtualqty";
                    break;

                case "rkqty":
                    procedureField = "rqty";
                    break;

                case "ckqty":
                    procedureField = "cqty";
                    break;

                case "kfhdqty":
                    procedureField = "kfhqty";
                    break;

                case "ycgdhqty":
                    procedureField = "buyorderqty";
                    break;

                case "yxsdhqty":
                    procedureField = "saleorderqty";
                    break;

                case "kxsdhqty":
                    procedureField = "salecanqty";
                    break;

                case "jj":
                    procedureField = "borrowqty";
                    break;

                case "jc":
                    procedureField = "lendqty";
                    break;

                case "sjczkc":
                    procedureField = "factqty";
                    break;
            }
            string sortDirection = orders[0].Ascending ? "asc" : "desc";
            this.queryParams.OrderBy = ((string.IsNullOrEmpty(procedureField) ? orders[0].DataField : procedureField) + " " + sortDirection);
            // Sorts on expanded base-info or formula columns cannot be done by the procedure.
            // OrderBy is emptied and the base class sorts instead.
            if (orders[0].BaseInfoExpand || orders[0].ReportFormlula)
            {
                this.queryParams.OrderBy = "";
                base.SetOrders(orders);
            }
        }

        /// <summary>
        /// Maps the sum_ keys stored by Query onto grid column names. An empty sumData adds no
        /// footer items.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("zmqty", sumData["sum_zmqty"]);
                items.Add("xnkcqty", sumData["sum_xnkcqty"]);
                items.Add("rkqty", sumData["sum_rkqty"]);
                items.Add("ckqty", sumData["sum_ckqty"]);
                items.Add("kfhdqty", sumData["sum_kfhdqty"]);
                items.Add("ycgdhqty", sumData["sum_ycgdhqty"]);
                items.Add("yxsdhqty", sumData["sum_yxsdhqty"]);
                items.Add("kxsdhqty", sumData["sum_kxsdhqty"]);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The row count is read from the base rowCount under "intRowCount" and falls back to 0
            // when it is missing.
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }
    }

    /// <summary>
    /// Page parameters for the detail grid. Each value is sent to the procedure through
    /// AsEmptyIfNull.
    /// </summary>
    [Serializable]
    public class DetailsVirtualStockLinePageParam : PageBaseParams
    {
        public string KID { get; set; }

        public string SID { get; set; }

        public string PID { get; set; }

        public string UnitConvert { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string ShowStockStop { get; set; }
    }
}
