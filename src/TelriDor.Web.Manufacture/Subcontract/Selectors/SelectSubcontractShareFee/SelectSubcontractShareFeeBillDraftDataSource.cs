/*
 * Lists draft share-fee bills through Web_SelectSubcontractShareFeeIndexDraft. The list is
 * filtered by dates, bill ids, text fields, audit state, maker and a custom condition, and is
 * returned as a DataTable. The constructor passes the session connection string, the params and
 * false to the base. SetQueryParams swaps in the whole params object. reportName is "807",
 * GetReportType is "bill" and GetType is 1.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractShareFee
{
    [Serializable]
    public class SelectSubcontractShareFeeBillDraftDataSource : ReportMemoryDataSource<SelectSubcontractShareFeeBillDraftPageParams>
    {
        public SelectSubcontractShareFeeBillDraftDataSource(SelectSubcontractShareFeeBillDraftPageParams pageParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {

        }

        public override void SetQueryParams(SelectSubcontractShareFeeBillDraftPageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            TelriDor.DbConnection.SqlDbParameters dbParams = new TelriDor.DbConnection.SqlDbParameters();
            // The operator id comes from the session rather than from the params.
            dbParams.Add("@OperatorId", SessionManager.EID);
            dbParams.Add("@StartDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@Bid", queryParams.Bid);
            dbParams.Add("@DealBid", queryParams.DealBid);
            dbParams.Add("@Eid", queryParams.Eid);
            dbParams.Add("@Did", queryParams.Did);
            dbParams.Add("@BillCode", queryParams.BillCode);
            dbParams.Add("@Explain", queryParams.Explain);
            dbParams.Add("@Comment", queryParams.Comment);
            // IfAudit is a string that defaults to "0" in the params class.
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            // Maker is passed without AsEmptyIfNull; its initializer makes it empty rather than
            // null unless the client sets null.
            dbParams.Add("@Maker", queryParams.Maker);
            // Remarks and DiyConditon are turned from null into empty strings before they are
            // sent.
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            DataTable dt;
            // The context is disposed at the end of the using block, and the DataTable is returned
            // afterwards.
            using (TelriDor.DbConnection.IDbContext dbCntxt = DbContextFactory.Create())
            {
                dt = dbCntxt.QueryDataTable("Web_SelectSubcontractShareFeeIndexDraft", dbParams);
            }
            return dt;
        }

        public override string reportName()
        {
            return "807";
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
