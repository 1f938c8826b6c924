/*
 * Runs the draft material bill index query for the material selector. Query maps the session
 * operator and every filter in queryParams onto a stored procedure and returns the resulting
 * table. The constructor and SetQueryParams supply queryParams to the ReportMemoryDataSource base
 * class. The remaining overrides report the type "bill", kind 1 and a report name equal to the
 * bill type.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using JalviTec.ORM;


namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeMaterial
{
  [Serializable]
    public class SelectSelfMadeMaterialBillDataProvider : ReportMemoryDataSource<SelectSelfMadeMaterialBillPageParams>
    {
        protected override DataTable Query()
        {
            DataTable qdt = new DataTable();
            SqlDbParameters pars = new SqlDbParameters();
            // The operator comes from the session, not from queryParams.
            pars.Add("@OperatorId", SessionManager.EID);
            pars.Add("@BeginDate", queryParams.StartDate);
            pars.Add("@EndDate", queryParams.EndDate);
            pars.Add("@SID", queryParams.SID);
            pars.Add("@WID", queryParams.WID);
            pars.Add("@KID", queryParams.KID);
            pars.Add("@EID", queryParams.EID);
            pars.Add("@DID", queryParams.DID);
            pars.Add("@Maker", queryParams.Maker);
            // Only BillCode, Remarks and DiyConditon are turned into empty strings when null.
            // Maker, Explain and Comment are passed through as they are, and may be null.
            pars.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            pars.Add("@Explain", queryParams.Explain);
            pars.Add("@Comment", queryParams.Comment);
            pars.Add("@BillType", this.queryParams.BillType);
            pars.Add("@IfAudit", queryParams.IfAudit);
            pars.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            pars.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            // The database context is disposed as soon as the table is filled. The table itself is
            // returned after that.
            using (var dbContext = DbContextFactory.Create())
            {
                qdt = dbContext.QueryDataTable("Web_QuerySelfMadeMaterialBillIndexDraft", pars, commandType: CommandType.StoredProcedure);
            }
            return qdt;
        }

        /// <summary>
        /// The connection string comes from the current session. The page passes its own pageParams
        /// object here, so changes the page makes to it later are visible to Query.
        /// </summary>
        public SelectSelfMadeMaterialBillDataProvider(SelectSelfMadeMaterialBillPageParams queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        public override void SetQueryParams(SelectSelfMadeMaterialBillPageParams argument)
        {
            this.queryParams = argument;
        }

        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Returns kind 1, as the plan list provider does; the plan detail provider returns 2.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }

        /// <summary>
        /// The report name is the bill type as text, so bill type 703 gives "703".
        /// </summary>
        public override string reportName()
        {
            return this.queryParams.BillType.ToString();
        }
    }
}
