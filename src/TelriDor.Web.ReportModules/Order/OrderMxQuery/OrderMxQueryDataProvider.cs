/*
 * Runs a paged, filtered order-detail report through the stored procedure Web_QuerySaleOrderMx and
 * turns its output parameters into a summary row. SetQueryParams copies the page's filter
 * arguments into queryParams. Query turns those filters and the requested row window into
 * procedure parameters, returns the page of rows, and refills the shared sumData collection from
 * the procedure's output totals. AddSummaryItems and DoSum only read sumData, so they reflect
 * whatever the most recent Query left there. reportName picks the title from the bill type.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using AutoMapper;
using JalviTec.ORM;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Order.OrderMxQuery
{
    /// <summary>
    /// 订单分组查询统计
    /// </summary>
    [Serializable]
    public class OrderMxQueryDataProvider : ReportSpDataSource<OrderMxQueryPageParam>
    {

        public OrderMxQueryDataProvider(OrderMxQueryPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        #region SqlDataProvider 成员
        /// <summary>
        /// 销售订单统计(分页)
        /// </summary>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        protected override System.Data.DataTable Query(int first, int count)
        {
            var param = new SqlDbParameters();
            // String filters go through AsEmptyIfNull, so the procedure gets empty strings rather
            // than nulls; IfStop, DisplaySum, Ifaudit and Orderstate are passed as they stand;
            // @searchType is always 1, whatever queryParams.SearchType holds.
            param
            .Add("@OperatorID", queryParams.OperatorID)

            .Add("@StartDate", queryParams.StartDate.AsEmptyIfNull())
            .Add("@EndDate", queryParams.EndDate.AsEmptyIfNull())

            .Add("@EIDS", queryParams.EIDs.AsEmptyIfNull())
            .Add("@BIDS", queryParams.BIDs.AsEmptyIfNull())
            .Add("@KIDS", queryParams.KIDs.AsEmptyIfNull())

            .Add("@PIDS", queryParams.PIDS.AsEmptyIfNull())
            .Add("@BrandIDs", queryParams.BrandIDs.AsEmptyIfNull())
            .Add("@itemIDS", queryParams.ItemIDS.AsEmptyIfNull())
            .Add("@Goodsnumber", queryParams.Goodsnumber.AsEmptyIfNull())

            .Add("@DIDS", queryParams.DIDs.AsEmptyIfNull())
            .Add("@SIDS", queryParams.SIDs.AsEmptyIfNull())
            .Add("@IfStop", queryParams.IfStop)
            .Add("@DisplaySum", queryParams.DisplaySum)

            .Add("@billtype", queryParams.BillType)
            .Add("@searchType", 1)
            .Add("@pcids", queryParams.PCIDs.AsEmptyIfNull())
            .Add("@BillCode", queryParams.BillCode.AsEmptyIfNull())
            .Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull())
            .Add("@ifaudit", queryParams.Ifaudit)
            .Add("@Orderstate", queryParams.Orderstate)
            .Add("@DiyConditon",queryParams.DiyConditon.IsNullOrEmpty()?"": queryParams.DiyConditon);

            // Guards the page-number division below: Decimal division by zero throws
            // DivideByZeroException, so a zero page size is treated as a size of 1.
            if (count == 0)
            {
                count = 1;
            }
            // Converts the zero-based first row into a one-based page number, computed in Decimal
            // so the division is not truncated before rounding up; for example first=20, count=10
            // gives 21/10=2.1, rounded up to page 3, and first=0, count=10 gives 0.1, rounded up
            // to page 1.
            System.Decimal pageNo = Math.Ceiling(((Decimal)first + Decimal.One) / (Decimal)count);
            param.Add("@PageNo", pageNo);
            param.Add("@PageSize", count);

            // Total row count across all pages, read back after execution and passed to
            // SetItemCount.
            param.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            // Every total is declared the same way: Decimal, output, with the same 28, 8
            // arguments. A new total needs a declaration here, a read into sumData below and a
            // matching item in AddSummaryItems.
            param.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_total", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_taxtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_taxmoney", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_fhqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_fhtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_fhtaxtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            param.Add("@sum_backqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_backtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_backtaxtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            param.Add("@sum_wfhqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_wfhtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_wfhtaxtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            param.Add("@sum_bdhqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_bdhtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_bdhtaxtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            param.Add("@sum_yzzqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_yzztotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_yzztaxtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            param.Add("@sum_totalfee", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_pqreachqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_qcreachqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_pqqualifiedqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_pqconcessionqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            param.Add("@sum_pqrejectqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            DataTable[] tables;
            // The context from the factory is disposed right after the call. The output values are
            // read later from param, not from the context.
            using (var dbc = IocInstance.Resolve<IDbContextFactory>().Create())
                tables = dbc.ExecuteProcedureEx("Web_QuerySaleOrderMx", param);
            // The procedure must return at least two result sets. The first is the page of rows
            // and the second holds extra sums for SumDataAdd; fewer sets throw
            // IndexOutOfRangeException.
            DataTable tb = tables[0];

            DataTable mySumdata1 = tables[1];

            // Cleared on every query so totals from an earlier search never carry over. When the
            // page has no rows, sumData stays empty and AddSummaryItems adds nothing.
            sumData.Clear();
            if (tb.Rows.Count > 0)
            {
                sumData.Add("sum_qty", param.Get<Decimal>("@sum_qty"));
                sumData.Add("sum_total", param.Get<Decimal>("@sum_total"));
                sumData.Add("sum_taxtotal", param.Get<Decimal>("@sum_taxtotal"));
                sumData.Add("sum_taxmoney", param.Get<Decimal>("@sum_taxmoney"));
                sumData.Add("sum_fhqty", param.Get<Decimal>("@sum_fhqty"));
                sumData.Add("sum_fhtotal", param.Get<Decimal>("@sum_fhtotal"));
                sumData.Add("sum_fhtaxtotal", param.Get<Decimal>("@sum_fhtaxtotal"));

                sumData.Add("sum_wfhqty", param.Get<Decimal>("@sum_wfhqty"));
                sumData.Add("sum_wfhtotal", param.Get<Decimal>("@sum_wfhtotal"));
                sumData.Add("sum_wfhtaxtotal", param.Get<Decimal>("@sum_wfhtaxtotal"));

                sumData.Add("sum_bdhqty", param.Get<Decimal>("@sum_bdhqty"));
                sumData.Add("sum_bdhtotal", param.Get<Decimal>("@sum_bdhtotal"));
                sumData.Add("sum_bdhtaxtotal", param.Get<Decimal>("@sum_bdhtaxtotal"));

                sumData.Add("sum_yzzqty", param.Get<Decimal>("@sum_yzzqty"));
                sumData.Add("sum_yzztotal", param.Get<Decimal>("@sum_yzztotal"));
                sumData.Add("sum_yzztaxtotal", param.Get<Decimal>("@sum_yzztaxtotal"));

                sumData.Add("sum_backqty", param.Get<Decimal>("@sum_backqty"));
                sumData.Add("sum_backtotal", param.Get<Decimal>("@sum_backtotal"));
                sumData.Add("sum_backtaxtotal", param.Get<Decimal>("@sum_backtaxtotal"));

                sumData.Add("sum_totalfee", param.Get<Decimal>("@sum_totalfee"));
                sumData.Add("sum_pqreachqty", param.Get<Decimal>("@sum_pqreachqty"));
                sumData.Add("sum_qcreachqty", param.Get<Decimal>("@sum_qcreachqty"));
                sumData.Add("sum_pqqualifiedqty", param.Get<Decimal>("@sum_pqqualifiedqty"));
                sumData.Add("sum_pqconcessionqty", param.Get<Decimal>("@sum_pqconcessionqty"));
                sumData.Add("sum_pqrejectqty", param.Get<Decimal>("@sum_pqrejectqty"));

                // Merges the second result set's sums into sumData, with the user's
                // IsUseDefineTextSum setting passed through.
                base.SumDataAdd(sumData, mySumdata1, true, true, UserConfigSetting.IsUseDefineTextSum);
            }

            // Runs even when no rows came back, so the item count always follows @RowCount.
            SetItemCount(param.Get<int>("@RowCount"));

            return tb;
        }

        /// <summary>
        /// 增加合计行的数据
        /// </summary>
        /// <param name="items"></param>
        /// <param name="sumData"></param>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // The keys read here must be exactly those Query put into sumData. Each summary column
            // is named like its sum key without the sum_ prefix.
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["sum_qty"]);
                items.Add("total", sumData["sum_total"]);
                items.Add("taxtotal", sumData["sum_taxtotal"]);
                items.Add("taxmoney", sumData["sum_taxmoney"]);

                items.Add("fhqty", sumData["sum_fhqty"]);
                items.Add("fhtotal", sumData["sum_fhtotal"]);
                items.Add("fhtaxtotal", sumData["sum_fhtaxtotal"]);


                items.Add("wfhqty", sumData["sum_wfhqty"]);
                items.Add("wfhtotal", sumData["sum_wfhtotal"]);
                items.Add("wfhtaxtotal", sumData["sum_wfhtaxtotal"]);

                items.Add("bdhqty", sumData["sum_bdhqty"]);
                items.Add("bdhtotal", sumData["sum_bdhtotal"]);
                items.Add("bdhtaxtotal", sumData["sum_bdhtaxtotal"]);

                items.Add("yzzqty", sumData["sum_yzzqty"]);
                items.Add("yzztotal", sumData["sum_yzztotal"]);
                items.Add("yzztaxtotal", sumData["sum_yzztaxtotal"]);

                items.Add("backqty", sumData["sum_backqty"]);
                items.Add("backtotal", sumData["sum_backtotal"]);
                items.Add("backtaxtotal", sumData["sum_backtaxtotal"]);

                items.Add("totalfee", sumData["sum_totalfee"]);
                items.Add("pqreachqty", sumData["sum_pqreachqty"]);
                items.Add("qcreachqty", sumData["sum_qcreachqty"]);
                items.Add("pqqualifiedqty", sumData["sum_pqqualifiedqty"]);
                items.Add("pqconcessionqty", sumData["sum_pqconcessionqty"]);
                items.Add("pqrejectqty", sumData["sum_pqrejectqty"]);

                // The base class then adds its own items from sumData with the same flags and
                // setting used in SumDataAdd.
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }



        #endregion

        #region SqlDataProvider 成员
        /// <summary>
        /// Only the fields assigned here are refreshed. BillType, OperatorID, SearchType and
        /// OrderBy are not copied, so Query uses whatever queryParams already holds for them. PIDS
        /// and BrandIDs are copied raw, and Query normalises them itself.
        /// </summary>
        public override void SetQueryParams(OrderMxQueryPageParam argument)
        {
            queryParams.SIDs = argument.SIDs.AsEmptyIfNull();
            queryParams.PIDS = argument.PIDS;
            queryParams.BrandIDs = argument.BrandIDs;
            queryParams.PCIDs = argument.PCIDs.AsEmptyIfNull();
            queryParams.ItemIDS = argument.ItemIDS.AsEmptyIfNull();
            queryParams.Goodsnumber = argument.Goodsnumber.AsEmptyIfNull();
            queryParams.BIDs = argument.BIDs.AsEmptyIfNull();
            queryParams.EIDs = argument.EIDs.AsEmptyIfNull();
            queryParams.KIDs = argument.KIDs.AsEmptyIfNull();
            queryParams.DIDs = argument.DIDs.AsEmptyIfNull();
            queryParams.IfStop = argument.IfStop;
            queryParams.DisplaySum = argument.DisplaySum;
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            queryParams.BillCode = argument.BillCode.AsEmptyIfNull();
            // Query sends Ifaudit without AsEmptyIfNull, so this assignment is the only place it
            // is normalised.
            queryParams.Ifaudit = argument.Ifaudit.AsEmptyIfNull(); 
            queryParams.Orderstate = argument.Orderstate;
            queryParams.DiyConditon = argument.DiyConditon.AsEmptyIfNull();
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
        #endregion
        #region 报表使用参数
        public override string reportName()
        {
            // Any bill type other than SALEORDER_VCHTYPE gets the purchase-order title.
            if (queryParams.BillType != BillType.SALEORDER_VCHTYPE)
                return "采购订单分组明细表";
            else
                return "销售订单分组明细表";
        }
        #endregion
    }
}
