/*
 * Supplies the list of unchecked stock bills by calling WEB_Stock_UnCheckBill_List with the
 * session operator and the page's product, warehouse, date range, range, type and Pf filters. Only
 * the qty column is totalled. SetQueryParams copies those seven fields onto the existing parameter
 * object rather than replacing it.
 */
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.StockCheck.StockCheck
{
    [Serializable]
    public class UnStockCheckListDataProvider : MemoryDataProviderBase<UnStockCheckListPageParam>
    {
        public UnStockCheckListDataProvider(UnStockCheckListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            var param = new SqlDbParameters();
            param.Add("@chvOperatorID", SessionManager.EID);
            param.Add("@chvPTypeID", this.queryParams.Pid.AsEmptyIfNull());
            param.Add("@chvKTypeID", this.queryParams.Kid.AsEmptyIfNull());
            // The dates are sent as their ToString text, and the product and warehouse ids go as
            // empty strings when null.
            param.Add("@chvStartDate", this.queryParams.StartDate.ToString());
            param.Add("@chvENDDate", this.queryParams.EndDate.ToString());
            param.Add("@intRange", this.queryParams.Range);
            param.Add("@type", this.queryParams.Type);
            param.Add("@chkPf", this.queryParams.Pf);
            DataTable _tb = null;
            using (var db = this.DbContextFactory.Create())
            {
                _tb = db.QueryDataTable("WEB_Stock_UnCheckBill_List", param, null, null, CommandType.StoredProcedure);
            }
            return _tb;
        }

        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            items.Add("qty");
        }

        public override void SetQueryParams(UnStockCheckListPageParam argument)
        {

            // Copies field by field, so queryParams must already be set by the constructor, and
            // any field not listed here keeps its earlier value.
            queryParams.Pid = argument.Pid;
            queryParams.Kid = argument.Kid;
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Range = argument.Range;
            queryParams.Type = argument.Type;
            queryParams.Pf = argument.Pf;
        }
    }

}
