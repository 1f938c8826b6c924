/*
 * Supplies in-memory report data for the send-bill search page. The constructor takes the session
 * connection string, the page parameters and their skip-first-search flag. SetQueryParams replaces
 * the parameters and trims both dates to yyyy-MM-dd. Query maps every filter to a parameter of the
 * stored procedure WEB_SubcontractSendBillReport, turning null or empty strings into "", and
 * returns the resulting DataTable. AddSummaryItems names the quantity fields that are totalled.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Manufacture.Core;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractPQSendBill.SearchSubcontractPQSendBill
{
    [Serializable]
    public class SubcontractPQSendBillQueryDataProvider : ReportMemoryDataSource<SubcontractPQSendListPageParam>
    {
        /// <summary>
        /// Passing null throws here, because IsSkipFirstSearch is read before the base constructor
        /// runs.
        /// </summary>
        public SubcontractPQSendBillQueryDataProvider(SubcontractPQSendListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {


        }
        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            // Each string filter is sent as "" when it is null or empty, so the procedure always
            // receives a string.
            parameters.Add("@datBeginDate", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            parameters.Add("@datEndDate", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            // The SID filter comes from UserInfoSetting, not from queryParams.SIDs, which Query
            // never sends.
            parameters.Add("@SIDs", UserInfoSetting.SID);
            parameters.Add("@DealBids", queryParams.DealBids.IsNullOrEmpty() ? "" : queryParams.DealBids);
            parameters.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            parameters.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            parameters.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            parameters.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            parameters.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
            parameters.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            parameters.Add("@Comment", queryParams.Comment.IsNullOrEmpty() ? "" : queryParams.Comment);
            parameters.Add("@Explain", queryParams.Explain.IsNullOrEmpty() ? "" : queryParams.Explain);
            parameters.Add("@OrderBillCode", queryParams.OrderBillCode.IsNullOrEmpty() ? "" : queryParams.OrderBillCode);
            parameters.Add("@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode);
            parameters.Add("@QCBillCode", queryParams.QCBillCode.IsNullOrEmpty() ? "" : queryParams.QCBillCode);
            parameters.Add("@TaskBillCode", queryParams.TaskBillCode.IsNullOrEmpty() ? "" : queryParams.TaskBillCode);
            parameters.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            // AuditState and QCType are passed unchanged, with no mapping for empty values.
            parameters.Add("@AuditState", queryParams.AuditState);
            parameters.Add("@QCType", queryParams.QCType);
            // The operator is taken from the session, not from queryParams.OperatorID.
            parameters.Add("@intOPID", SessionManager.EID);
            // The context is disposed as soon as the DataTable has been returned.
            using (var connection = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return connection.QueryDataTable("WEB_SubcontractSendBillReport", parameters, null, null, CommandType.StoredProcedure, true);
            }
        }
        public override void SetQueryParams(SubcontractPQSendListPageParam argument)
        {
            // A null argument leaves the current parameters in place.
            if (argument == null)
            {
                return;
            }
            this.queryParams = argument;
            if (!string.IsNullOrEmpty(this.queryParams.StartDate))
            {
                // Convert.ToDateTime parses using the current culture and throws a FormatException
                // on text it cannot read; the time part is dropped by the format.
                this.queryParams.StartDate = System.Convert.ToDateTime(this.queryParams.StartDate).ToString("yyyy-MM-dd");
            }
            if (!string.IsNullOrEmpty(this.queryParams.EndDate))
            {
                this.queryParams.EndDate = System.Convert.ToDateTime(this.queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // The four quantity fields and their four float counterparts are added before the base
            // overload adds its own items.
            items.Add("qty");
            items.Add("qcqty");
            items.Add("reachqty");
            items.Add("pqrejectqty");
            items.Add("floatqty");
            items.Add("qcfloatqty");
            items.Add("reachfloatqty");
            items.Add("pqrejectfloatqty");
            // UserConfigSetting.IsUseDefineTextSum is passed as the last flag to the base
            // overload.
            this.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            return "委外送检单查询";
        }
    }
}
