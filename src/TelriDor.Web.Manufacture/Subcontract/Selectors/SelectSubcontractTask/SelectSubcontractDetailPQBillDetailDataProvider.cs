/*
 * Detail data source for subcontract task bills, run through Web_QueryBill_SubcontractTask_PQSend.
 * Unlike the share-fee sources, it passes true to the base constructor. SetQueryParams copies
 * fields onto the params object it already holds instead of replacing it. Query sends only bill
 * number, bill type, status, product ids, remarks, the session operator and a fixed sort order.
 * reportName is built from BillType, and GetType returns 2.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractTask
{
    [Serializable]
    public class SelectSubcontractDetailPQBillDetailDataProvider : ReportMemoryDataSource<SelectSubcontractTaskBillPageParam>
    {
        public SelectSubcontractDetailPQBillDetailDataProvider(SelectSubcontractTaskBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override DataTable Query()
        {
            var dt = new DataTable();
            var dbParams = new SqlDbParameters();
            // Status, ProductPIDs and Remarks are turned from null into empty strings;
            // BillNumberID and BillType are passed as they stand.
            dbParams.Add("@Billnumberid", queryParams.BillNumberID);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@status", queryParams.Status.AsEmptyIfNull());
            dbParams.Add("@PIDS", queryParams.ProductPIDs.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@OperatorId", SessionManager.EID);
            // The sort order is a fixed string, newest BillDate first and then by BillCode, and is
            // not taken from the params.
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");

            using (var dbCntxt = DbContextFactory.Create())
            {
                dt = dbCntxt.QueryDataTable("Web_QueryBill_SubcontractTask_PQSend", dbParams);
            }
            return dt;
        }

        /// <summary>
        /// Copies 14 fields onto the existing this.queryParams, so the instance given to the
        /// constructor is changed in place. Fields not listed keep their earlier values. Only five
        /// of the copied fields are read by Query.
        /// </summary>
        public override void SetQueryParams(SelectSubcontractTaskBillPageParam queryParams)
        {
            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.DIDs = queryParams.DIDs;
            this.queryParams.EIDs = queryParams.EIDs;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.TaskStatus = queryParams.TaskStatus;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.ProductPIDs = queryParams.ProductPIDs;
            this.queryParams.BillNumberID = queryParams.BillNumberID;
            this.queryParams.DealBIDs = queryParams.DealBIDs;
            this.queryParams.Status = queryParams.Status;
        }

        /// <summary>
        /// The report name follows the bill type, so a BillType of 12 gives the report name "12".
        /// </summary>
        public override string reportName()
        {
            return this.queryParams.BillType.ToString();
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
