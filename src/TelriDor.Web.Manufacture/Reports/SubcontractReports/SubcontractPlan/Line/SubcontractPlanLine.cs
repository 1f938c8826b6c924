/*
 * Backs the subcontract plan line report. The controller builds a SubcontractPlanLineDataProvider
 * from pageParams and puts it into Context along with permission and unit flags. When a page of
 * rows is requested, Query turns the row offset into a page number and runs
 * Web_SearchSubcontractPlanLine. It then records the total count and caches eight quantity totals
 * in sumData. DoSum later returns that cache, so the summary row reflects the most recent Query.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractPlan.Line
{
    public class SubcontractPlanLine : ReportBaseController<SubcontractPlanLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DataSource"] = new SubcontractPlanLineDataProvider(pageParams);

            // These are the same keys and flags that SubcontractPlanList sets, so both report
            // pages share the export and print limits.
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTPLANLIST_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTPLANLIST_PRINT;
            Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
            Context["showDetail"] = LimitSetting.LIMIT_SUBCONTRACTPLANDETAIL_SEARCH;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "委外加工计划线性表"
            };
        }
    }

    [Serializable]
    public class SubcontractPlanLineDataProvider : SpDataProviderBase<SubcontractPlanLinePageParams>
    {
        #region DataProvider
        public SubcontractPlanLineDataProvider(SubcontractPlanLinePageParams argument) : base(ConnectionUtils.GetSessionConnectionString, argument, false) { }

        public override void SetQueryParams(SubcontractPlanLinePageParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameters = new SqlDbParameters();

            // The offset first is taken as zero-based, while the procedure wants a one-based page
            // number. For example, first 40 and count 20 give ceil(41 / 20) = ceil(2.05) = 3. A
            // count of 0 skips the division and sends page 1 with page size 0.
            decimal pageNo = 1;
            if (count != 0)
            {
                pageNo = Math.Ceiling((Convert.ToDecimal(first) + 1) / Convert.ToDecimal(count));
            }
            parameters.Add("@OperatorId", SessionManager.EID);
            // Text and id filters go through AsEmptyIfNull, but the four state filters below are
            // passed as they are.
            parameters.Add("@Parid", queryParams.ParId.AsEmptyIfNull());
            parameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            parameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            parameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@PlanStartDate", queryParams.PlanStartDate.AsEmptyIfNull());
            parameters.Add("@PlanEndDate", queryParams.PlanEndDate.AsEmptyIfNull());
            parameters.Add("@DealBIds", queryParams.DealBId.AsEmptyIfNull());
            parameters.Add("@EIDs", queryParams.EId.AsEmptyIfNull());
            parameters.Add("@PIDs", queryParams.PId.AsEmptyIfNull());
            parameters.Add("@PCIDs", queryParams.PcId.AsEmptyIfNull());
            parameters.Add("@BrandIDs", queryParams.BrandId.AsEmptyIfNull());
            parameters.Add("@AuditState", queryParams.AuditState);
            parameters.Add("@TaskState", queryParams.TaskState);
            parameters.Add("@AbortState", queryParams.AbortState);
            parameters.Add("@DoneState", queryParams.DoneState);
            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            parameters.Add("@PageNo", pageNo);
            parameters.Add("@PageSize", count);
            // The output value is read back after the call and given to SetItemCount.
            parameters.Add("@ColumnCount", 0, DbType.Int32, ParameterDirection.Output);

            DataTable[] ds;
            using (var db = DbContextFactory.Create())
            {
                // The first returned table holds the page rows and the second holds a single
                // totals row.
                ds = db.ExecuteProcedureEx("Web_SearchSubcontractPlanLine", parameters);
            }
            this.SetItemCount(parameters.Get<int>("@ColumnCount"));
            // The cache is cleared on every call so DoSum never returns totals from an earlier
            // query. After an empty page sumData stays empty, and AddSummaryItems adds nothing.
            sumData.Clear();
            if (ds[0].Rows.Count <= 0) return ds[0];
            // This is reached only when the first table has rows. Each of the eight keys must
            // exist as a column of the totals row, or the DataRow indexer throws.
            DataRow row = ds[1].Rows[0];
            sumData.Add("qty", row["qty"]);
            sumData.Add("stopqty", row["stopqty"]);
            sumData.Add("taskqty", row["taskqty"]);
            sumData.Add("reachqty", row["reachqty"]);
            sumData.Add("floatqty", row["floatqty"]);
            sumData.Add("stopfloatqty", row["stopfloatqty"]);
            sumData.Add("taskfloatqty", row["taskfloatqty"]);
            sumData.Add("reachfloatqty", row["reachfloatqty"]);
            return ds[0];

        }
        #region AddSummaryItems

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sum)
        {
            // An empty sum, left by Query after an empty page, produces no summary items.
            if (sum.Count <= 0) return;
            items.Add("qty", sum["qty"]);
            items.Add("stopqty", sum["stopqty"]);
            items.Add("taskqty", sum["taskqty"]);
            items.Add("reachqty", sum["reachqty"]);
            items.Add("floatqty", sum["floatqty"]);
            items.Add("stopfloatqty", sum["stopfloatqty"]);
            items.Add("taskfloatqty", sum["taskfloatqty"]);
            items.Add("reachfloatqty", sum["reachfloatqty"]);
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count comes from rowCount under intRowCount with 0 as the default argument,
            // not from @ColumnCount. The totals are whatever the last Query stored.
            itemCount = rowCount.GetValue("intRowCount", 0);
            return this.sumData;
        }
        #endregion
        #endregion
    }
}
