/*
 * Loads the receive bill index rows. Query maps the page's date range, code, text, person and flag
 * filters onto Web_LoadSelfMadeReceiveBillIndex, using the session operator rather than a
 * parameter value. The result is returned as the table for report "705", with GetType 1. The
 * detail source reads the same parameters but a different subset of them.
 */
using System;
using System.Data;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeReceive
{
    [Serializable]
    public class SelectSelfMadeReceiveIndexDataSource:ReportMemoryDataSource<SelectSelfMadeReceiveBillPageParams>  
    {
        public SelectSelfMadeReceiveIndexDataSource(SelectSelfMadeReceiveBillPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams)
        {
        }
        public override void SetQueryParams(SelectSelfMadeReceiveBillPageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            // StartDate and EndDate come from the base page parameters. The controller puts its
            // default dates in Context only, so these dates are the ones bound to pageParams.
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@BillCode", queryParams.BillCode);
            parameters.Add("@Explain", queryParams.Explain);
            parameters.Add("@Comment", queryParams.Comment);
            parameters.Add("@Wid", queryParams.Wid);
            parameters.Add("@Pid", queryParams.Pid);
            parameters.Add("@Kid", queryParams.Kid);
            // Some parameter names are lower case (@eid, @did, @maker). They must match the
            // procedure's declared names.
            parameters.Add("@eid", queryParams.EID);
            parameters.Add("@did", queryParams.DID);
            parameters.Add("@maker", queryParams.Maker);
            parameters.Add("@ShowShareFee", queryParams.ShowShareFee);
            parameters.Add("@ShowScrap", queryParams.ShowScrap);
            // Remarks and DiyConditon go through AsEmptyIfNull on top of their empty defaults. The
            // other strings rely only on their defaults.
            parameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            DataTable dataTable;
            using (var connection = DbContextFactory.Create())
            {
                dataTable = connection.QueryDataTable("Web_LoadSelfMadeReceiveBillIndex", parameters,
                    commandType: CommandType.StoredProcedure);
            }
            return dataTable;
        }

        public override string reportName()
        {
            return "705";
        }

        public override string GetReportType()
        {
            return "bill";
        }
        /// <summary>
        /// GetType returns 1, which marks this as the index source for report "705".
        /// </summary>
        public override int GetType()
        {
            return 1;
        }
    }
}
