/*
 * Carries the selection for shared bill details and loads those details through one stored
 * procedure. SelectSharedBillDetailsQueryParam holds the bill ids, bill types, product ids and
 * remarks, and the provider sends them to the procedure together with the session operator. The
 * report type and report name it reports depend on BillType.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class SelectSharedBillDetailsQueryParam
    {
        public string BillNumberIDs { get; set; }
        public string BillTypes { get; set; }
        public int BillType { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, and Query passes it to the procedure as it
        /// stands.
        /// </summary>
        public string Pids { get; set; } = "";
        public string Remarks { get; set; }
        public bool NotIncludeShared { get; set; }
    }

    [Serializable]
    public class FillSharedDetailsDataSourceProvider : ReportMemoryDataSource<SelectSharedBillDetailsQueryParam>
    {
        public FillSharedDetailsDataSourceProvider(SelectSharedBillDetailsQueryParam queryParams)
        : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }
        protected override DataTable Query()
        {
            var dt = new DataTable();

            // A null or empty BillNumberIDs returns an empty table with no columns at once,
            // without opening a connection.
            if (string.IsNullOrEmpty(queryParams.BillNumberIDs))
            {
                return new DataTable();
            }

            using (DbHelper dbHelper = base.CreateDbHelper(base.ConnectionString, true))
            {
                dbHelper.AddParameter("@BillNumberIDs", queryParams.BillNumberIDs);
                dbHelper.AddParameter("@BillTypes", queryParams.BillTypes);
                dbHelper.AddParameter("@BillType", queryParams.BillType);
                dbHelper.AddParameter("@OperatorID", SessionManager.EID);
                dbHelper.AddParameter("@NotIncludeShared", queryParams.NotIncludeShared);
                dbHelper.AddParameter("@Pids", queryParams.Pids);
                // Only Remarks is turned from null to empty here; the other strings are passed as
                // they stand.
                dbHelper.AddParameter("@remarks", queryParams.Remarks.AsEmptyIfNull());

                dt = dbHelper.ExecuteProcedure("Web_LoadSharedBillDetail");
            }
            return dt;

        }

        /// <summary>
        /// Pids, Remarks and NotIncludeShared are not copied, so they keep the values given to the
        /// constructor.
        /// </summary>
        public override void SetQueryParams(SelectSharedBillDetailsQueryParam queryParams)
        {
            this.queryParams.BillNumberIDs = queryParams.BillNumberIDs;
            this.queryParams.BillTypes = queryParams.BillTypes;
            this.queryParams.BillType = queryParams.BillType;
        }

        /// <summary>
        /// Both this and reportName give "shareddetail" when BillType equals
        /// BUYSHAREFEEBILL_VCHTYPE, and they differ only in the value they fall back to.
        /// </summary>
        public override string GetReportType()
        {
            if (queryParams.BillType == (int)BillType.BUYSHAREFEEBILL_VCHTYPE)
                return "shareddetail";
            return "bill";

        }

        public override int GetType()
        {
            return 2;
        }

        public override string reportName()
        {
            if (queryParams.BillType == (int)BillType.BUYSHAREFEEBILL_VCHTYPE)
                return "shareddetail";
            return "11,305";
        }
    }
}
