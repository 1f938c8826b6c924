/*
 * Loads the details of selected source bills for an invoice through the Web_InvoiceLoadBillDetail
 * procedure. It also describes itself as a report source through GetReportType, GetType and
 * reportName. SetQueryParams refreshes the bill selection in queryParams, and reportName depends
 * on its BillType.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using System;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class FillDetailsDataSourceProvider : ReportMemoryDataSource<InvoiceSelectBillDetailsQueryParam>
    {
        public FillDetailsDataSourceProvider(InvoiceSelectBillDetailsQueryParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            using (var dbHelper = this.CreateDbHelper(this.ConnectionString, true))
            {
                // When no bill IDs are selected, an empty table is returned and the procedure is
                // not called.
                if (string.IsNullOrEmpty(queryParams.BillNumberIDs))
                {
                    return new DataTable();
                }
                dbHelper.AddParameter("@BillNumberIDs", this.queryParams.BillNumberIDs);
                dbHelper.AddParameter("@BillTypes", this.queryParams.BillTypes);
                dbHelper.AddParameter("@BillType", this.queryParams.BillType);
                // The operator comes from the session. IsIncludeCompleted, Pids and Remarks come
                // from queryParams, but SetQueryParams does not refresh them, so they keep their
                // constructor values.
                dbHelper.AddParameter("@OperatorID", SessionManager.EID);
                dbHelper.AddParameter("@loadcomplete", this.queryParams.IsIncludeCompleted);
                dbHelper.AddParameter("@Pids", this.queryParams.Pids);
                dbHelper.AddParameter("@remarks", this.queryParams.Remarks);
                return dbHelper.ExecuteProcedure("Web_InvoiceLoadBillDetail");
            }
        }

        public override void SetQueryParams(InvoiceSelectBillDetailsQueryParam queryParams)
        {
            this.queryParams.BillNumberIDs = queryParams.BillNumberIDs;
            this.queryParams.BillTypes = queryParams.BillTypes;
            this.queryParams.BillType = queryParams.BillType;
        }


        public override string GetReportType()
        {
            return "bill";
        }
        /// <summary>
        /// 1:固定结算2：浮动结算
        /// </summary>
        public override int GetType()
        {
            // This is fixed at 2 whatever the query parameters are.
            return 2;
        }

        public override string reportName()
        {
            // Purchase invoices get the first comma-separated list, and every other BillType gets
            // the second.
            if (this.queryParams.BillType == (int)BillType.INVOICE_BUY_VCHTYPE)
            {
                return "6,34,161,804,805";
            }
            else
            {
                return "215,11,12,45,46,160,305";
            }
        }



    }
}
