/*
 * Backs the subcontract plan summary report with the same flow as the line report. The controller
 * places a SubcontractPlanListDataProvider and permission flags in Context. Query pages through
 * Web_SearchSubcontractPlanList and caches eight quantity totals in sumData, and DoSum with
 * AddSummaryItems turn that cache into the summary row. The page parameters class in this file
 * carries the line report's filter set without QuerySourceType.
 */
using System;
using System.Linq;
using System.Web;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.UI;
using TelriDor.Web.Models;
using TelriDor.Web.Core;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractPlan.Tree
{
    /// <summary>
    /// This controller is marked NeedLogin, which the line report controller is not, and its
    /// GetPageInfo also sets a PageID that the line report leaves unset.
    /// </summary>
    [NeedLogin]
    public class SubcontractPlanList : ReportBaseController<SubcontractPlanListPageParams>
    {
        public override void Initialize()
        {
             base.Initialize();
            Context["DataSource"] = new SubcontractPlanListDataProvider(pageParams);

            // These flags are stored under the same keys the line report uses, so both pages share
            // the export and print limits.
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTPLANLIST_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTPLANLIST_PRINT;
            Context["showDetail"] = LimitSetting.LIMIT_SUBCONTRACTPLANDETAIL_SEARCH;
            Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SUBCONTRACTPLANLIST_SEARCH",
                PageTitle = "委外加工计划汇总表"
            };
        }
    }

    [Serializable]
    public class SubcontractPlanListDataProvider : SpDataProviderBase<SubcontractPlanListPageParams>
    {
        #region DataProvider
        /// <summary>
        /// This matches the line provider except for the third base argument, which is true here.
        /// </summary>
        public SubcontractPlanListDataProvider(SubcontractPlanListPageParams argument) : base(ConnectionUtils.GetSessionConnectionString, argument, true) { }

        public override void SetQueryParams(SubcontractPlanListPageParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameters = new SqlDbParameters();

            decimal pageNo = 1;
            if (count != 0)
            {
                // For example, first 0 and count 50 give ceil(1 / 50) = 1, and first 50 gives
                // ceil(51 / 50) = 2. A count of 0 keeps page 1 and sends page size 0.
                pageNo = Math.Ceiling((Convert.ToDecimal(first) + 1) / Convert.ToDecimal(count));
            }
            parameters.Add("@OperatorId", SessionManager.EID);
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
            // The state filters are passed without AsEmptyIfNull, unlike the text filters around
            // them.
            parameters.Add("@AuditState", queryParams.AuditState);
            parameters.Add("@TaskState", queryParams.TaskState);
            parameters.Add("@AbortState", queryParams.AbortState);
            parameters.Add("@DoneState", queryParams.DoneState);
            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            parameters.Add("@PageNo", pageNo);
            parameters.Add("@PageSize", count);
            // The output value is read after the call and passed to SetItemCount before any row
            // check.
            parameters.Add("@ColumnCount", 0, DbType.Int32, ParameterDirection.Output);

            DataTable[] ds;
            using (var db = DbContextFactory.Create())
            {
                // The procedure is expected to return at least two tables: the page rows first,
                // then one totals row.
                ds = db.ExecuteProcedureEx("Web_SearchSubcontractPlanList", parameters);
            }
            this.SetItemCount(parameters.Get<int>("@ColumnCount"));
            // The cache is cleared on each call so stale totals never outlive a new query. An
            // empty first table returns early and leaves sumData empty.
            sumData.Clear();
            if (ds[0].Rows.Count <= 0) return ds[0];
            // The column names of the totals row must match these keys, because a missing column
            // makes the DataRow indexer throw.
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

        /// <summary>
        /// The parameter named sumData hides the field of the same name, so every read here comes
        /// from the argument passed in.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // An empty collection, left by Query after an empty page, adds no items.
            if (sumData.Count <= 0) return;
                items.Add("qty", sumData["qty"]);
                items.Add("stopqty", sumData["stopqty"]);
                items.Add("taskqty", sumData["taskqty"]);
                items.Add("reachqty", sumData["reachqty"]);
                items.Add("floatqty", sumData["floatqty"]);
                items.Add("stopfloatqty", sumData["stopfloatqty"]);
                items.Add("taskfloatqty", sumData["taskfloatqty"]);
                items.Add("reachfloatqty", sumData["reachfloatqty"]);
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count is taken from the intRowCount entry of rowCount with 0 as the default
            // argument. The totals are those stored by the last Query.
            itemCount = rowCount.GetValue("intRowCount", 0);
            return this.sumData;
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Holds the bound filters for the summary report, and each id and state property maps to one
    /// procedure parameter in SubcontractPlanListDataProvider.Query.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractPlanListPageParams : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string BillCode { get; set; }
        public string PlanStartDate { get; set; }//计划时间从
        public string PlanEndDate { get; set; }//计划时间到
        public string DealBId { get; set; }
        public string EId { get; set; }
        public string DealBFullname { get; set; }//经手人
        public string EFullname { get; set; }//制单人
        public string PFullname { get; set; }
        public string PCFullname { get; set; }
        public string BrandFullname { get; set; }
        public string PId { get; set; }
        public string PcId { get; set; }
        public string BrandId { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string AuditState { get; set; }//审核状态
        public string AbortState { get; set; }//中止状态
        public string TaskState { get; set; }//任务状态
        public string DoneState { get; set; }//完成状态
        public string ParId { get; set; }//上级ID

    }
}
