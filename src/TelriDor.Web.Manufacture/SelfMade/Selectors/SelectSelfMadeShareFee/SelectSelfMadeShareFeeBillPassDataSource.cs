/*
 * Provides the list data for the self-made share-fee bill selector. The data source sends the
 * session operator and the filters from its page parameters to Web_SelectSelfMadeShareFeeIndexPass
 * and returns the table under report "706" with GetType 1. The parameter class defined alongside
 * it holds those filters. Its strings default to empty, and its ShowRedWord int defaults to 0.
 */
using System;
using System.Data;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeShareFee
{
    [Serializable]
    public class SelectSelfMadeShareFeeBillPassDataSource : 
        ReportMemoryDataSource<SelectSelfMadeShareFeeBillPassPageParams>
    {
        public SelectSelfMadeShareFeeBillPassDataSource(SelectSelfMadeShareFeeBillPassPageParams passPageParams)
            : base(ConnectionUtils.GetSessionConnectionString, passPageParams)
        {

        }

        /// <summary>
        /// SetQueryParams replaces the parameter object. The next Query reads the new one.
        /// </summary>
        public override void SetQueryParams(SelectSelfMadeShareFeeBillPassPageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            // The operator is always taken from the session, not from the parameters.
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@BillCode", queryParams.BillCode);
            parameters.Add("@Explain", queryParams.Explain);
            parameters.Add("@Comment", queryParams.Comment);
            parameters.Add("@Eid", queryParams.Eid);
            // ShowRedWord is an int and defaults to 0 when the page does not send it.
            parameters.Add("@ShowRedWord", queryParams.ShowRedWord);
            parameters.Add("@DID", queryParams.DID);
            parameters.Add("@Maker", queryParams.Maker);
            // Remarks and DiyConditon go through AsEmptyIfNull. The other strings rely on their
            // string.Empty defaults.
            parameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            DataTable dataTable;
            // The context is disposed when the using block ends, after the table has been read.
            using (var connection = DbContextFactory.Create())
            {
                dataTable = connection.QueryDataTable("Web_SelectSelfMadeShareFeeIndexPass", parameters,
                    commandType: CommandType.StoredProcedure);
            }
            return dataTable;
        }

        public override string reportName()
        {
            return "706";
        }

        public override string GetReportType()
        {
            return "bill";
        }
        /// <summary>
        /// GetType returns 1, the same marker the other index sources use.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }
    }

    /// <summary>
    /// Holds the filter values for the share-fee pass selector. The dates come from
    /// SelectBillPageBaseParams.
    /// </summary>
    [System.Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelectSelfMadeShareFeeBillPassPageParams : SelectBillPageBaseParams
    {
        public int ShowRedWord { get; set; }
        /// <summary>
        /// Query does not read BillNumberId.
        /// </summary>
        public string BillNumberId { get; set; } = string.Empty;
        public string Eid { get; set; } = string.Empty;
        public string BillCode { get; set; } = string.Empty;
        public string Explain { get; set; } = string.Empty;
        public string Comment { get; set; } = string.Empty;
        public string DID { get; set; } = string.Empty;
        public string Maker { get; set; } = string.Empty;
        /// <summary>
        /// Remarks and DiyConditon default to "", matching the empty defaults of the other strings.
        /// </summary>
        public string Remarks { get; set; } = "";
        public string DiyConditon { get; set; } = "";
    }
}
