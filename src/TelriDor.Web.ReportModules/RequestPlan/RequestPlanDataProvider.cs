/*
 * Supplies the rows for the request plan processing list. It binds every filter in
 * RequestPlanParam, plus the session user, to a stored procedure and returns the resulting table.
 * The controller builds it from the page parameters. SetQueryParams swaps in a new parameter
 * object, and each Query call reads the current one. It also registers the quantity and amount
 * columns that the report totals.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using JalviTec.ORM;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.RequestPlan {
    [Serializable]
    public class RequestPlanDataProvider : ReportMemoryDataSource<RequestPlanParam> {
        public RequestPlanDataProvider(RequestPlanParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param) {
            // Sets the base flag IsFirstSkipQuery to true; none of the bill-detail providers set
            // it.
            IsFirstSkipQuery = true;
        }

        public override void SetQueryParams(RequestPlanParam argument) {
            this.queryParams = argument as RequestPlanParam;
        }

        protected override DataTable Query() {
            var parameters = new SqlDbParameters();
            // The date filters are bound as the raw strings held in the parameter object, and are
            // null when the caller has not set them.
            parameters.Add("@datBeginDate", queryParams.StartDate);
            parameters.Add("@datEndDate", queryParams.EndDate);
            parameters.Add("@datRequestStartDate", queryParams.RequestStartDate);
            parameters.Add("@datRequestEndDate", queryParams.RequestEndDate);
            parameters.Add("@strBillCode", queryParams.BillCode);
            parameters.Add("@strPCTypeID", queryParams.PCTypeID);
            parameters.Add("@strPTypeID", queryParams.PTypeID);
            parameters.Add("@strBrandID", queryParams.BrandID);
            parameters.Add("@strETypeID", queryParams.ETypeID);
            parameters.Add("@strDTypeID", queryParams.DTypeID);
            parameters.Add("@strExplain", queryParams.Explain);
            parameters.Add("@strComment", queryParams.Comment);
            parameters.Add("@strRemarks", queryParams.Remarks);
            parameters.Add("@strPlanState", queryParams.PlanState);
            parameters.Add("@strOPID", SessionManager.EID);
            // The sort order is always sent as an empty string here, whereas the bill-detail
            // providers forward OrderBy.
            parameters.Add("@strOrder", string.Empty);
            var dt = new DataTable();
            // The context comes from the factory registered under an empty name, and it is
            // disposed as soon as the procedure returns.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create()) {
                dt = db.QueryDataTable("WEB_RequestPlan_List", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
            return dt;
        }


        public override void AddSummaryItems(SummaryItemCollection items) {
            items.Add("mqty");
            items.Add("total");
            items.Add("discounttotal");
            items.Add("taxmoney");
            items.Add("taxtotal");
            // The second flag is true here, whereas the bill-detail providers pass false.
            base.AddSummaryItems(items, true, true, Config.UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName() {
            return "请购计划处理";
        }

    }
}
