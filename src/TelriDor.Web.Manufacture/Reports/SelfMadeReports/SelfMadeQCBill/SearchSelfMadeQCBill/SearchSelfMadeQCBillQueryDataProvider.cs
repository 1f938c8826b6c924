/*
 * Supplies the rows for the QC bill search grid. SetQueryParams stores the page parameters and
 * trims both dates to yyyy-MM-dd. Query turns those parameters into arguments for the stored
 * procedure Web_SearchSelfMadeQcBill and returns the table it yields. The operator comes from the
 * session, not from the page. AddSummaryItems names the quantity columns to total, then defers to
 * the base summary logic.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeQCBill.SearchSelfMadeQCBill
{

    #region 生产质检单查询
    /// <summary>
    /// 生产质检单查询
    /// </summary>
    [Serializable]
    public class SearchSelfMadeQCBillQueryDataProvider : ReportMemoryDataSource<SearchSelfMadeQCBillPageParam>
    {
        /// <summary>
        /// Uses the session connection string. IsSkipFirstSearch is passed straight to the base
        /// class.
        /// </summary>
        public SearchSelfMadeQCBillQueryDataProvider(SearchSelfMadeQCBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }
        protected override DataTable Query()
        {
            var sqlPars = new SqlDbParameters();
            // The operator ID comes from the session, so a client cannot query as another operator
            // through the page parameters.
            sqlPars.Add("@OperatorID", SessionManager.EID);
            sqlPars.Add("@BillType", queryParams.BillType);
            // Text filters that IsNullOrEmpty reports as empty are sent as "", so the procedure
            // gets an empty string and not a missing value.
            sqlPars.Add("@BillDateEnd", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            sqlPars.Add("@BillDateStart", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            sqlPars.Add("@WIDs", queryParams.WIDs.IsNullOrEmpty() ? "" : queryParams.WIDs);
            sqlPars.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            sqlPars.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            sqlPars.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            sqlPars.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            sqlPars.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            sqlPars.Add("@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode);
            sqlPars.Add("@OrderBillCode", queryParams.OrderBillCode.IsNullOrEmpty() ? "" : queryParams.OrderBillCode);
            sqlPars.Add("@PQSendBillCode", queryParams.PQSendBillCode.IsNullOrEmpty() ? "" : queryParams.PQSendBillCode);
            sqlPars.Add("@TaskBillCode", queryParams.TaskBillCode.IsNullOrEmpty() ? "" : queryParams.TaskBillCode);
            sqlPars.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
            // SID is sent under the @SIDs name. SID and OrderState are passed as they are, with no
            // empty substitution.
            sqlPars.Add("@SIDs", queryParams.SID);
            sqlPars.Add("@OrderState", queryParams.OrderState);
            sqlPars.Add("@Comment", queryParams.Comment.IsNullOrEmpty() ? "" : queryParams.Comment);
            sqlPars.Add("@Explain", queryParams.Explain.IsNullOrEmpty() ? "" : queryParams.Explain);
            sqlPars.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            // A new context is created for each query and disposed once the table is read.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return db.QueryDataTable("Web_SearchSelfMadeQcBill", sqlPars, null, null, CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(SearchSelfMadeQCBillPageParam argument)
        {
            // A null argument keeps the previous parameters.
            if (argument == null)
            {
                return;
            }
            this.queryParams = argument;
            if (!string.IsNullOrEmpty(this.queryParams.StartDate))
            {
                // Convert.ToDateTime parses with the current culture and throws FormatException on
                // unparseable text. The time part is dropped, so the procedure always receives a
                // bare day.
                this.queryParams.StartDate = Convert.ToDateTime(this.queryParams.StartDate).ToString("yyyy-MM-dd");
            }
            if (!string.IsNullOrEmpty(this.queryParams.EndDate))
            {
                this.queryParams.EndDate = Convert.ToDateTime(this.queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            // Asks for totals on these six quantity columns by name, before the base call adds its
            // own summary settings.
            items.Add("totalqty");
            items.Add("pqreachqty");
            items.Add("qualifiedqty");
            items.Add("qualifiedfloatqty");
            items.Add("failqty");
            items.Add("failfloatqty");
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            return "生产质检单查询";
        }
    }

    #endregion
}
