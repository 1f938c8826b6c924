/*
 * In-memory report source for subcontract task bills. Query maps the page filters, the session's
 * EID and the subcontract task bill type onto parameters of the stored procedure
 * Web_QuerySubcontractTaskBillIndexDraft, then returns the table it produces. The connection
 * string comes from the session. SetQueryParams replaces the filter object, and the next Query
 * reads the new values.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using System.Data;
using TelriDor.Web;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractTask
{
    [Serializable]
    public class LoadSubcontractTaskBillDataProvider : ReportMemoryDataSource<LoadSubcontractTaskBilPageParams>
    {
        public LoadSubcontractTaskBillDataProvider(LoadSubcontractTaskBilPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Replaces the whole parameter object; no values are merged with the previous one.
        /// </summary>
        public override void SetQueryParams(LoadSubcontractTaskBilPageParams queryparams)
        {
            this.queryParams = queryparams;
        }

        protected override System.Data.DataTable Query()
        {
            var data = new System.Data.DataTable();
            var parames = new SqlDbParameters();

            // OperatorId takes the session's EID, while EId takes the page's EID filter, so the
            // two can differ. BillType is fixed to the subcontract task bill type, whatever the
            // page sends.
            parames.Add("OperatorId", SessionManager.EID)
                .Add("BeginDate", queryParams.StartDate)
                .Add("EndDate", queryParams.EndDate)
                .Add("ifAudit", queryParams.IfAudit)
                .Add("AbortStatus", queryParams.AbortStatus)
                .Add("MaterialStatus", queryParams.MaterialStatus)
                .Add("taskstate", queryParams.TaskState)
                .Add("PlanStartDate", queryParams.PlanStartDate)
                .Add("PlanEndDate", queryParams.PlanEndDate)
                .Add("SId", queryParams.SID)
                .Add("DealBID", queryParams.DealBID)
                .Add("IsMain", queryParams.IsMain)
                .Add("SubcontractType", queryParams.SubcontractType)
                .Add("EId", queryParams.EID)
                .Add("BillCode", queryParams.BillCode.AsEmptyIfNull())
                .Add("explain", queryParams.Explain)
                .Add("comment", queryParams.Comment)
                .Add("BillType", (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE)
                .Add("DID", queryParams.DID)
                .Add("Maker", queryParams.Maker)
                .Add("Remarks", queryParams.Remarks.AsEmptyIfNull())
                .Add("DiyConditon", queryParams.DiyConditon.AsEmptyIfNull())
                ;

            // The context is disposed as soon as the table has been read. The returned DataTable
            // stays usable afterwards because a DataTable holds its rows in memory.
            using (var dbContext = DbContextFactory.Create())
            {
                data = dbContext.QueryDataTable("Web_QuerySubcontractTaskBillIndexDraft", parames, commandType: CommandType.StoredProcedure);
            }

            return data;
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType() { return 1; }
        public override string reportName()
        {
            return "801";
        }
    }
}
