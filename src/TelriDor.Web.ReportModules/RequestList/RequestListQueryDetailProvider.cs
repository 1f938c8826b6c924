/*
 * Supplies the detail rows for one purchase request. Query sends the chosen BillNumberID, the
 * signed-in user's EID and the caller's sort order to the WEB_BuyRequest_List_RequestDetail stored
 * procedure and returns the rows it gets back. AddSummaryItems registers the amount and quantity
 * columns to be totalled. Unlike the list provider, it passes false to the base constructor and
 * takes its context from DbContextFactory directly rather than through the IoC container.
 */
using System;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data.SqlClient;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using Galbenia.Web;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.ReportModules.RequestList
{
    [Serializable]
    public class RequestListQueryDetailProvider : ReportMemoryDataSource<InfoParam>
    {

        public RequestListQueryDetailProvider(InfoParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param, false)
        {
        }

        protected override DataTable Query()
        {
            var para = new SqlDbParameters();
            DataTable data = new DataTable();
            // Parameters are added inside the using block, but the procedure needs none of them
            // until QueryDataTable runs.
            using (var conn = DbContextFactory.Create())
            {
                para.Add("@strBillNumberID", this.queryParams.BillNumberID);
                para.Add("@strOPID", SessionManager.EID);
                // The sort order comes from the caller's OrderBy, passed through AsEmptyIfNull
                // before it is sent.
                para.Add("@strOrder", this.queryParams.OrderBy.AsEmptyIfNull());
                data = conn.QueryDataTable("WEB_BuyRequest_List_RequestDetail", para, null, null, CommandType.StoredProcedure, true);
            }
            return data;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // This list adds line amounts and tax columns (qty, total, discounttotal, taxmoney,
            // taxtotal) and floatqty to the stage totals, but leaves out unreachtaxtotal.
            items.Add("qty");
            items.Add("total");
            items.Add("discounttotal");
            items.Add("taxmoney");
            items.Add("taxtotal");
            items.Add("orderqty");
            items.Add("ordertaxtotal");
            items.Add("reachqty");
            items.Add("reachtaxtotal");
            items.Add("backqty");
            items.Add("backtaxtotal");
            items.Add("unreachqty");
            items.Add("floatqty");
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        public override void SetQueryParams(InfoParam arguemnt)
        {
            // The argument is assigned with no null check, unlike the list provider.
            this.queryParams = arguemnt;
        }

        public override string reportName()
        {
            return "请购单查询-请购情况";
        }
    }
}
