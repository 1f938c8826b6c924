/*
 * Memory report data source that runs the stored procedure Web_IntroduceSubcontractFee and returns
 * its rows as a DataTable. The constructor hands the base the session connection string, the page
 * params and false. SetQueryParams swaps in the whole params object, and Query reads its filter
 * fields on each run. reportName, GetReportType and GetType return the fixed values "806", "bill"
 * and 1 that the base report machinery reads.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractShareFee
{
    [Serializable]
    public class IntroduceSubcontractFeeDataSource : ReportMemoryDataSource<IntroduceSubcontractFeePageParams>
    {
        public IntroduceSubcontractFeeDataSource(IntroduceSubcontractFeePageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        { }

        public override void SetQueryParams(IntroduceSubcontractFeePageParams argument)
        {
            // This stores a reference, not a copy, so later edits to the argument object are seen
            // by the next Query call.
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            var dbParams = new SqlDbParameters();
            // The operator id comes from the session, not from the page params.
            dbParams.Add("@OperatorId", SessionManager.EID);
            dbParams.Add("@StartDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@BillCode", queryParams.BillCode);
            dbParams.Add("@Explain", queryParams.Explain);
            dbParams.Add("@Comment", queryParams.Comment);
            dbParams.Add("@Eid", queryParams.Eid);
            dbParams.Add("@Did", queryParams.Did);
            dbParams.Add("@Bid", queryParams.Bid);
            dbParams.Add("@DealBid", queryParams.DealBid);
            dbParams.Add("@showsharefee", queryParams.ShowShareFee);
            // DiyConditon and Maker pass through AsEmptyIfNull; Maker has no initializer in the
            // params class, so it starts out null.
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks);
            dbParams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());

            DataTable dt;
            // The context is disposed when the using block ends; the filled DataTable is returned
            // after the connection is closed.
            using (var dbCntxt = DbContextFactory.Create())
            {
                dt = dbCntxt.QueryDataTable("Web_IntroduceSubcontractFee", dbParams);
            }
            return dt;
        }

        public override string reportName()
        {
            return "806";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// The value 1 matches the receive index source, while the receive detail source returns 2.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }
    }
}
