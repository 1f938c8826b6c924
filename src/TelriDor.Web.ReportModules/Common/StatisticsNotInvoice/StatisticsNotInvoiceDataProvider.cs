/*
 * Serves the not-invoiced statistics report data. Query maps StatisticsNotInvoicePageParam onto
 * the Web_QueryNotInvoiceStatistics stored procedure, and SetQueryParams replaces the filters
 * wholesale. AddSummaryItems lists the columns to summarise, and reportName picks a sale or
 * purchase title from Type.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Common.StatisticsNotInvoice
{
    /// <summary>
    /// 开票统计表-分页数据
    /// </summary>
    [Serializable]
    public class StatisticsNotInvoiceDataProvider : ReportMemoryDataSource<StatisticsNotInvoicePageParam>
    {
        public StatisticsNotInvoiceDataProvider(StatisticsNotInvoicePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsFirstQuery == 0)
        {
        }

        protected override DataTable Query()
        {
            // Unlike the invoice provider there is no date check here, so the procedure runs even
            // when the dates are empty.
            var p = new SqlDbParameters();
            p.Add("@OperatorID", SessionManager.EID);
            p.Add("@StartDate", queryParams.StartDate);
            p.Add("@EndDate", queryParams.EndDate);
            // The string filters pass through AsEmptyIfNull; Cid, MakeOutMode, StockTypeId and
            // DiyConditon go to the procedure as they are.
            p.Add("@billTypes", queryParams.BillTypes.AsEmptyIfNull());
            p.Add("@Kids", queryParams.KIds.AsEmptyIfNull());
            p.Add("@PIDs", queryParams.PIds.AsEmptyIfNull());
            p.Add("@Eids", queryParams.EIds.AsEmptyIfNull());
            p.Add("@Bids", queryParams.BIds.AsEmptyIfNull());
            p.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            p.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            p.Add("@Dids", queryParams.DIds.AsEmptyIfNull());
            p.Add("@BillCode",  queryParams.BillCode.AsEmptyIfNull());
            p.Add("@PCIDs", queryParams.PCIds.AsEmptyIfNull());
            p.Add("@brandids", queryParams.brandIds.AsEmptyIfNull());
            p.Add("@Cid", queryParams.Cid);
            // The procedure gets 1 for "sale" and 2 for any other Type, null included.
            p.Add("@type", string.Equals(queryParams.Type, "sale") ? 1 : 2);
            p.Add("@MakeOutMode", queryParams.MakeOutMode);
            p.Add("@StockTypeIds", queryParams.StockTypeId);
            p.Add("@diyconditon", queryParams.DiyConditon);
            // The parameters are built before the connection is opened, so the connection is held
            // only for the procedure call.
            using (var db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_QueryNotInvoiceStatistics", p, commandType: CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(StatisticsNotInvoicePageParam argument)
        {
            if (argument == null)
            {
                return;
            }
            // Type is taken from the argument along with everything else, whereas the invoice
            // provider keeps its original Type.
            queryParams = argument;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("mqty");
            items.Add("ntaxtotal");
            items.Add("invoicemqty");
            items.Add("ninvoicemoney");
            items.Add("invoicemoney");
            items.Add("nodoneinvoicemqty");
            items.Add("nodoneninvoicemoney");
            items.Add("nodoneinvoicemoney");
            items.Add("moreninvoiceqty");
            items.Add("moreninvoicemoney");
            items.Add("moreinvoicemoney");
            
            items.Add("npreferencemoney");
            items.Add("preferencemoney");
            items.Add("nafterpreference");
            // After the fixed quantity, money and preference columns, the base class adds its own
            // items, given the user's IsUseDefineTextSum setting.
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            // Any Type but "sale" yields the purchase title, and Type must be non-null for the
            // Equals call.
            if (!queryParams.Type.Equals("sale"))
            {
                return "采购开票商品统计";
            }
            else
            {
                return "销售开票商品统计";
            }
        }
    }
}
