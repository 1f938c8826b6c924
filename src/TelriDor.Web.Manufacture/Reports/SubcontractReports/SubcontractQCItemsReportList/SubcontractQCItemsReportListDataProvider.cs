/*
 * Supplies the rows for the subcontract quality-inspection report. Query turns the page parameters
 * into arguments for the WEB_SubcontractQCReport query and returns the whole result as one
 * in-memory table. SetQueryParams replaces the stored parameters between searches. AddSummaryItems
 * names the quantity columns that get totals, and reportName returns the report title.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules;
using TelriDor.Web.Manufacture;
using System;
using System.Data;
using TelriDor.Web.Config;
using System.IO;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractQCItemsReportList
{
    [Serializable]
    public class SubcontractQCItemsReportListDataProvider : ReportMemoryDataSource<SubcontractQCItemsReportListPageParam>
    {
        /// <summary>
        /// The base receives the session connection string and the IsSkipFirstSearch flag taken
        /// from the parameters, so each caller decides whether the first search runs.
        /// </summary>
        public SubcontractQCItemsReportListDataProvider(SubcontractQCItemsReportListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }

        protected override DataTable Query()
        {
            // The operator's SID and EID come from the session, not from the page, so a request
            // cannot ask for another user's scope.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@SIDs", UserInfoSetting.SID);
            // Every text filter is converted to "" when it is null or empty, so the query only
            // ever receives empty strings and never nulls.
            parameters.Add("@DIDs", (queryParams.DIDs.IsNullOrEmpty()) ? "" : queryParams.DIDs);  //部门ID
            parameters.Add("@EIDs", (queryParams.EIDs.IsNullOrEmpty()) ? "" : queryParams.EIDs);
            parameters.Add("@PIDs", (queryParams.PIDs.IsNullOrEmpty()) ? "" : queryParams.PIDs);
            parameters.Add("@BrandIDs", (queryParams.BrandIDs.IsNullOrEmpty()) ? "" : queryParams.BrandIDs);
            parameters.Add("@StockTypeIds", (queryParams.StockTypeIds.IsNullOrEmpty()) ? "" : queryParams.StockTypeIds);
            parameters.Add("@PTypeIDs", (queryParams.PTypeIDs.IsNullOrEmpty()) ? "" : queryParams.PTypeIDs);
            parameters.Add("@QCItemIDS", (queryParams.QCItemIDS.IsNullOrEmpty()) ? "" : queryParams.QCItemIDS);
            parameters.Add("@Comment", (queryParams.Comment.IsNullOrEmpty()) ? "" : queryParams.Comment);
            parameters.Add("@Explain", (queryParams.Explain.IsNullOrEmpty()) ? "" : queryParams.Explain);
            parameters.Add("@DiyConditon", (queryParams.DiyConditon.IsNullOrEmpty()) ? "" : queryParams.DiyConditon);

            parameters.Add("@strSubcontractTaskBillCode", (queryParams.SubcontractTaskBillCode.IsNullOrEmpty()) ? "" : queryParams.SubcontractTaskBillCode);
            parameters.Add("@strSubcontractSendBillCode", (queryParams.SubcontractSendBillCode.IsNullOrEmpty()) ? "" : queryParams.SubcontractSendBillCode);
            parameters.Add("@strSubcontractQCBillCode", (queryParams.SubcontractQCBillCode.IsNullOrEmpty()) ? "" : queryParams.SubcontractQCBillCode);
            parameters.Add("@strSubcontractReceiveBillCode", (queryParams.SubcontractReceiveBillCode.IsNullOrEmpty()) ? "" : queryParams.SubcontractReceiveBillCode);

            // ifShowBillCode and ifShowPType are passed through as they are, without the
            // empty-string conversion used for the text filters.
            parameters.Add("@ifShowBillCode", queryParams.ifShowBillCode);
            parameters.Add("@ifShowPType", queryParams.ifShowPType);
            parameters.Add("@DiyConditon", (queryParams.DiyConditon.IsNullOrEmpty()) ? "" : queryParams.DiyConditon);
            parameters.Add("@intOPID", SessionManager.EID);


            // The context is created for this single call and disposed when the using block ends,
            // and the table is returned from inside it.
            using (IDbContext dbContext = base.DbContextFactory.Create())
            {
                return dbContext.QueryDataTable("WEB_SubcontractQCReport", parameters);
            }
        }

        public override void SetQueryParams(SubcontractQCItemsReportListPageParam argument)
        {
            // A null argument is ignored, so the provider keeps the parameters it already holds
            // instead of losing them.
            if (argument == null)
            {
                return;
            }
            this.queryParams = argument;
        }



        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Totals are requested for the qualified, failed and overall quantity columns. The
            // base call then adds its own items according to the user's custom-text summing
            // setting.
            items.Add("qualifiedqty");
            items.Add("failqty");
            items.Add("qty");

            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "委外加工质检报告查询";
        }
    }
}
