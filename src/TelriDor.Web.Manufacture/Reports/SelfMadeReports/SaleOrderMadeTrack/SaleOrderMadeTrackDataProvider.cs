/*
 * Defines the filter set for the sales order production tracking report and the provider that
 * sends it to Web_QuerySaleOrderMadeTrack. The provider returns one page of order rows, plus
 * totals for ordered, reached, self-made, subcontracted, purchased and requested quantities and
 * for the amount columns. Query reads the filters from queryParams, pages through the procedure's
 * first result set and stores the totals in sumData. AddSummaryItems and DoSum then read those
 * cached totals, so they reflect whichever Query call ran last.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using TelriDor;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SaleOrderMadeTrack
{
    /// <summary>
    /// Filters for the main report. Dates and the plural ID lists are plain strings that this class
    /// neither parses nor validates. Apart from IncludeDraft, each property is sent by the provider
    /// to a procedure parameter of the same or nearly the same name.
    /// </summary>
    [Serializable]
    public class SaleOrderMadeTrackPageParams : PageBaseParams
    {
        /// <summary>
        /// 单据起始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 单据结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public string SIDs { get; set; }
        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 人员
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBIDs { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        public string KIDs { get; set; }
        /// <summary>
        /// 产品分类
        /// </summary>
        public string PCIDs { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandIDs { get; set; }
        /// <summary>
        /// 产品
        /// </summary>
        public string PIDs { get; set; }
        /// <summary>
        /// 到货起始日期
        /// </summary>
        public string ReachStartDate { get; set; }
        /// <summary>
        /// 到货结束日期
        /// </summary>
        public string ReachEndDate { get; set; }
        /// <summary>
        /// 整单备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 批注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 自定义栏目
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public string AuditStatus { get; set; }
        /// <summary>
        /// 到货状态
        /// </summary>
        public string ReachStatus { get; set; }
        /// <summary>
        /// 是否含草稿
        /// </summary>
        public bool IncludeDraft { get; set; }
        /// <summary>
        /// 是否含终止
        /// </summary>
        public bool IncludeStop { get; set; }
        /// <summary>
        /// 是否含物流
        /// </summary>
        public bool IncludeWl { get; set; }

    }

    /// <summary>
    /// Main report source. Unlike the detail providers, it filters by date ranges, ID lists, text
    /// and status, not by a single order line.
    /// </summary>
    [Serializable]
    public class SaleOrderMadeTrackDataProvider : ReportSpDataSource<SaleOrderMadeTrackPageParams>
    {
        public SaleOrderMadeTrackDataProvider(SaleOrderMadeTrackPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, true)
        {

        }

        /// <summary>
        /// Returns the first result set as the page. The second result set must hold the totals and
        /// the total row count in its first row.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters dbParams = new SqlDbParameters();
            DataTable[] tbs;
            using (var ctx = DbContextFactory.Create())
            {
                dbParams.Add("@OperatorId", SessionManager.EID);
                // String filters go through AsEmptyIfNull before they are added. CID and the two
                // flags are sent as raw values, so an unset CID arrives as 0 and unset flags as
                // false.
                dbParams.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
                dbParams.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
                dbParams.Add("@ReachStartDate", queryParams.ReachStartDate.AsEmptyIfNull());
                dbParams.Add("@ReachEndDate", queryParams.ReachEndDate.AsEmptyIfNull());
                dbParams.Add("@SIDS", queryParams.SIDs.AsEmptyIfNull());
                dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
                dbParams.Add("@EIDS", queryParams.EIDs.AsEmptyIfNull());
                dbParams.Add("@DIDS", queryParams.DIDs.AsEmptyIfNull());
                dbParams.Add("@DealBIDS", queryParams.DealBIDs.AsEmptyIfNull());
                dbParams.Add("@KIDS", queryParams.KIDs.AsEmptyIfNull());
                dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
                dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
                dbParams.Add("@CID", queryParams.CID);
                dbParams.Add("@PCIDS", queryParams.PCIDs.AsEmptyIfNull());
                dbParams.Add("@PIDS", queryParams.PIDs.AsEmptyIfNull());
                dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
                dbParams.Add("@AuditStatus", queryParams.AuditStatus.AsEmptyIfNull());
                dbParams.Add("@ReachStatus", queryParams.ReachStatus.AsEmptyIfNull());
                dbParams.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
                dbParams.Add("@IncludeStop", queryParams.IncludeStop);
                dbParams.Add("@IncludeWl", queryParams.IncludeWl);
                dbParams.Add("@BrandIDs", queryParams.BrandIDs.AsEmptyIfNull());
                // Keeps the page-number division below from dividing by zero.
                if (count == 0)
                {
                    count = 1;
                }
                // Turns the row offset into a one-based page number. For example, first 100 and
                // count 50 give ceiling(101 / 50) = 3, and first 49 with count 50 gives page 1.
                dbParams.Add("@PageNo", Math.Ceiling((((decimal)(first)) + 1) / count));
                dbParams.Add("@PageSize", count);
                tbs = ctx.ExecuteProcedureEx("Web_QuerySaleOrderMadeTrack", dbParams, null, null, System.Data.CommandType.StoredProcedure, true);
            }
            var table = tbs[0];
            var tab2 = tbs[1];
            // Emptied before each query so a later page with no rows cannot show stale totals.
            sumData.Clear();
            #region 数据列统计
            // Thirteen totals are copied only when the page has rows. An empty page leaves sumData
            // empty, and the summary row is then skipped.
            if (table.Rows.Count > 0)
            {
                sumData.Add("sum_orderqty", tab2.Rows[0]["sum_orderqty"]);
                sumData.Add("sum_salereachqty", tab2.Rows[0]["sum_salereachqty"]);
                sumData.Add("sum_selfmadeqty", tab2.Rows[0]["sum_selfmadeqty"]);
                sumData.Add("sum_selfmadereachqty", tab2.Rows[0]["sum_selfmadereachqty"]);
                sumData.Add("sum_subcontractqty", tab2.Rows[0]["sum_subcontractqty"]);
                sumData.Add("sum_subcontractreachqty", tab2.Rows[0]["sum_subcontractreachqty"]);
                sumData.Add("sum_buyorderqty", tab2.Rows[0]["sum_buyorderqty"]);
                sumData.Add("sum_buyreachqty", tab2.Rows[0]["sum_buyreachqty"]);
                sumData.Add("sum_requestqty", tab2.Rows[0]["sum_requestqty"]);
                sumData.Add("sum_ntotal", tab2.Rows[0]["sum_ntotal"]);
                sumData.Add("sum_ndiscounttotal", tab2.Rows[0]["sum_ndiscounttotal"]);
                sumData.Add("sum_ntaxtotal", tab2.Rows[0]["sum_ntaxtotal"]);
                sumData.Add("sum_ntotalfee", tab2.Rows[0]["sum_ntotalfee"]);
                base.SumDataAdd(sumData, tab2, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            #endregion
            // Reads count from the totals table even when there are no rows, so that table must
            // never come back empty.
            SetItemCount(Convert.ToInt32(tab2.Rows[0]["count"]));
            return table;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                // Maps each sum_ key back to its plain column name, for example sum_orderqty to
                // orderqty.
                items.Add("orderqty", sumData["sum_orderqty"]);
                items.Add("salereachqty", sumData["sum_salereachqty"]);
                items.Add("selfmadeqty", sumData["sum_selfmadeqty"]);
                items.Add("selfmadereachqty", sumData["sum_selfmadereachqty"]);
                items.Add("subcontractqty", sumData["sum_subcontractqty"]);
                items.Add("subcontractreachqty", sumData["sum_subcontractreachqty"]);
                items.Add("buyorderqty", sumData["sum_buyorderqty"]);
                items.Add("buyreachqty", sumData["sum_buyreachqty"]);
                items.Add("requestqty", sumData["sum_requestqty"]);
                items.Add("ntotal", sumData["sum_ntotal"]);
                items.Add("ndiscounttotal", sumData["sum_ndiscounttotal"]);
                items.Add("ntaxtotal", sumData["sum_ntaxtotal"]);
                items.Add("ntotalfee", sumData["sum_ntotalfee"]);
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        /// <summary>
        /// Hands back the totals cached by the last Query without running the procedure again. The
        /// item count comes from rowCount's intRowCount entry, with 0 passed as the fallback.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        public override void SetQueryParams(SaleOrderMadeTrackPageParams arguemnt)
        {
            queryParams = arguemnt;
        }

        /// <summary>
        /// Fixed report title. The three detail providers use this same title followed by a suffix.
        /// </summary>
        public override string reportName()
        {
            return "销售订单生产情况跟踪";
        }
    }
}
