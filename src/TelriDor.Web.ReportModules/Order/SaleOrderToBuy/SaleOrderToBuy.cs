/*
 * Serves a paged sale-order execution query. The data provider sends the filter values from
 * SaleOrderToBuyQueryPageParam, plus the session user and a page number and size, to a stored
 * procedure. The procedure returns one page of rows and a second table with a single row of
 * totals, and it reports the full row count through an output parameter. Query fills sumData from
 * that totals row and sets the item count, and AddSummaryItems then maps the same totals to footer
 * columns. Because sumData is shared state, the summary reflects the most recent Query.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules.Order;
using TelriDor.Web.ReportModules.Order.SaleOrderToBuy;
using System;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.ReportModules.Order.SaleOrderToBuy
{
    [Serializable]
    public class SaleOrderToBuyQueryDataProvider : ReportSpDataSource<SaleOrderToBuyQueryPageParam>
    {

        public SaleOrderToBuyQueryDataProvider(SaleOrderToBuyQueryPageParam param)
            : base(ConnectionUtils.GetSessionConnectionString,param ,true)
        {
        }

        /// <summary>
        /// first is treated as the zero-based index of the first row wanted and count as the page
        /// size. The procedure pages by number, so first is converted to a page number below.
        /// </summary>
        protected override DataTable Query(int first,int count)
        {
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            DataTable[] dts;
            using (var db = DbContextFactory.Create())
            {
                // The operator id comes from the session and @SIDS from UserInfoSetting, not from
                // the page parameters.
                sqlDbParameters.Add("@OperatorId", SessionManager.EID);
                sqlDbParameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
                sqlDbParameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
                sqlDbParameters.Add("@ReachStartDate", queryParams.ReachStartDate.AsEmptyIfNull());
                sqlDbParameters.Add("@ReachEndDate", queryParams.ReachEndDate.AsEmptyIfNull());
                sqlDbParameters.Add("@SIDS", UserInfoSetting.SID);
                sqlDbParameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
                sqlDbParameters.Add("@EIDS", queryParams.EIDs.AsEmptyIfNull());
                sqlDbParameters.Add("@DIDS", queryParams.DIDs.AsEmptyIfNull());
                sqlDbParameters.Add("@DealBIDS", queryParams.DealBIDs.AsEmptyIfNull());
                sqlDbParameters.Add("@KIDS", queryParams.KIDs.AsEmptyIfNull());
                sqlDbParameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
                sqlDbParameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
                sqlDbParameters.Add("@CID", queryParams.CID);
                sqlDbParameters.Add("@PCIDS", queryParams.PCIDs.AsEmptyIfNull());
                sqlDbParameters.Add("@PIDS", queryParams.PIDs.AsEmptyIfNull());
                sqlDbParameters.Add("@BrandIDs", queryParams.BrandIDs.AsEmptyIfNull());
                sqlDbParameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
                sqlDbParameters.Add("@AuditStatus", queryParams.AuditStatus.AsEmptyIfNull());
                sqlDbParameters.Add("@SaleStatus", queryParams.SaleStatus.AsEmptyIfNull());
                sqlDbParameters.Add("@BuyStatus", queryParams.BuyStatus.AsEmptyIfNull());
                sqlDbParameters.Add("@BuyReachStatus", queryParams.BuyReachStatus.AsEmptyIfNull());
                sqlDbParameters.Add("@InvoiceStatus", queryParams.InvoiceStatus.AsEmptyIfNull());
                sqlDbParameters.Add("@BuyInvoiceStatus", queryParams.BuyInvoiceStatus.AsEmptyIfNull());
                sqlDbParameters.Add("@IncludeStop", queryParams.IncludeStop);
                sqlDbParameters.Add("@IsShowStock", queryParams.IsShowStock);
                sqlDbParameters.Add("@unitconvert", queryParams.UnitConvert);
                sqlDbParameters.Add("@diyconditon", queryParams.DiyConditon);
                // A page size of zero is raised to one so that the division below cannot fail.
                if (count == 0) { count = 1; }
                // Page number is ceil((first + 1) / count). With count 20, first 0 gives page 1,
                // and first 40 gives ceil(41/20) = 3, which holds rows 41 to 60. The decimal casts
                // keep the fraction so that Math.Ceiling can round it up.
                sqlDbParameters.Add("@PageNo", Math.Ceiling((decimal)(first+1) / (decimal)count));
                sqlDbParameters.Add("@PageSize",count);
                // Output parameter that the procedure sets to the number of matching rows across
                // all pages; it is read after the call.
                sqlDbParameters.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output, null, null, null);
                sqlDbParameters.Add("@showtype", queryParams.showtype);
                // The first result set is the page of rows, and the second is the totals table.
                dts = db.ExecuteProcedureEx("Web_QuerySaleOrderToBuy", sqlDbParameters);
            }
            DataTable tb = dts[0];
            DataTable sumtb = dts[1];
            // Clearing first stops totals from an earlier query from surviving when this query
            // returns no rows.
            sumData.Clear();
            // Totals are kept only when the page has rows, so an empty result leaves sumData
            // empty. Only the first row of the totals table is read.
            if (tb.Rows.Count > 0)
            {
                    sumData.Add("sum_deposit", sumtb.Rows[0]["sum_deposit"]);
                    sumData.Add("sum_totalinmoney", sumtb.Rows[0]["sum_totalinmoney"]);
                    sumData.Add("sum_qty", sumtb.Rows[0]["sum_qty"]);
                    sumData.Add("sum_discounttotal", sumtb.Rows[0]["sum_discounttotal"]);
                    sumData.Add("sum_total", sumtb.Rows[0]["sum_total"]);
                    sumData.Add("sum_preferencemoney", sumtb.Rows[0]["sum_preferencemoney"]);
                    sumData.Add("sum_totalfee", sumtb.Rows[0]["sum_totalfee"]);
                    sumData.Add("sum_requestOrderQty", sumtb.Rows[0]["sum_requestOrderQty"]);
                    sumData.Add("sum_buyorderreferqty", sumtb.Rows[0]["sum_buyorderreferqty"]);
                    sumData.Add("sum_buyorderrefertotal", sumtb.Rows[0]["sum_buyorderrefertotal"]);
                    sumData.Add("sum_buyreachqty", sumtb.Rows[0]["sum_buyreachqty"]);
                    sumData.Add("sum_buyreachtotal", sumtb.Rows[0]["sum_buyreachtotal"]);
                    sumData.Add("sum_salereachqty", sumtb.Rows[0]["sum_salereachqty"]);
                    sumData.Add("sum_salereachtotal", sumtb.Rows[0]["sum_salereachtotal"]);
                    sumData.Add("sum_notqty", sumtb.Rows[0]["sum_notqty"]);
                    sumData.Add("sum_nottotal", sumtb.Rows[0]["sum_nottotal"]);
                    sumData.Add("sum_balancetotal", sumtb.Rows[0]["sum_balancetotal"]);
                    sumData.Add("sum_invoicetotal", sumtb.Rows[0]["sum_invoicetotal"]);
                    sumData.Add("sum_buybackqty", sumtb.Rows[0]["sum_buybackqty"]);
                    sumData.Add("sum_buybacktotal", sumtb.Rows[0]["sum_buybacktotal"]);
                    sumData.Add("sum_notreachqty", sumtb.Rows[0]["sum_notreachqty"]);
                    sumData.Add("sum_notreachtotal", sumtb.Rows[0]["sum_notreachtotal"]);
                    sumData.Add("sum_salebackqty", sumtb.Rows[0]["sum_salebackqty"]);
                    sumData.Add("sum_salebacktotal", sumtb.Rows[0]["sum_salebacktotal"]);
                    sumData.Add("sum_buyinvoicetotal", sumtb.Rows[0]["sum_buyinvoicetotal"]);
                    sumData.Add("sum_notbalancetotal", sumtb.Rows[0]["sum_notbalancetotal"]);
                    sumData.Add("sum_paytotal", sumtb.Rows[0]["sum_paytotal"]);
                    sumData.Add("sum_notpaytotal", sumtb.Rows[0]["sum_notpaytotal"]);
                    sumData.Add("sum_factqty", sumtb.Rows[0]["sum_factqty"]);
                    sumData.Add("sum_vqty", sumtb.Rows[0]["sum_vqty"]);
                    
                    // SumDataAdd then adds further sums from the same totals row, using the flags
                    // and the user setting passed in.
                    SumDataAdd(sumData, sumtb, true, true, UserConfigSetting.IsUseDefineTextSum);
            }

            // The item count comes from the output parameter, not from tb.Rows.Count, so paging
            // sees every matching row and not just this page.
            this.SetItemCount(sqlDbParameters.Get<int>("@RowCount"));
            return tb;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Each footer key is the sumData key without its sum_ prefix. The guard means an empty
            // result shows no totals.
            if (sumData.Count > 0)
            {
                items.Add("deposit", sumData["sum_deposit"]);
                items.Add("totalinmoney", sumData["sum_totalinmoney"]);
                items.Add("qty", sumData["sum_qty"]);
                items.Add("discounttotal", sumData["sum_discounttotal"]);
                items.Add("total", sumData["sum_total"]);
                items.Add("preferencemoney", sumData["sum_preferencemoney"]);
                items.Add("totalfee", sumData["sum_totalfee"]);
                items.Add("requestOrderQty", sumData["sum_requestOrderQty"]);
                items.Add("buyorderreferqty", sumData["sum_buyorderreferqty"]);
                items.Add("buyorderrefertotal", sumData["sum_buyorderrefertotal"]);
                items.Add("buyreachqty", sumData["sum_buyreachqty"]);
                items.Add("buyreachtotal", sumData["sum_buyreachtotal"]);
                items.Add("salereachqty", sumData["sum_salereachqty"]);
                items.Add("salereachtotal", sumData["sum_salereachtotal"]);
                items.Add("notqty", sumData["sum_notqty"]);
                items.Add("nottotal", sumData["sum_nottotal"]);
                items.Add("balancetotal", sumData["sum_balancetotal"]);
                items.Add("invoicetotal", sumData["sum_invoicetotal"]);
                items.Add("buybackqty", sumData["sum_buybackqty"]);
                items.Add("buybacktotal", sumData["sum_buybacktotal"]);
                items.Add("notreachqty", sumData["sum_notreachqty"]);
                items.Add("notreachtotal", sumData["sum_notreachtotal"]);
                items.Add("salebackqty", sumData["sum_salebackqty"]);
                items.Add("salebacktotal", sumData["sum_salebacktotal"]);
                items.Add("buyinvoicetotal", sumData["sum_buyinvoicetotal"]);
                items.Add("notbalancetotal", sumData["sum_notbalancetotal"]);
                items.Add("paytotal", sumData["sum_paytotal"]);
                items.Add("notpaytotal", sumData["sum_notpaytotal"]);
                items.Add("factqty", sumData["sum_factqty"]);
                items.Add("vqty", sumData["sum_vqty"]);
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        /// <summary>
        /// Returns the totals that Query stored. The item count is read from the intRowCount entry
        /// of rowCount, with 0 passed as the default.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount",0);
            return sumData;
        }
        public override void SetQueryParams(SaleOrderToBuyQueryPageParam arguemnt)
        {
            this.queryParams = arguemnt;
        }

        public override string reportName()
        {
            return "销售订单执行情况查询";
        }
    }

    /// <summary>
    /// Filter values for the query. Most of the strings pass through AsEmptyIfNull before they
    /// reach the procedure.
    /// </summary>
    [Serializable]
    public class SaleOrderToBuyQueryPageParam : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }

        public string ReachStartDate { get; set; }
        public string ReachEndDate { get; set; }

        public string SIDs { get; set; }

        public string BillCode { get; set; }

        public string EIDs { get; set; }

        public string DIDs { get; set; }

        public string DealBIDs { get; set; }
        public string KIDs { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public int CID { get; set; }

        public string PCIDs { get; set; }

        public string PIDs { get; set; }

        public string BrandIDs { get; set; }

        public string Remarks { get; set; }

        public string AuditStatus { get; set; }

        public string SaleStatus { get; set; }

        public string BuyStatus { get; set; }

        public string BuyReachStatus { get; set; }

        public string InvoiceStatus { get; set; }

        public string BuyInvoiceStatus { get; set; }

        public bool IncludeStop { get; set; }

        public bool IsShowStock { get; set; }

        public int UnitConvert { get; set; }

        public int showtype { get; set; }

        /// <summary>
        /// Defaults to an empty string because it is sent to the procedure as it is, without
        /// AsEmptyIfNull.
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }
}
