/*
 * Supplies the rows for the subcontract inspection-send detail report by running one stored
 * procedure over filters held in a page-parameter object. SetQueryParams swaps in a new parameter
 * object and trims its dates to yyyy-MM-dd. Query then reads that object, adds the session user
 * and the session department filter, and returns the procedure's table to the base data source.
 * AddSummaryItems names the columns the report totals.
 */
using Galbenia.Dependency;
using DapperExtensions;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using ReportEngine.Common;
using System;
using TelriDor.Web.Logger;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Manufacture.Core;
using System.Data;
using TelriDor.Web.CommonModules;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractPQSendBill.SearchSubcontractPQSendBillDetail
{
    [Serializable]
    public class SubcontractPQSendBillDetailQueryDataProvider : ReportMemoryDataSource<SubcontractPQSendBillDetailPageParam>
    {
        /// <summary>
        /// A null argument throws here, because IsSkipFirstSearch is read while the base call is
        /// built; that flag decides whether the first search runs.
        /// </summary>
        public SubcontractPQSendBillDetailQueryDataProvider(SubcontractPQSendBillDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {

        }
        /// <summary>
        /// Runs the WEB_SubcontractSendBillReport_Details stored procedure. Unlike the list
        /// provider, the dates are passed without an empty-string fallback, so a null date is
        /// passed as null.
        /// </summary>
        protected override DataTable Query()
        {
            // Every value below is read from the current queryParams, so SetQueryParams must run
            // first for new filters to take effect.
            var parameters = new SqlDbParameters();
            parameters.Add("@datBeginDate", queryParams.StartDate);
            parameters.Add("@datEndDate", queryParams.EndDate);
            // The department filter always comes from the session, not from queryParams.SIDs.
            parameters.Add("@SIDs", UserInfoSetting.SID);
            // Each optional text filter from here on becomes an empty string when null or empty,
            // so the procedure receives a value for every one of them.
            parameters.Add("@DealBids", queryParams.DealBids.IsNullOrEmpty() ? "" : queryParams.DealBids);
            parameters.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            parameters.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            parameters.Add("@Comment", queryParams.Comment.IsNullOrEmpty() ? "" : queryParams.Comment);
            parameters.Add("@Explain", queryParams.Explain.IsNullOrEmpty() ? "" : queryParams.Explain);
            parameters.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            parameters.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            parameters.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
            parameters.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            parameters.Add("@OrderBillCode", queryParams.OrderBillCode.IsNullOrEmpty() ? "" : queryParams.OrderBillCode);
            parameters.Add("@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode);
            parameters.Add("@TaskBillCode", queryParams.TaskBillCode.IsNullOrEmpty() ? "" : queryParams.TaskBillCode);
            parameters.Add("@OrderState", queryParams.OrderState.IsNullOrEmpty() ? "" : queryParams.OrderState);
            parameters.Add("@Remarks", queryParams.Remarks.IsNullOrEmpty() ? "" : queryParams.Remarks);
            parameters.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            // The operator is always the session user.
            parameters.Add("@intOPID", SessionManager.EID);
            // A fresh context is resolved from the container for each query, and the using block
            // disposes it once the table has been returned.
            using (var connection = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The procedure name is passed with CommandType.StoredProcedure, so it is executed
                // as a procedure, not as SQL text.
                return connection.QueryDataTable("WEB_SubcontractSendBillReport_Details", parameters, null, null, CommandType.StoredProcedure, true);

            }
        }
        /// <summary>
        /// A null argument keeps the previous parameters; the dates become yyyy-MM-dd, and text
        /// that cannot be parsed makes Convert.ToDateTime throw.
        /// </summary>
        public override void SetQueryParams(SubcontractPQSendBillDetailPageParam argument)
        {
            if (argument == null)
            {
                return;
            }
            // The new object replaces the old one whole, and the date trimming below changes that
            // same object.
            this.queryParams = argument;
            if (!string.IsNullOrEmpty(this.queryParams.StartDate))
            {
                // Any time part is dropped; a value holding a date and a time keeps only its year,
                // month and day.
                this.queryParams.StartDate = Convert.ToDateTime(this.queryParams.StartDate).ToString("yyyy-MM-dd");
            }
            if (!string.IsNullOrEmpty(this.queryParams.EndDate))
            {
                this.queryParams.EndDate = Convert.ToDateTime(this.queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }
        /// <summary>
        /// Only qty and freeqty are totalled on the detail page; the names must match columns the
        /// stored procedure returns.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("freeqty");
            // After the two fixed columns, this overload adds further summary items, with the
            // user's IsUseDefineTextSum setting passed as its last flag.
            this.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            return "委外送检明细表";
        }
    }
}
