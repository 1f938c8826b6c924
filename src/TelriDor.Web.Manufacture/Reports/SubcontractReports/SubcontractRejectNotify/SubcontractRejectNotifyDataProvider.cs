/*
 * Supplies the rows for the subcontract rejection-notice report. Query sends the page filters, the
 * operator and the codes of the related task, send, QC and original bills to
 * Web_Subcontract_RejectNotify and returns the result as one in-memory table. AddSummaryItems asks
 * for totals on two quantity columns, and reportName gives the title.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules;
using System;
using System.Data;
using System.IO;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractRejectNotify
{
    #region 数据提供者
    /// <summary>
    /// 委外加工拒收通知 数据提供者
    /// </summary>
    [Serializable]
    public class SubcontractRejectNotifyDataProvider : ReportMemoryDataSource<SubcontractRejectNotifyPageParams>
    {
        /// <summary>
        /// True is always passed to the base as the third argument, whatever the parameters hold.
        /// </summary>
        public SubcontractRejectNotifyDataProvider(SubcontractRejectNotifyPageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        { }

        public override void SetQueryParams(SubcontractRejectNotifyPageParams argument)
        {
            // The argument is stored as it is, null included, unlike the QC report provider, which
            // ignores null.
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            // The start and end dates are passed without AsEmptyIfNull, so a null date reaches the
            // parameter unchanged, while the text filters below become empty strings.
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            parameters.Add("@EID", queryParams.EID.AsEmptyIfNull());
            parameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            parameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
            parameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            parameters.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            parameters.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
            parameters.Add("@SubcontractRejectBillCode", queryParams.SubcontractRejectBillCode.AsEmptyIfNull());
            parameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            //扩展
            parameters.Add("@OrderBillCode", queryParams.OrderBillCode.AsEmptyIfNull());
            parameters.Add("@SubcontractTaskBillCode", queryParams.SubcontractTaskBillCode.AsEmptyIfNull());
            parameters.Add("@SubcontractPQSendBillCode", queryParams.SubcontractPQSendBillCode.AsEmptyIfNull());
            parameters.Add("@SubcontractQCBillCode", queryParams.SubcontractQCBillCode.AsEmptyIfNull());
            parameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());

            using (IDbContext dbContext = base.DbContextFactory.Create())
            {
                // The context lives only for this query and is disposed when the table is
                // returned.
                return dbContext.QueryDataTable("Web_Subcontract_RejectNotify", parameters);
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Totals cover only qty and floatqty. This override does not call the base, so the
            // base adds no further summary items.
            items.Add("qty");
            items.Add("floatqty");
        }

        public override string reportName()
        {
            return "委外加工拒收通知";
        }
    }
    #endregion
}
