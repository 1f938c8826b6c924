/*
 * Lists receive bills for the selector through Web_LoadSubcontractReceiveIndex. It has the same
 * shape as the fee source, but it reads the receive params, which add Kid and ShowScrap.
 * SetQueryParams replaces the whole params reference, and Query reads the date range, text
 * filters, id filters and flags from it. It also takes the operator id from the session. The
 * report name "804" is shared with the detail source, and GetType 1 marks this as the index side.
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
    public class IntroduceSubcontractReceiveIndexDataSource : ReportMemoryDataSource<IntroduceSubcontractReceivePageParams>
    {
        public IntroduceSubcontractReceiveIndexDataSource(IntroduceSubcontractReceivePageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        { }

        public override void SetQueryParams(IntroduceSubcontractReceivePageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            var dbParams = new SqlDbParameters();
            dbParams.Add("@OperatorId", SessionManager.EID);
            // The controller sets these dates to the month-processing date through today, unless
            // the client changes them.
            dbParams.Add("@StartDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@BillCode", queryParams.BillCode);
            dbParams.Add("@Explain", queryParams.Explain);
            dbParams.Add("@Comment", queryParams.Comment);
            dbParams.Add("@Eid", queryParams.Eid);
            dbParams.Add("@Did", queryParams.Did);
            dbParams.Add("@Bid", queryParams.Bid);
            // Kid exists only on the receive params, so the fee procedure has no matching
            // parameter.
            dbParams.Add("@Kid", queryParams.Kid);
            dbParams.Add("@DealBid", queryParams.DealBid);
            dbParams.Add("@ShowShareFee", queryParams.ShowShareFee);
            // ShowScrap defaults to true in the params class.
            dbParams.Add("@ShowScrap", queryParams.ShowScrap);
            // DiyConditon and Maker are turned from null into empty strings; Remarks is passed as
            // it stands.
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks);
            dbParams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());

            DataTable dt;
            using (var dbCntxt = DbContextFactory.Create())
            {
                dt = dbCntxt.QueryDataTable("Web_LoadSubcontractReceiveIndex", dbParams);
            }
            return dt;
        }

        public override string reportName()
        {
            return "804";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
    }
}
