/*
 * Loads stock distribution rows for one report request by calling the stored procedure
 * Web_MultiStockDistribute with filters taken from the page parameters. No page number or page
 * size is sent, so the procedure's result comes back as one DataTable. AddSummaryItems names the
 * result columns to be totalled.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Distribute
{
    [Serializable]
    public class StockDistributeDataProvider : MemoryDataProviderBase<StockDistributePageParam>
    {
        public StockDistributeDataProvider(StockDistributePageParam pageparam) : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            this.IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(StockDistributePageParam argument)
        {
            this.queryParams = argument;
        }
        protected override DataTable Query()
        {
            var parameter = new SqlDbParameters();
            // The operator id is read from the session each time the query runs, not from
            // queryParams.OperatorId.
            parameter.Add("@OperatorId", SessionManager.EID);
            parameter.Add("@ntype", this.queryParams.nFlag);
            parameter.Add("@pid", this.queryParams.ParId.AsEmptyIfNull());
            // The procedure's @EndDatePoint is filled from StartDate, which the page parameters
            // describe as the query date.
            parameter.Add("@EndDatePoint", this.queryParams.StartDate);
            parameter.Add("@KID",this.queryParams.KID.AsEmptyIfNull());
            parameter.Add("@SID", this.queryParams.SID.AsEmptyIfNull());
            parameter.Add("@isshowstop", this.queryParams.DisplayStop);
            // @showstockstop is always sent as 1, whatever the page settings are.
            parameter.Add("@showstockstop", 1);
            parameter.Add("@isshowallot", this.queryParams.DisplayAllot);
            // ItemID and GoodsNumber are trimmed as well as null-guarded, unlike the other string
            // filters.
            parameter.Add("@ItemID", this.queryParams.ItemID.AsEmptyTrimIfNull());
            parameter.Add("@GoodsNumber", this.queryParams.GoodsNumber.AsEmptyTrimIfNull());
            DataTable dataSource = null;
            using (var helper = this.DbContextFactory.Create())
            {
                dataSource = helper.QueryDataTable("Web_MultiStockDistribute", param: parameter);
            }
            return dataSource;
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Totals are requested by column name, so these names refer to columns in the
            // procedure's result.
            items.Add("qty");
            items.Add("total");
            items.Add("allotqty");
        }
    }
}
