/*
 * Runs the WEB_BuyQCReport stored procedure for the QC report query page and returns the resulting
 * table to the ReportMemoryDataSource base. Query turns each string filter from the page
 * parameters into a procedure argument, replacing null or empty values with "". It also adds two
 * int display switches and takes the store id from the user's settings and the employee id from
 * the session. SetQueryParams swaps in new parameters for later queries, and AddSummaryItems marks
 * the quantity columns to total.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using System.Data;
using TelriDor.Web.BaseModules;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.Buy.BuyQCItemsReportList
{
    [Serializable]
    public class BuyQCItemsReportListDataProvider : ReportMemoryDataSource<BuyQCItemsReportListPageParam>
    {
        public BuyQCItemsReportListDataProvider(BuyQCItemsReportListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }


        protected override DataTable Query()
        {
            SqlDbParameters p = new SqlDbParameters();
            // The store filter comes from the logged-in user's setting, not from the page's SIDs
            // property, which this query does not read.
            p.Add("@SIDs", UserInfoSetting.SID);
            // Each string filter is normalized so null and empty both reach the procedure as "";
            // for example, DIDs null becomes "".
            p.Add("@DIDs", (String.IsNullOrEmpty(this.queryParams.DIDs) ? "" : this.queryParams.DIDs));
            p.Add("@EIDs", String.IsNullOrEmpty(this.queryParams.EIDs) ? "" : this.queryParams.EIDs);
            p.Add("@PIDs", (String.IsNullOrEmpty(this.queryParams.PIDs) ? "" : this.queryParams.PIDs));
            p.Add("@BrandIDs", (String.IsNullOrEmpty(this.queryParams.BrandIDs) ? "" : this.queryParams.BrandIDs));
            p.Add("@StockTypeIds", (String.IsNullOrEmpty(this.queryParams.StockTypeIds) ? "" : this.queryParams.StockTypeIds));
            p.Add("@PTypeIDs", (String.IsNullOrEmpty(this.queryParams.PTypeIDs) ? "" : this.queryParams.PTypeIDs));
            p.Add("@QCItemIDS", (String.IsNullOrEmpty(this.queryParams.QCItemIDS) ? "" : this.queryParams.QCItemIDS));
            p.Add("@Comment", (String.IsNullOrEmpty(this.queryParams.Comment) ? "" : this.queryParams.Comment));
            p.Add("@Explain", (String.IsNullOrEmpty(this.queryParams.Explain) ? "" : this.queryParams.Explain));
            p.Add("@DiyConditon", (String.IsNullOrEmpty(queryParams.DiyConditon) ? "" : queryParams.DiyConditon));
            p.Add("@strBuyOrderBillCode", (String.IsNullOrEmpty(queryParams.BuyOrderBillCode) ? "" : queryParams.BuyOrderBillCode));
            p.Add("@strBuySendBillCode", (String.IsNullOrEmpty(queryParams.BuySendBillCode) ? "" : queryParams.BuySendBillCode));
            p.Add("@strBuyQCBillCode", (String.IsNullOrEmpty(queryParams.BuyQCBillCode) ? "" : queryParams.BuyQCBillCode));
            p.Add("@strBuyBillCode", (String.IsNullOrEmpty(queryParams.BuyBillCode) ? "" : queryParams.BuyBillCode));
            // The two display switches are ints passed through unchanged, and they default to 0 in
            // the page parameters.
            p.Add("@ifShowBillCode", queryParams.ifShowBillCode);
            p.Add("@ifShowPType", queryParams.ifShowPType);
            p.Add("@DiyConditon", (String.IsNullOrEmpty(queryParams.DiyConditon) ? "" : queryParams.DiyConditon));
            
            
            // The operator id comes from the session, not from OperatorID on the page parameters.
            p.Add("@intOPID", SessionManager.EID);


            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // A context is created per query and disposed by the using block once the table is
                // returned.
                return context.QueryDataTable("WEB_BuyQCReport", p, commandType: System.Data.CommandType.StoredProcedure);
            }
          
        }

        public override void SetQueryParams(BuyQCItemsReportListPageParam argument)
        {
            // A null argument is ignored, so the previous parameters stay in effect.
            if (argument == null) return;
            this.queryParams = argument;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Registers the three quantity columns as totals before the base overload runs with
            // the user's custom text-sum setting.
            items.Add("qualifiedqty");
            items.Add("failqty");
            items.Add("qty");

            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "采购质检报告查询";
        }
    }
}
