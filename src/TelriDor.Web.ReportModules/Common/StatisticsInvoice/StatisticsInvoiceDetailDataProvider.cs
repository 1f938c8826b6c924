/*
 * Runs the invoice statistics detail query for one page of the report. Query turns the current
 * queryParams into stored procedure parameters, adding the operator from the session, and returns
 * the rows as a DataTable. SetQueryParams swaps in new filters from each request but keeps the
 * sale or purchase type already held. AddSummaryItems names the columns to total, and reportName
 * picks the title from the same type.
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
    public class StatisticsInvoiceDetailDataProvider : ReportMemoryDataSource<StatisticsInvoiceDetailPageParam>
    {
        /// <summary>
        /// Passes false as the third base argument, unlike the summary provider.
        /// </summary>
        public StatisticsInvoiceDetailDataProvider(StatisticsInvoiceDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Each filter becomes one named parameter of Web_QueryInvoiceDetail, and the context is
        /// disposed only after the table has been read.
        /// </summary>
        protected override DataTable Query()
        {
            var p = new SqlDbParameters();
            // The operator ID is read from the session rather than from the argument, so it
            // follows whoever is logged in.
            p.Add("@OperatorID", SessionManager.EID);
            p.Add("@StartDate", queryParams.StartDate);
            p.Add("@EndDate", queryParams.EndDate);
            p.Add("@billTypes", queryParams.BillTypes.AsEmptyIfNull());
            p.Add("@Kids", queryParams.KIds.AsEmptyIfNull());
            p.Add("@PIDs", queryParams.PIds.AsEmptyIfNull());
            p.Add("@Eids", queryParams.EIds.AsEmptyIfNull());
            p.Add("@Bids", queryParams.BIds.AsEmptyIfNull());
            p.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            p.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            p.Add("@Dids", queryParams.DIds.AsEmptyIfNull());
            p.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            p.Add("@PCIDs", queryParams.PCIds.AsEmptyIfNull());
            p.Add("@brandids", queryParams.brandIds.AsEmptyIfNull());
            // Cid is passed unchanged; on the page's currency list, cid 0 is the "all currencies"
            // entry.
            p.Add("@Cid", queryParams.Cid);
            // Every non-"sale" type, including null, is queried as purchase (2).
            p.Add("@type", string.Equals(queryParams.Type, "sale") ? 1 : 2);
            p.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
            using (var db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_QueryInvoiceDetail", p, commandType: CommandType.StoredProcedure);
            }
        }


        public override void SetQueryParams(StatisticsInvoiceDetailPageParam argument)
        {
            // A null argument leaves the current filters in place.
            if (argument == null)
            {
                return;
            }
            // Type keeps the value set at page set-up; the rest of the argument is replaced.
            argument.Type = queryParams?.Type ?? argument.Type;
            queryParams = argument;
        }

        /// <summary>
        /// Same column names as the summary provider, plus the base items.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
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
            // The last base flag comes from the user setting IsUseDefineTextSum, so whether
            // user-defined text fields are summed follows that setting.
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            // Type must be set here, since Equals is called on it; any value other than "sale"
            // gives the purchase title.
            if (!queryParams.Type.Equals("sale"))
            {
                return "采购发票统计明细";
            }
            else
            {
                return "销售发票统计明细";
            }
        }
    }
}
