/*
 * Loads bills for invoice selection by passing the stored query parameters and the session
 * operator to the Gp_InvoiceQueryBillIndex procedure, then rewrites each returned row's money
 * columns in memory before returning the table. Each Query call reads whatever queryParams holds
 * at that moment, so values refreshed through SetQueryParams take effect on the next query. Rows
 * of five listed bill types have their amounts sign-flipped, and every row gets its
 * not-yet-invoiced amounts computed. GetReportType and GetType return fixed values, and reportName
 * picks one of two fixed lists from the current BillType.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;



namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class FillInvoiceSelectBillDataSourceProvider : ReportMemoryDataSource<InvoiceSelectBillQueryParam>
    {

        public FillInvoiceSelectBillDataSourceProvider(InvoiceSelectBillQueryParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }


        /// <summary>
        /// The helper sits in a using block, so it is disposed before the row loop runs, and the
        /// loop works only on the in-memory table.
        /// </summary>
        protected override DataTable Query()
        {
            DataTable dataTable = new DataTable();

            using (DbHelper dbHelper = CreateDbHelper(this.ConnectionString, true))
            {
                dbHelper.AddParameter("@StartDate", this.queryParams.StartDate);
                dbHelper.AddParameter("@EndDate", this.queryParams.EndDate);
                dbHelper.AddParameter("@BID", this.queryParams.BID);
                dbHelper.AddParameter("@EID", this.queryParams.EID);
                dbHelper.AddParameter("@DID", this.queryParams.DID);
                dbHelper.AddParameter("@Maker", this.queryParams.Maker);
                dbHelper.AddParameter("@SID", this.queryParams.SID);
                dbHelper.AddParameter("@PID", this.queryParams.PID);
                // A null BillCode, comment or explain is sent as an empty string, and the other
                // parameters are passed as they stand.
                dbHelper.AddParameter("@BillCode", this.queryParams.BillCode == null ? "" : this.queryParams.BillCode);
                dbHelper.AddParameter("@SearchBillType", this.queryParams.SearchBillType);
                dbHelper.AddParameter("@BillType", this.queryParams.BillType);
                dbHelper.AddParameter("@state", this.queryParams.state);
                // The operator id comes from the session, not from queryParams.
                dbHelper.AddParameter("@OperatorId", SessionManager.EID);
                dbHelper.AddParameter("@comment", this.queryParams.comment == null ? "" : this.queryParams.comment);
                dbHelper.AddParameter("@explain", this.queryParams.explain == null ? "" : this.queryParams.explain);
                dbHelper.AddParameter("@CID", this.queryParams.CID);
                dbHelper.AddParameter("@InvoiceWay", this.queryParams.InvoiceWay);
                dbHelper.AddParameter("@remarks", this.queryParams.Remarks);
                dbHelper.AddParameter("@DiyConditon", this.queryParams.DiyConditon);

                dataTable = dbHelper.ExecuteProcedure("Gp_InvoiceQueryBillIndex");
            }
            foreach (DataRow item in dataTable.Rows)
            {
                // Rows whose billtype is one of these five values get their amounts negated, and
                // all other rows keep their signs.
                if (Convert.ToUInt32(item["billtype"]) == 6 || Convert.ToUInt32(item["billtype"]) == 45 || Convert.ToUInt32(item["billtype"]) == 215
                    || Convert.ToUInt32(item["billtype"]) == 46 || Convert.ToUInt32(item["billtype"]) == 805)
                {
                    item["NTotalMoney"] = -1 * (decimal)item["NTotalMoney"];
                    item["TotalMoney"] = -1 * (decimal)item["TotalMoney"];
                    // The not-invoiced amounts must be computed before the negations below because
                    // they read the original signs. With ninvoicedmoney -30 and nafterpreference
                    // -100 this gives -30 - (-100) = 70, and after the flips the columns show 30
                    // and 100, which matches the else branch's 100 - 30.
                    item["nnotinvoicedmoney"] = (decimal)item["ninvoicedmoney"] - (decimal)item["nafterpreference"];
                    item["notinvoicedmoney"] = (decimal)item["invoicedmoney"] - (decimal)item["afterpreference"];
                    item["npreferencemoney"] = -1 * (decimal)item["npreferencemoney"];
                    item["nafterpreference"] = -1 * (decimal)item["nafterpreference"];
                    item["afterpreference"] = -1 * (decimal)item["afterpreference"];
                    item["ninvoicedmoney"] = -1 * (decimal)item["ninvoicedmoney"];
                    item["invoicedmoney"] = -1 * (decimal)item["invoicedmoney"];
                }
                else
                {
                    // The not-invoiced amount is the after-preference amount minus what is already
                    // invoiced, e.g. 100 - 30 = 70. The (decimal) casts require these columns to
                    // hold non-null decimal values.
                    item["nnotinvoicedmoney"] = (decimal)item["nafterpreference"] - (decimal)item["ninvoicedmoney"];
                    item["notinvoicedmoney"] = (decimal)item["afterpreference"] - (decimal)item["invoicedmoney"];
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Only the listed fields are refreshed. SID and InvoiceWay keep their values from
        /// construction.
        /// </summary>
        public override void SetQueryParams(InvoiceSelectBillQueryParam argument)
        {
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.BID = argument.BID;
            this.queryParams.EID = argument.EID;
            this.queryParams.DID = argument.DID;
            this.queryParams.Maker = argument.Maker;
            this.queryParams.PID = argument.PID;
            this.queryParams.BillCode = argument.BillCode;
            this.queryParams.BillType = argument.BillType;
            this.queryParams.SearchBillType = argument.SearchBillType;
            this.queryParams.state = argument.state;
            this.queryParams.comment = argument.comment;
            this.queryParams.explain = argument.explain;
            this.queryParams.CID = argument.CID;
            this.queryParams.Remarks = argument.Remarks;
            this.queryParams.DiyConditon = argument.DiyConditon;
        }
        public override string GetReportType()
        {
            return "bill";
        }
        public override int GetType()
        {
            return 1;
        }
        public override string reportName()
        {
            // Only INVOICE_BUY_VCHTYPE selects the first list, and any other BillType value yields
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
