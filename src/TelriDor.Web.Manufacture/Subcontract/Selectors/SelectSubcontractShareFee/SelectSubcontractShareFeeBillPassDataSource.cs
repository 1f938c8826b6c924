/*
 * Runs the search for the subcontract share-fee bill selector. The page parameter class below
 * carries the filters, most of which default to empty strings. Query sends them, with the session
 * operator id, to Web_SelectSubcontractShareFeeIndexPass. The source reports name 807, type bill
 * and GetType 1.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractShareFee
{
    [Serializable]
    public class SelectSubcontractShareFeeBillPassDataSource
        : TelriDor.Web.Core.DataProviderQuery.ReportMemoryDataSource<SelectSubcontractShareFeeBillPassPageParams>
    {
        public SelectSubcontractShareFeeBillPassDataSource(SelectSubcontractShareFeeBillPassPageParams pageParams)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, pageParams,false)
        {
        }

        #region DbPagerDataSource<SelectSubcontractShareFeeBillPassPageParams>

        /// <summary>
        /// Replaces the parameters that the next Query call reads.
        /// </summary>
        public override void SetQueryParams(SelectSubcontractShareFeeBillPassPageParams argument)
        {
            this.queryParams = argument;
        }

        /// <summary>
        /// Most text filters go in without AsEmptyIfNull and rely on their empty-string defaults.
        /// Only Remarks and DiyConditon are also guarded against an explicit null.
        /// </summary>
        protected override DataTable Query()
        {
            var queryParams = this.queryParams;
            var pnames = new SqlDbParameters();
            pnames.Add("@OperatorId", SessionManager.EID);
            pnames.Add("@StartDate", queryParams.StartDate);
            pnames.Add("@EndDate", queryParams.EndDate);
            pnames.Add("@Bid", queryParams.Bid);
            pnames.Add("@DealBid", queryParams.DealBid);
            pnames.Add("@Eid", queryParams.Eid);
            pnames.Add("@Did", queryParams.Did);
            pnames.Add("@BillCode", queryParams.BillCode);
            pnames.Add("@Explain", queryParams.Explain);
            pnames.Add("@Comment", queryParams.Comment);
            // ShowRedWord is an int, 0 unless the client sets it, and is passed unchanged.
            pnames.Add("@ShowRedWord", queryParams.ShowRedWord);
            pnames.Add("@Maker", queryParams.Maker);
            pnames.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            pnames.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            DataTable dtResult; ;
            // Uses DbContextFactory, as the QC sources do; the context is disposed when the using
            // block ends.
            using (var db = DbContextFactory.Create())
            {
                dtResult = db.QueryDataTable("Web_SelectSubcontractShareFeeIndexPass", pnames,
                    null, null, CommandType.StoredProcedure);
            }
            return dtResult;
            
        }

        #endregion

        public override string reportName()
        {
            return "807";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Returns 1, the same value the QC master source returns.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }
    }

    /// <summary>
    /// EntityClass with LowerCaseKey true is applied here; the other parameter classes in this set
    /// do not carry it.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelectSubcontractShareFeeBillPassPageParams : TelriDor.Web.Core.Pages.SelectBillPageBaseParams
    {
        /// <summary>
        /// Every text property starts as an empty string, so an unset filter reaches Query as empty
        /// rather than null.
        /// </summary>
        public string BillNumberId { get; set; } = string.Empty;
        public string Bid { get; set; } = string.Empty;
        public string DealBid { get; set; } = string.Empty;
        public string Eid { get; set; } = string.Empty;
        public string Did { get; set; } = string.Empty;
        public string BillCode { get; set; } = string.Empty;
        public string Explain { get; set; } = string.Empty;
        public string Comment { get; set; } = string.Empty;
        public int ShowRedWord { get; set; }
        public string Maker { get; set; } = string.Empty;
        public string Remarks { get; set; } = "";
        public string DiyConditon { get; set; } = "";
    }
}
