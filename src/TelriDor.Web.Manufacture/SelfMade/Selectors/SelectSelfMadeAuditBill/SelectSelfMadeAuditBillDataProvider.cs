/*
 * Loads the self-made bills shown in the audit selector by running a stored procedure. Its filters
 * come from the page parameters and from the current session. The parameters arrive through the
 * constructor, or later through SetQueryParams, which replaces them. Each Query call reads them as
 * they are at that moment. The result is reported as a bill report named after the bill type.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeAuditBill
{
    [Serializable]
    public class SelectSelfMadeAuditBillDataProvider : ReportMemoryDataSource<SelectSelfMadeAuditBillPageParam>
    {
        public SelectSelfMadeAuditBillDataProvider(SelectSelfMadeAuditBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }

        protected override DataTable Query()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            // The operator comes from the session, while @EID below is the employee filter taken
            // from the page.
            parameter.Add("@OperatorID", SessionManager.EID);
            parameter.Add("@BillType", this.queryParams.BillType);
            parameter.Add("@StartDate", this.queryParams.StartDate);
            parameter.Add("@EndDate", this.queryParams.EndDate);
            // SID is read from the logged-in user, not from the SID property of the page
            // parameters.
            parameter.Add("@SID", SessionManager.GetLoginUserInfo().SID);
            parameter.Add("@WID", this.queryParams.WID);
            parameter.Add("@EID", this.queryParams.EID);
            parameter.Add("@PID", this.queryParams.PID);
            parameter.Add("@DID", this.queryParams.DID);
            parameter.Add("@Maker", this.queryParams.Maker);
            parameter.Add("@BillCode", this.queryParams.BillCode);
            parameter.Add("@Explain", this.queryParams.Explain);
            parameter.Add("@Comment", this.queryParams.Comment);
            parameter.Add("@IfRedWord", this.queryParams.IfRedword);
            // Remarks and the custom condition are sent as empty strings when they are null.
            parameter.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());
            parameter.Add("@DiyConditon", this.queryParams.DiyConditon.AsEmptyIfNull());
            // The context is disposed when the block ends, but the DataTable that was already read
            // is still returned.
            using (var db = this.DbContextFactory.Create())
            {
                DataTable dataTable = db.QueryDataTable("GP_QueryBillIndex_SelfMadeIndexAudit", parameter, null, null, CommandType.StoredProcedure);
                return dataTable;
            }


        }


        public override void SetQueryParams(SelectSelfMadeAuditBillPageParam argument)
        {
            this.queryParams = argument;
        }

        public override string GetReportType()
        {
            return "bill";
        }
        public override int GetType()
        {
            return 1;
        }
        public override string reportName()
        {
            // The report name is the bill type as text, so bill type 5 yields "5".
            return this.queryParams.BillType.ToString();
        }
    }
}
