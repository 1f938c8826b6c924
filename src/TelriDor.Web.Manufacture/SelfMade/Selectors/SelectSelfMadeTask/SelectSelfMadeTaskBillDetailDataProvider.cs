/*
 * Loads the detail rows of one self-made task bill. The parameter class names the bill and its
 * type and carries optional task-status, material and material-remark filters, and the provider
 * sends these to the Web_LoadSelfMadeTaskBillDetail stored procedure. The parameter object records
 * the operator ID from the session when it is built. Because SetQueryParams swaps in a whole new
 * parameter object, each query uses the operator held by whichever instance was supplied last.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeTask
{
    [Serializable]
    public class SelectSelfMadeTaskBillDetailDataProvider : ReportMemoryDataSource<SelectSelfMadeTaskBillDetailPageParams>
    {
        public SelectSelfMadeTaskBillDetailDataProvider(SelectSelfMadeTaskBillDetailPageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        public override void SetQueryParams(SelectSelfMadeTaskBillDetailPageParams argument)
        {
           queryParams = argument;
        }
        protected override DataTable Query()
        {
            SqlDbParameters parms = new SqlDbParameters();
            // Unlike the share-fee draft source, this provider reads the operator from the
            // parameter object, which its constructor fills from SessionManager.EID.
            parms.Add("@OperatorId", queryParams.OperatorId);
            parms.Add("@BillID", queryParams.BillID);
            // The enum is sent as its integer value.
            parms.Add("@BillType", (int)queryParams.BillType);
            // The three optional filters pass through AsEmptyIfNull before they are sent.
            parms.Add("@TaskStatus", queryParams.TaskStatus.AsEmptyIfNull());
            parms.Add("@MaterialPIDs", queryParams.MaterialPIDs.AsEmptyIfNull());
            parms.Add("@MaterialRemarks", queryParams.MaterialRemarks.AsEmptyIfNull());

            DataTable result = new DataTable();
            using (var dbContext = DbContextFactory.Create())
            {
                result = dbContext.QueryDataTable("Web_LoadSelfMadeTaskBillDetail", parms, null, null, CommandType.StoredProcedure);
            }
			return result;
        }

        public override string reportName()
        {
            // The report identifier is fixed at "701" whatever BillType the parameters carry.
            return "701";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            // Returns 3, unlike the list providers, which return 1, and the dispatch detail
            // provider, which returns 2.
            return 3;
        }
    }

    [Serializable]
    public class SelectSelfMadeTaskBillDetailPageParams
    {
        public BillType BillType { get; set; }
        public string BillNumberID { get; set; }
        public string BillID { get; set; }
        public int OperatorId { get; set; }

        public string TaskStatus { get; set; }
        /// <summary>
        /// 物料
        /// </summary>
        public string MaterialPIDs { get; set; }
        /// <summary>
        /// 物料备注
        /// </summary>
        public string MaterialRemarks { get; set; }
        public SelectSelfMadeTaskBillDetailPageParams()
        {
            // Set once at construction, so a later change of session does not update an existing
            // instance.
            OperatorId = SessionManager.EID;
        }
    }
}
