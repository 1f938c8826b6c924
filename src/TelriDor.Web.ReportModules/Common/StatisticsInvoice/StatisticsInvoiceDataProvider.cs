/*
 * Runs the invoice statistics query for the report. Query turns the current
 * StatisticsInvoicePageParam into parameters for the Web_InvoiceStatistics stored procedure.
 * SetQueryParams swaps in new filters from the page but keeps the Type fixed at construction, and
 * AddSummaryItems names the columns to summarise.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Common.StatisticsInvoice
{
    /// <summary>
    /// 开票统计表-分页数据
    /// </summary>
    [Serializable]
    public class StatisticsInvoiceDataProvider : MemoryDataProviderBase<StatisticsInvoicePageParam>
    {
        public StatisticsInvoiceDataProvider(StatisticsInvoicePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override DataTable Query()
        {
            // Without both dates no query is made, and an empty table with no columns comes back.
            if (string.IsNullOrEmpty(queryParams.StartDate) || string.IsNullOrEmpty(queryParams.EndDate))
            {
                return new DataTable();
            }
            using (var db = DbContextFactory.Create())
            {
                var p = new SqlDbParameters();
                p.Add("@OperatorID", SessionManager.EID);
                p.Add("@startDate", queryParams.StartDate);
                p.Add("@endDate", queryParams.EndDate);
                p.Add("@PIDs", queryParams.PIds);
                p.Add("@Bids", queryParams.BIds);
                p.Add("@Eids", queryParams.EIds);
                p.Add("@Kids", queryParams.KIds);
                p.Add("@billTypes", queryParams.BillTypes);
                p.Add("@Dids", queryParams.DIds);
                p.Add("@Explain", queryParams.Explain);
                p.Add("@Comment", queryParams.Comment);
                p.Add("@PCIDs", queryParams.PCIds);
                p.Add("@brandids", queryParams.brandIds);
                // Only the stock type goes through AsEmptyIfNull; the other filters reach the
                // procedure as they are, nulls included.
                p.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
                // The procedure gets 1 for "sale" and 2 for everything else, so a "buy" Type and a
                // null Type both give 2.
                p.Add("@type", string.Equals(queryParams.Type, "sale") ? 1 : 2);
                p.Add("@Cid", queryParams.Cid);
                p.Add("@BillCode", queryParams.BillCode);
                return db.QueryDataTable("Web_InvoiceStatistics", p, commandType: CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(StatisticsInvoicePageParam argument)
        {
            if (argument == null)
            {
                return;
            }

            // The whole parameter object is replaced, but Type is copied back from the previous
            // one. For example, a provider built for "buy" stays "buy" even when the page posts
            // "sale". The argument object itself is changed by this assignment.
            var utype = queryParams.Type;
            queryParams = argument;
            queryParams.Type = utype;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Fifteen quantity and money columns come first, then the four invoiced cost, fee,
            // profit and amount columns.
            items.Add("mqty");
            items.Add("ntotalmoney");
            items.Add("npreferencemoney");
            items.Add("payment");
            items.Add("wholeinvoicetotal");
            items.Add("ptypeinvoiceqty");
            items.Add("ptypeinvoicetotal");
            items.Add("nodoneqty");
            items.Add("nodonetotal");
            items.Add("moreqty");
            items.Add("moretotal");
            items.Add("handleqty");
            items.Add("handletotal");
            items.Add("stopqty");
            items.Add("stoptotal");
            items.Add("costtotal"); //已开票成本发票,
            items.Add("totalfee"); //已开票费用发票
            items.Add("profit");   // 已开票毛利
            items.Add("totalmoney"); //已开票金额发票
        }
    }
}
