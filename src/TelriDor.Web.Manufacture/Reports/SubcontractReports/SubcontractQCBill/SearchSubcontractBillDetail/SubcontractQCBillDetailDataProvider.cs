/*
 * Supplies the data behind the subcontract QC detail report. Its page-parameter class carries the
 * filters the page posts back. One in-memory report source normalizes those filters and calls the
 * detail stored procedure. A second source fetches fail details for the rows named in ids through
 * another procedure. Each source also names the quantity columns to total in its grid.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractQCBill.SearchSubcontractBillDetail
{
    [Serializable]
    public class SubcontractQCBillDetailQueryDataProvider
        : ReportMemoryDataSource<SubcontractQCBillDetailPageParam>
    {
        /// <summary>
        /// Starts with the first query skipped, but clears that flag when the page was not opened
        /// from the menu, so a page opened with preset parameters loads data at once.
        /// </summary>
        public SubcontractQCBillDetailQueryDataProvider(SubcontractQCBillDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            IsFirstSkipQuery = true;
            if (!queryParams.IsMenu)
            {
                IsFirstSkipQuery = false;
            }
            
        }

        /// <summary>
        /// Every optional text filter that is null or empty is sent as an empty string rather than
        /// as a database null. The date strings already hold the form SetQueryParams produced.
        /// </summary>
        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            // The operator comes from the session, not from the OperatorID property of the
            // parameters.
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@BillDateEnd", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            parameters.Add("@BillDateStart", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            parameters.Add("@DealBids", queryParams.DealBids.IsNullOrEmpty() ? "" : queryParams.DealBids);
            parameters.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            parameters.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            parameters.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            parameters.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            parameters.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            parameters.Add("@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode);
            parameters.Add("@OrderBillCode", queryParams.OrderBillCode.IsNullOrEmpty() ? "" : queryParams.OrderBillCode);
            parameters.Add("@PQSendBillCode", queryParams.PQSendBillCode.IsNullOrEmpty() ? "" : queryParams.PQSendBillCode);
            parameters.Add("@TaskBillCode", queryParams.TaskBillCode.IsNullOrEmpty() ? "" : queryParams.TaskBillCode);
            parameters.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
            // The @SIDs parameter receives the integer SID property, which defaults to 2, not the
            // SIDs string.
            parameters.Add("@SIDs", queryParams.SID);
            parameters.Add("@PQStatistics", queryParams.PQStatistics);
            parameters.Add("@PQType", queryParams.PQType);
            // The pass-rate bounds are nullable and are passed unchanged, so an unset bound
            // reaches the procedure as null.
            parameters.Add("@MaxPassRate", queryParams.MaxPassRate);
            parameters.Add("@MinPassRate", queryParams.MinPassRate);
            parameters.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            parameters.Add("@AuditState", queryParams.AuditState);
            // A new database context is created for each query and disposed as soon as the table
            // is returned.
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dc.QueryDataTable("Web_SubcontractQcBillDetail",
                    parameters, null, null, System.Data.CommandType.StoredProcedure, true);
            }
        }

        /// <summary>
        /// A null argument keeps the current parameters. Otherwise the whole object is replaced,
        /// and any non-empty date is reparsed and rewritten as yyyy-MM-dd, which drops a time part.
        /// A string Convert.ToDateTime cannot parse throws a FormatException here.
        /// </summary>
        public override void SetQueryParams(SubcontractQCBillDetailPageParam argument)
        {
            if (argument == null)
            {
                return;
            }
            queryParams = argument;

            if (!string.IsNullOrEmpty(queryParams.StartDate))
            {
                queryParams.StartDate = Convert.ToDateTime(queryParams.StartDate).ToString("yyyy-MM-dd");
            }
            if (!string.IsNullOrEmpty(queryParams.EndDate))
            {
                queryParams.EndDate = Convert.ToDateTime(queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// Totals each quantity in both its whole and float form: the quantities sent, inspected,
        /// qualified, failed and reached. Base totals are then added under the user's setting for
        /// defined-text sums.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("pqqty");
            items.Add("pqfloatqty");
            items.Add("qcqty");
            items.Add("qcfloatqty");
            items.Add("qualifiedqty");
            items.Add("qualifiedfloatqty");
            items.Add("failqty");
            items.Add("failfloatqty");
            items.Add("reachqty");
            items.Add("reachfloatqty");

            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            return "委外质检明细表";
        }
    }

    /// <summary>
    /// Defaults: SID 2, first search skipped, opened from menu, empty custom condition and audit
    /// state 1. Comment, Explain, OrderState, BillNumberID and SIDs are not read by either
    /// provider.
    /// </summary>
    [Serializable]
    public class SubcontractQCBillDetailPageParam : PageBaseParams
    {
        public int OperatorID { get; set; }
        public int BillType { get; set; }
        public long BillNumberID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string SIDs { get; set; }
        public int SID { get; set; } = 2;
        public string BillCode { get; set; }
        public string OrderBillCode { get; set; }
        public string PQSendBillCode { get; set; }
        public string TaskBillCode { get; set; }
        public string EIDs { get; set; }
        public string DIDs { get; set; }
        public string DealBids { get; set; }
        public string StockTypeIds { get; set; }
        public string PTypeIDs { get; set; }
        public string PIDs { get; set; }
        public string BrandIDs { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int OrderState { get; set; }
        public int PQType { get; set; }
        public int PQStatistics { get; set; }
        public decimal? MinPassRate { get; set; }
        public decimal? MaxPassRate { get; set; }
        public bool IsSkipFirstSearch { get; set; } =true;
        public bool IsMenu { get; set; } = true;
        public string DiyConditon { get; set; } = "";
        public int AuditState { get; set; } = 1;
        /// <summary>
        /// Read only by the fail-detail source, which passes it to its procedure without turning
        /// null into an empty string.
        /// </summary>
        public string ids { get; set; }
    }

    [Serializable]
    public class SubcontractQCFailBillDetailQueryDataProvider
        : ReportMemoryDataSource<SubcontractQCBillDetailPageParam>
    {
        /// <summary>
        /// Whether the first query is skipped comes from IsSkipFirstSearch, which defaults to true.
        /// </summary>
        public SubcontractQCFailBillDetailQueryDataProvider(SubcontractQCBillDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }

        /// <summary>
        /// Sends only the bill type and the ids list; the date and other filters on the shared
        /// parameters have no effect here.
        /// </summary>
        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@ids", queryParams.ids);
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dc.QueryDataTable("Web_SubcontractQcFailDetailSearch",
                    parameters, null, null, System.Data.CommandType.StoredProcedure, true);
            }
        }
        /// <summary>
        /// Left empty, so posted parameters are ignored and this source keeps the object it was
        /// built with.
        /// </summary>
        public override void SetQueryParams(SubcontractQCBillDetailPageParam argument)
        {
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("floatqty");
            items.Add("reachqty");
            items.Add("reachfloatqty");
            base.AddSummaryItems(items, false, true, UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            // Returns the same number Initialize sets as the bill type.
            return "828";
        }
        public override string GetReportType()
        {
            return "bill";
        }
        public override int GetType()
        {
            return 3;
        }
    }
}
