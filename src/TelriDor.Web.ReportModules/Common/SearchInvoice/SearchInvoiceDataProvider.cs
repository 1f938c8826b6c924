/*
 * Supplies the invoice search report rows by running the stored procedure Web_QueryInvoiceSearch
 * with filters taken from SearchInvoicePageParam. The controller creates it with its page
 * parameters, and SetQueryParams can later swap in new ones. The same Type value that picks the
 * procedure's @type also picks the report name.
 */
using System.Data;
using TelriDor.Web.CoreModules.UI;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Common.SearchInvoice
{
    [Serializable]
    public class SearchInvoiceDataProvider : ReportMemoryDataSource<SearchInvoicePageParam>
    {
        public SearchInvoiceDataProvider(SearchInvoicePageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override DataTable Query()
        {
            SqlDbParameters dbparms = new SqlDbParameters();
            //开始日期和结束时间不能为空
            if (string.IsNullOrEmpty(queryParams.StartDate) || string.IsNullOrEmpty(queryParams.EndDate))
            {
                // With either date missing, an empty table with no columns is returned and the
                // procedure is never called.
                return new DataTable();
            }
            dbparms.Add("@OperatorID", SessionManager.EID);
            dbparms.Add("@startDate", queryParams.StartDate);
            dbparms.Add("@endDate",queryParams.EndDate);
            // The string filters go through AsEmptyIfNull before binding; the integer filters CID
            // and IfAudit are passed as they are.
            dbparms.Add("@billTypes",  queryParams.BillTypes.AsEmptyIfNull());
            dbparms.Add("@invoicemethod",  queryParams.invoicemethods.AsEmptyIfNull());
            dbparms.Add("@InvoiceCode",  queryParams.InvoiceCode.AsEmptyIfNull());
            dbparms.Add("@invoicetype",  queryParams.InvoiceTypes.AsEmptyIfNull());
            dbparms.Add("@Dids", queryParams.DIDS.AsEmptyIfNull());
            dbparms.Add("@Eids", queryParams.EIDS.AsEmptyIfNull());
            dbparms.Add("@Bids", queryParams.BIDS.AsEmptyIfNull());
            dbparms.Add("@Cid", queryParams.CID);
            dbparms.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbparms.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            // Any Type other than "sale" sends 2, so an unset Type queries as buy, the same way
            // the controller's GetPageInfo treats it.
            dbparms.Add("@type", queryParams.Type == "sale" ? 1 : 2);
            dbparms.Add("@billcode", queryParams.BillCode.AsEmptyIfNull());
            dbparms.Add("@IfAudit", queryParams.IfAudit);
            DataTable list;
            // The context lives only for this call, and the filled table is returned after it is
            // disposed.
            using (var dbcontext = DbContextFactory.Create())
            {
                list = dbcontext.QueryDataTable("Web_QueryInvoiceSearch", dbparms);
            }
            return list;
        }

        public override void SetQueryParams(SearchInvoicePageParam argument)
        {
            // A null argument is ignored, so the previous parameters stay in force.
            if (argument == null) return;
            queryParams = argument;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // These names must match columns returned by the procedure for the totals to be
            // filled.
            items.Add("totalqty");
            items.Add("ntotalmoney");
            items.Add("totalmoney");
            base.AddSummaryItems(items, true, false,
                UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            // Buy is the default name, used for any Type other than "sale".
            var reportName = "采购发票查询";
            if (queryParams.Type == "sale")
                reportName = "销售发票查询";
            return reportName;
        }
    }
    
}
