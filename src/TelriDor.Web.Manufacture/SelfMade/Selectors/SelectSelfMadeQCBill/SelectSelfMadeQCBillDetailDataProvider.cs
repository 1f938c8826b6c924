/*
 * Loads the line rows for the QC bills the user has selected. It uses the same page parameters as
 * the index provider and calls Web_LoadSelfMadeQCBillDetail with the bill ids, bill type, PIDS,
 * Remarks and the completed-rows flag. It reports as "728"/"bill" like the index provider, with
 * GetType 2.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeQCBill
{
    [Serializable]
    public class SelectSelfMadeQCBillDetailDataProvider : ReportMemoryDataSource<SelectSelfMadeQCBillPageParams>
    {
        /// <summary>
        /// This differs from the index provider's base call only by the extra true argument.
        /// </summary>
        public SelectSelfMadeQCBillDetailDataProvider(SelectSelfMadeQCBillPageParams queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {

        }

        protected override DataTable Query()
        {
            var dt = new DataTable();
            var sqlParameters = new SqlDbParameters();
            // BillnumberIds is passed without a null guard. If it is unset, the procedure gets
            // null.
            sqlParameters.Add("@Billnumberid", queryParams.BillnumberIds);
            sqlParameters.Add("@BillType", queryParams.BillType);
            // @status is always sent as null. The page's Status filter is not used for detail
            // rows.
            sqlParameters.Add("@status", null);
            sqlParameters.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
            sqlParameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            // IsIncludeCompleted is a bool, so the default false is sent when the page does not
            // set it.
            sqlParameters.Add("@IsIncludeCompleted", queryParams.IsIncludeCompleted);
            sqlParameters.Add("@OperatorId", SessionManager.EID);
            sqlParameters.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (var db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_LoadSelfMadeQCBillDetail", sqlParameters,
                    commandType: CommandType.StoredProcedure);
            }
            return dt;
        }

        public override void SetQueryParams(SelectSelfMadeQCBillPageParams queryParams)
        {
            this.queryParams = queryParams;
        }

        public override string reportName()
        {
            return "728";
        }

        public override string GetReportType()
        {
            return "bill";
        }
        public override int GetType()
        {
            return 2;
        }
    }
}
