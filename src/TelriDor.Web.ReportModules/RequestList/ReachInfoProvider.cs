/*
 * Loads the arrival-status rows for one purchase request bill and names the columns the report
 * totals. A stored procedure receives the bill ID, the current session user and the caller's sort
 * clause. The query, summary and parameter-replacement pattern matches the ordering provider. Only
 * the procedure called and the set of summary columns differ.
 */
using System;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using JalviTec.ORM;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.RequestList {
    //请购单-到货情况
    [Serializable]
    public class ReachInfoProvider : ReportMemoryDataSource<InfoParam> {
        public ReachInfoProvider(InfoParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param) {
        }

        protected override DataTable Query() {
            var parameters = new SqlDbParameters();
            var data = new DataTable();
            using (var db = DbContextFactory.Create()) {
                parameters.Add("@strBillNumberID", queryParams.BillNumberID);
                parameters.Add("@strOPID", SessionManager.EID);
                // The sort clause goes through AsEmptyIfNull instead of being bound straight from
                // OrderBy.
                parameters.Add("@strOrder", queryParams.OrderBy.AsEmptyIfNull());
                data = db.QueryDataTable("WEB_BuyRequest_List_Reach", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
            return data;
        }

        /// <summary>
        /// Uses the same list as the ordering provider, except that reachqty is not totalled here.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items) {
            items.Add("qty");
            items.Add("ntotal");
            items.Add("ndiscounttotal");
            items.Add("ntaxmoney");
            items.Add("ntaxtotal");
            items.Add("backqty");
            items.Add("total");
            items.Add("discounttotal");
            items.Add("taxmoney");
            items.Add("taxtotal");
            items.Add("floatqty");
            base.AddSummaryItems(items, true, false, TelriDor.Web.Config.UserConfigSetting.IsUseDefineTextSum);
        }

        public override void SetQueryParams(InfoParam arguemnt) {
            this.queryParams = arguemnt;
        }

        public override string reportName() {
            return "请购单查询-到货情况";
        }
    }
}
