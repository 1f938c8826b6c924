/*
 * Loads the subcontract PQ-send bill detail report in one call to Web_SearchSubcontractPQDetail,
 * and the memory data source base holds the rows. SetQueryParams stores the filters and normalizes
 * the date range. Query then sends them with the session operator and the user's SIDs.
 * AddSummaryItems lists the quantity columns to total, and reportName gives the report title.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using TelriDor.Web.Config;
namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractPQSendBill.SearchSubcontractPQSendBillDetail
{
    [Serializable]
    public class SubcontractPQSendBillDetailQueryDataProvider : ReportMemoryDataSource<SubcontractPQSendBillDetailPageParam>
    {
        /// <summary>
        /// IsSkipFirstSearch is passed through to the base constructor unchanged.
        /// </summary>
        public SubcontractPQSendBillDetailQueryDataProvider(SubcontractPQSendBillDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {

        }

        /// <summary>
        /// Takes no paging arguments, so one call returns the whole filtered result.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters p = new SqlDbParameters();
            // The operator and SIDs come from the session and user settings, not from the page
            // params, so the client cannot choose them.
            p.Add("@OperatorID", SessionManager.EID);
            p.Add("@BillType", queryParams.BillType);
            // Null or empty text filters are sent as an empty string. Non-empty values are sent as
            // given.
            p.Add("@BillDateEnd", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            p.Add("@BillDateStart", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            p.Add("@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode);
            p.Add("@OrderBillCode", queryParams.OrderBillCode.IsNullOrEmpty() ? "" : queryParams.OrderBillCode);
            p.Add("@TaskBillCode", queryParams.TaskBillCode.IsNullOrEmpty() ? "" : queryParams.TaskBillCode);
            p.Add("@SIDs", UserInfoSetting.SID);
            p.Add("@DealBids", queryParams.DealBids.IsNullOrEmpty() ? "" : queryParams.DealBids);
            p.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            p.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            p.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            p.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            p.Add("@OrderState", queryParams.OrderState);
            p.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
            p.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            p.Add("@Comment", queryParams.Comment.IsNullOrEmpty() ? "" : queryParams.Comment);
            p.Add("@Explain", queryParams.Explain.IsNullOrEmpty() ? "" : queryParams.Explain);
            p.Add("@Remarks", queryParams.Remarks.IsNullOrEmpty() ? "" : queryParams.Remarks);
            p.Add("@AuditState", queryParams.AuditState);
            p.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            // The context is disposed once the table has been returned.
            using (var context = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                return context.QueryDataTable("Web_SearchSubcontractPQDetail", p, null, null, CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(SubcontractPQSendBillDetailPageParam argument)
        {
            // A null argument is ignored, and the previously stored params stay in effect.
            if (argument == null)
            {
                return;
            }
            this.queryParams = argument;
            // Dates are reduced to the yyyy-MM-dd form, so a time part is dropped and month and
            // day are zero-padded. Convert.ToDateTime throws FormatException on text it cannot
            // parse.
            if (!string.IsNullOrEmpty(queryParams.StartDate))
                queryParams.StartDate = (Convert.ToDateTime(queryParams.StartDate)).ToString("yyyy-MM-dd");
            if (!string.IsNullOrEmpty(queryParams.EndDate))
                queryParams.EndDate = (Convert.ToDateTime(queryParams.EndDate)).ToString("yyyy-MM-dd");
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Each quantity column is listed with its floatqty counterpart, and the base call then
            // adds its own totals. The last flag comes from UserConfigSetting.IsUseDefineTextSum.
            items.Add("qty");
            items.Add("floatqty");
            items.Add("qcqty");
            items.Add("qcfloatqty");
            items.Add("pqconcessionqty");
            items.Add("pqconcessionfloatqty");
            items.Add("pqrejectqty");
            items.Add("pqrejectfloatqty");
            items.Add("cgqty");
            items.Add("cgfloatqty");
            items.Add("rbjsqty");
            items.Add("rbjsfloatqty");
            items.Add("trashreachqty");
            items.Add("trashreachfloatqty");
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// Fixed title for the report: the production inspection detail report.
        /// </summary>
        public override string reportName()
        {
            return "生产送检明细表";
        }
    }
}
