/*
 * Runs a paged stored procedure for the new-arrival sale report and turns its output parameters
 * into totals and extra fee columns. Query binds the filters stored by SetQueryParams, the page
 * window and the current operator, then caches the row count, sums and fee strings in sumData.
 * DoSum, AddSummaryItems and ExpandColumns read that cache afterwards, so they reflect only the
 * most recent Query call. When a page comes back empty the cache stays empty and the summary falls
 * back to zeros.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
namespace TelriDor.Web.ReportModules.Sale.NewArrivalSaleAnalysis
{
    /// <summary>
    /// NewArrivalSaleAnalysisDataProvider
    /// </summary>
    [Serializable]
    public class NewArrivalSaleAnalysisDataProvider : SpDataProviderBase<NewArrivalSaleAnalysisPageParams>, IPagerDataColumnExpands
    {
        public NewArrivalSaleAnalysisDataProvider(NewArrivalSaleAnalysisPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        public override void SetQueryParams(NewArrivalSaleAnalysisPageParams arguemnt)
        {
            // Query reads its filter values from this field, so this must be called before any
            // page is fetched.
            this.queryParams = arguemnt;
        }
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@StartDate", this.queryParams.StartDate);
            p.Add("@EndDate", this.queryParams.EndDate);
            p.Add("@Pid", this.queryParams.Pid);
            p.Add("@BillType", this.queryParams.Billtype);
            p.Add("@Brandid", this.queryParams.Brandid);
            p.Add("@Pcid", this.queryParams.Pcid);

            p.Add("@IsShowStop", this.queryParams.IsShowStop);
            p.Add("@CalculateExpense", this.queryParams.CalculateExpense);
            // The operator comes from the session, not from the page parameters.
            p.Add("@chvOperatorID", SessionManager.EID);
            // Guards the page-number division below against a zero page size.
            if (count == 0)
            {
                count = 1;
            }
            p.Add("@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull());
            // Converts a zero-based first row into a one-based page number, e.g. first 20, count
            // 10 gives ceiling(21 / 10) = 3, and first 0 gives page 1.
            p.Add("@PageNo", Math.Ceiling((first + 1.0M) / count));
            p.Add("@PageSize", count);
            // Output parameters: the procedure reports the total row count, column sums and
            // comma-separated fee names and totals through these rather than through the result
            // set.
            p.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);

            p.Add("@sum_saleqty", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            p.Add("@sum_salecount", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            p.Add("@sum_salemoney", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            p.Add("@sum_TotalFee", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            p.Add("@sum_maoli", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            p.Add("@sum_buyqty", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            p.Add("@sum_buycount", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            p.Add("@sum_buymoney", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            p.Add("@feecolums", "", DbType.String, ParameterDirection.Output);
            p.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output);
            p.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output);

            DataTable dt = null; 
            // The table is filled inside the using block, before the context is disposed.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = db.QueryDataTable(
                    "Web_NewArrivalSaleAnalysisReport",
                    p,
                    commandTimeout: 120,
                    commandType: CommandType.StoredProcedure,
                    buffered: true
                );
            }

            // Reset on every call so totals from an earlier page or filter never carry over.
            this.sumData.Clear();
            // Totals are cached only when the page has rows; otherwise sumData stays empty, which
            // AddSummaryItems treats as the all-zero case.
            if (dt.Rows.Count > 0)
            {
                this.sumData.Add("RowCount", p.Get<int>("@intRowCount"));
                this.sumData.Add("sum_saleqty", p.Get<decimal>("@sum_saleqty"));
                this.sumData.Add("sum_salecount", p.Get<decimal>("@sum_salecount"));
                this.sumData.Add("sum_salemoney", p.Get<decimal>("@sum_salemoney"));
                this.sumData.Add("sum_TotalFee", p.Get<decimal>("@sum_TotalFee"));
                this.sumData.Add("sum_maoli", p.Get<decimal>("@sum_maoli"));
                this.sumData.Add("sum_buyqty", p.Get<decimal>("@sum_buyqty"));
                this.sumData.Add("sum_buycount", p.Get<decimal>("@sum_buycount"));
                this.sumData.Add("sum_buymoney", p.Get<decimal>("@sum_buymoney"));
                this.sumData.Add("feecolums", p.Get<string>("@feecolums"));
                this.sumData.Add("sumtotalstr", p.Get<string>("@sumtotalstr"));
                this.sumData.Add("sumnamestr", p.Get<string>("@sumnamestr"));
            }

            SetItemCount(p.Get<int>("intRowCount"));
            return dt;
        }
        /// <summary>
        /// Returns the cache filled by Query; with no cached row count the item count falls back to
        /// 0.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = this.sumData.GetValue<int>("RowCount", 0);
            return this.sumData;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // An empty sumData means the last Query returned no rows.
            if (sumData.Count > 0)
            {
                items.Add("salecount", sumData["sum_salecount"]);
                items.Add("salemoney", sumData["sum_salemoney"]);
                items.Add("TotalFee", sumData["sum_TotalFee"]);
                items.Add("maoli", sumData["sum_maoli"]);
                items.Add("saleqty", sumData["sum_saleqty"]);
                items.Add("buyqty", sumData["sum_buyqty"]);
                items.Add("buycount", sumData["sum_buycount"]);
                items.Add("buymoney", sumData["sum_buymoney"]);
                // Splitting an empty string yields a single empty entry, so the check below skips
                // the per-fee items when no fee names were returned.
                var names = sumData.GetValue<string>("sumnamestr", "").Split(',');
                if (names.Any(a => a != ""))
                {
                    // Fee totals pair with fee names by position, e.g. names "a,b" and totals
                    // "3,4" add items a = 3 and b = 4.
                    var values = sumData.GetValue<string>("sumtotalstr", "").Split(',');
                    for (var i = 0; i < names.Length; i++)
                    {
                        items.Add(names[i], values[i]);
                    }

                    if (values.Length != 0)
                    {
                        // Adds one combined item holding the sum of every fee total, e.g. 3 + 4 =
                        // 7.
                        items.Add("费用合计", values.Sum(a => Decimal.Parse(a)));
                    }
                }

            }
            else 
            {
                items.Add("salecount", 0);
                items.Add("salemoney", 0);
                items.Add("TotalFee", 0);
                items.Add("maoli", 0);
                items.Add("saleqty", 0);
                items.Add("buyqty", 0);
                items.Add("buycount", 0);
                items.Add("buymoney", 0);
            }
        }

        public void ExpandColumns(ColumnExpandInfoList list)
        {
            // An empty fee string splits to one empty entry, which the check below turns into no
            // fee columns at all.
            string[] fees = sumData.GetValue<string>("feecolums", "").Split(',');
            if (fees.Any(a=>a==""))
            {
                fees = new string[]{};
            }
            list.Add(new ColumnExpandInfo());
            // Every entry in the list gets the same name and fee columns, including the one just
            // added.
            foreach (var item in list)
            {
                item.Name = "Customer";
                foreach (var key in fees)
                {
                    item.Captions.Add(key);
                    // Captions keep the fee name as returned, while data fields use its lower-case
                    // form.
                    item.DataFields.Add(key.ToLower());
                }
            }
        }
    }
}
