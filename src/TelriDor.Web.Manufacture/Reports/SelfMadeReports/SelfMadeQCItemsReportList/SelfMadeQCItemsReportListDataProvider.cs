/*
 * Holds the filter set for the QC items report and a memory data source that runs it. Query maps
 * the filters onto parameters of the WEB_SelfMadeQCReport stored procedure and returns the whole
 * result table from one call. The status and operator values come from the session rather than
 * from the page parameters. SetQueryParams swaps in new filters between queries, and
 * AddSummaryItems names the three quantity columns to total.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;


namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeQCItemsReportList
{
    [Serializable]
    public class SelfMadeQCItemsReportListPageParam : PageBaseParams
    {
        public int OperatorID { get; set; }
        public string SIDs { get; set; }
        public string EIDs { get; set; }
        public string DIDs { get; set; }
        public string StockTypeIds { get; set; }
        public string PTypeIDs { get; set; }
        public string PIDs { get; set; }
        public string BrandIDs { get; set; }
        public string QCItemIDS { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public string SelfMadeTaskBillCode { get; set; }
        public string SelfMadeSendBillCode { get; set; }
        public string SelfMadeQCBillCode { get; set; }
        public string SelfMadeReceiveBillCode { get; set; }
        /// <summary>
        /// ifShowBillCode and ifShowPType are sent to the procedure as plain ints, with no mapping
        /// in between.
        /// </summary>
        public int ifShowBillCode { get; set; }
        public int ifShowPType { get; set; }
        /// <summary>
        /// 首次搜索
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;
        public string DiyConditon { get; set; } = "";
    }

    [Serializable]
    public class SelfMadeQCItemsReportListDataProvider : ReportMemoryDataSource<SelfMadeQCItemsReportListPageParam>
    {
        /// <summary>
        /// The base gets the session connection-string getter, the filters, and the
        /// IsSkipFirstSearch flag taken from those same filters.
        /// </summary>
        public SelfMadeQCItemsReportListDataProvider(SelfMadeQCItemsReportListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }

        protected override DataTable Query()
        {
            SqlDbParameters sqlParams = new SqlDbParameters();
            // The session SID is sent here, so the page's SIDs property has no effect on this
            // query.
            sqlParams.Add("@SIDs", SessionManager.SID);
            // Every string filter that is null or empty is sent as an empty string, so the
            // procedure never receives null for these parameters.
            sqlParams.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            sqlParams.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            sqlParams.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            sqlParams.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            sqlParams.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
            sqlParams.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            sqlParams.Add("@QCItemIDS", queryParams.QCItemIDS.IsNullOrEmpty() ? "" : queryParams.QCItemIDS);
            sqlParams.Add("@Comment", queryParams.Comment.IsNullOrEmpty() ? "" : queryParams.Comment);
            sqlParams.Add("@Explain", queryParams.Explain.IsNullOrEmpty() ? "" : queryParams.Explain);
            sqlParams.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            sqlParams.Add("@strSelfMadeTaskBillCode", queryParams.SelfMadeTaskBillCode.IsNullOrEmpty() ? "" : queryParams.SelfMadeTaskBillCode);
            sqlParams.Add("@strSelfMadeSendBillCode", queryParams.SelfMadeSendBillCode.IsNullOrEmpty() ? "" : queryParams.SelfMadeSendBillCode);
            sqlParams.Add("@strSelfMadeQCBillCode", queryParams.SelfMadeQCBillCode.IsNullOrEmpty() ? "" : queryParams.SelfMadeQCBillCode);
            sqlParams.Add("@strSelfMadeReceiveBillCode", queryParams.SelfMadeReceiveBillCode.IsNullOrEmpty() ? "" : queryParams.SelfMadeReceiveBillCode);
            sqlParams.Add("@ifShowBillCode", queryParams.ifShowBillCode);
            sqlParams.Add("@ifShowPType", queryParams.ifShowPType);
            sqlParams.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            // The operator comes from the session EID, and the OperatorID property is not read.
            sqlParams.Add("@intOPID", SessionManager.EID);
            // A new database context is created for each query, and the using block disposes it
            // once the table has been read.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return db.QueryDataTable("WEB_SelfMadeQCReport", sqlParams, commandType: System.Data.CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(SelfMadeQCItemsReportListPageParam argument)
        {
            // A null argument leaves the previous filters in place instead of clearing them.
            if (argument == null)
            { return; }
            queryParams = argument;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // These names must match columns in the table returned by Query, or there is nothing
            // to total. The base call then adds its own items, passing two true flags and the
            // user's define-text-sum setting.
            items.Add("qualifiedqty");
            items.Add("failqty");
            items.Add("qty");
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "生产质检报告查询";
        }
    }
}
