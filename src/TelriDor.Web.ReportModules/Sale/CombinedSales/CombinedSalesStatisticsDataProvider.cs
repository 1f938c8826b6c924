/*
 * Runs the combined sales statistics stored procedure for one page of rows, then fills extra
 * columns on the returned table in memory. Query turns the grid's row offset into a page number,
 * passes every filter from the stored query parameters, and reads the total row count back through
 * an output parameter. Each row then gets percentage shares of quantity, amount and gross profit
 * against this page's sums, an average profit per item, and a mixed-unit quantity text built by
 * Translate.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using DbType = System.Data.DbType;


namespace TelriDor.Web.ReportModules.Sale.CombinedSales
{
    [Serializable]
    public class CombinedSalesStatisticsDataProvider : SpDataProviderBase<CombinedSalesStatisticsPageParams>
    {
        public CombinedSalesStatisticsDataProvider(CombinedSalesStatisticsPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }
        /// <summary>
        /// Stores the parameters exactly as given; unlike the detail provider, no default bill type
        /// is filled in here.
        /// </summary>
        public override void SetQueryParams(CombinedSalesStatisticsPageParams argument)
        {
            this.queryParams = argument;
        }
        protected override DataTable Query(int first, int count)
        {
            //参数对象
            var param = new SqlDbParameters();
            param.Add("@OperatorID", base.queryParams.OperatorID);//工号
            param.Add("@StartDate", base.queryParams.StartDate);
            param.Add("@EndDate", base.queryParams.EndDate);
            param.Add("@SID", base.queryParams.SID.AsEmptyIfNull());
            param.Add("@PID", base.queryParams.PID.AsEmptyIfNull());
            param.Add("@BID", base.queryParams.BID.AsEmptyIfNull());
            param.Add("@DealBID", base.queryParams.DealBID.AsEmptyIfNull());
            param.Add("@EID", base.queryParams.EID.AsEmptyIfNull());
            param.Add("@KID", base.queryParams.KID.AsEmptyIfNull());
            param.Add("@AID", base.queryParams.AID.AsEmptyIfNull());
            param.Add("@DID", base.queryParams.DID.AsEmptyIfNull());
            param.Add("@BillType", base.queryParams.BillType.AsEmptyIfNull());
            param.Add("@Explain", base.queryParams.Explain.AsEmptyIfNull());
            param.Add("@Comment", base.queryParams.Comment.AsEmptyIfNull());
            param.Add("@chkDiscountQuery", base.queryParams.chkDiscountQuery);
            param.Add("@chkPe", base.queryParams.chkPe);
            param.Add("@chkDx", base.queryParams.chkDx);
            param.Add("@unitconvert", 3);
            param.Add("@ptypeproperty", 0);
            // Turns a zero-based row offset into a one-based page number: first 20 and count 10
            // give ceiling(21 / 10) = 3, and first 0 gives 1.
            param.Add("@PageNo", Math.Ceiling((first + 1m) / count));
            param.Add("@PageSize", count);
            // The procedure fills this with the total number of matching rows, and SetItemCount
            // reads it once the query has run.
            param.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            DataTable dt;
            using (var db = base.DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_CombinationStatTypeQuery", param, commandType: CommandType.StoredProcedure);
            }

          

            dt.Columns.Add("qty_qz", Type.GetType("System.Decimal"));//数量权重
            dt.Columns.Add("total_qz", Type.GetType("System.Decimal"));//金额权重
            dt.Columns.Add("maoli_qz", Type.GetType("System.Decimal"));//毛利权重
            dt.Columns.Add("pjlirun", Type.GetType("System.Decimal"));//平均每件利润
            dt.Columns.Add("fuzhuqty", typeof(string));
            // Compute returns DBNull when the table has no rows, so each sum falls back to 0 and
            // the zero checks below keep every share at 0; the sums cover only the rows on this
            // page.
            decimal dbTotal_qty = Convert.ToDecimal(dt.Compute("SUM(qty)", "true") == DBNull.Value ? 0 : dt.Compute("SUM(qty)", "true")).ToQty();
            decimal dbTotal_total = Convert.ToDecimal(dt.Compute("SUM(total)", "true") == DBNull.Value ? 0 : dt.Compute("SUM(total)", "true")).ToTotal();
            decimal dbTotal_maoli = Convert.ToDecimal(dt.Compute("SUM(maoli)", "true") == DBNull.Value ? 0 : dt.Compute("SUM(maoli)", "true")).ToTotal();

            foreach (DataRow row in dt.Rows)
            {
                row["fuzhuqty"] = Translate(Convert.ToDecimal(row["baseqty"]).ToQty(),
                 Convert.ToDecimal(row["jlunit"]), row["baseunit"].ToString(), row["unit"].ToString());
                if (dbTotal_qty == 0)
                {
                    row["qty_qz"] = 0;
                }
                else
                {
                    // Percentage of the page's quantity: a row with 30 out of a page total of 120
                    // gives 25.
                    row["qty_qz"] = Convert.ToDecimal(row["qty"]).ToQty() / dbTotal_qty * 100;

                }

                if (dbTotal_total == 0)
                {
                    row["total_qz"] = 0;
                }
                else
                {
                    row["total_qz"] = Convert.ToDecimal(row["total"]).ToTotal() / dbTotal_total * 100;
                }
                if (dbTotal_maoli == 0)
                {
                    row["maoli_qz"] = 0;
                }
                else
                {
                    row["maoli_qz"] = Convert.ToDecimal(row["maoli"]).ToTotal() / dbTotal_maoli * 100;
                }
                // The raw quantity is checked so that gross profit is never divided by a zero
                // quantity; such rows show a formatted 0.
                if (Convert.ToDecimal(row["qty"]) == 0)
                {
                    row["pjlirun"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(0), DigitType.Price);
                }
                else
                {
                    row["pjlirun"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["maoli"]) / Convert.ToDecimal(row["qty"]), DigitType.Price);
                }
            }

            this.SetItemCount(param.Get<Int32>("@RowCount"));
            return dt;

        }
        #region 默认公共方法
        /// <summary>
        /// Renders a quantity given in base units as whole larger units plus a base-unit remainder,
        /// where unitrate is the number of base units per larger unit, unit1 is the base unit and
        /// unit2 is the larger one.
        /// </summary>
        public static string Translate(decimal qty, decimal unitrate, string unit1, string unit2)
        {
            decimal rLeft = 0;
            decimal cLeftCount = 0;
            string strQty = "";

            // When both unit names are the same, no split is possible, so the formatted quantity
            // is returned with the base unit alone.
            if (unit1 == unit2)
            {
                strQty = strQty + DigitConfigSetting.FormaDigit(Convert.ToDecimal(qty), DigitType.Qty) + unit1;
                return strQty;
            }
            // Negative quantities are split on their absolute value and the whole count is made
            // negative, so -25 with a rate of 12 gives -2 larger units and a remainder of -1.
            if (qty < 0)
            {
                if (Math.Abs(qty) / unitrate < 1)
                {
                    cLeftCount = 0;
                }
                else
                {
                    cLeftCount = -1 * Math.Floor(Math.Abs(qty) / unitrate);
                }
            }
            else
            {
                // For example, 25 with a rate of 12 gives floor(2.08) = 2, while 5 gives 0 because
                // it is less than one larger unit.
                cLeftCount = qty / unitrate >= 1 ? Math.Floor(qty / unitrate) : 0;
            }
            if (cLeftCount != 0)
            {
                strQty = Math.Floor(cLeftCount) + unit2;
            }
            // The remainder keeps the sign of qty: 25 - 2 * 12 = 1, so the text becomes 2 larger
            // units followed by 1 base unit.
            rLeft = qty - (cLeftCount * unitrate);
            if (rLeft != 0)
            {
                rLeft = Convert.ToDecimal(rLeft);
            }
            if (rLeft != 0)
            {
                strQty = strQty + DigitConfigSetting.FormaDigit(Convert.ToDecimal(rLeft), DigitType.Qty) + unit1;
            }
            // This happens only when qty is 0, because then neither part was written; the result
            // is 0 followed by the base unit.
            if (strQty == "")
            {
                strQty = "0" + unit1;
            }
            return strQty;
        }
        #endregion 默认公共方法
    }
}
