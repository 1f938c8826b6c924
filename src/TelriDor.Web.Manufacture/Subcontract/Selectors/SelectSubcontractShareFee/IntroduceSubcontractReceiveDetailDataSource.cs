/*
 * Loads the detail rows of one receive bill through Web_LoadSubcontractReceiveDetail. It uses the
 * operator id, BillNumberId, the share-fee and scrap flags, and Remarks. It shares its params type
 * and its report name "804" with the index source. GetType returns 2 here, where the index source
 * returns 1.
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
    public class IntroduceSubcontractReceiveDetailDataSource : ReportMemoryDataSource<IntroduceSubcontractReceivePageParams>
    {
        public IntroduceSubcontractReceiveDetailDataSource(IntroduceSubcontractReceivePageParams pageParams)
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
            // BillNumberId starts as an empty string, so until the client sets it this call passes
            // an empty id.
            dbParams.Add("@BillNumberId", queryParams.BillNumberId);
            dbParams.Add("@ShowShareFee", queryParams.ShowShareFee);
            dbParams.Add("@ShowScrap", queryParams.ShowScrap);
            dbParams.Add("@Remarks", queryParams.Remarks);

            DataTable dt;
            using (var dbCntxt = DbContextFactory.Create())
            {
                dt = dbCntxt.QueryDataTable("Web_LoadSubcontractReceiveDetail", dbParams);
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

        /// <summary>
        /// Returns 2, which sets this source apart from the index source that shares report name
        /// "804".
        /// </summary>
        public override int GetType()
        {
            return 2;
        }
    }
}
