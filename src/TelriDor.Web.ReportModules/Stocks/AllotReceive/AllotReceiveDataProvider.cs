/*
 * Feeds the allot receive-check report grid one page at a time. Query turns the saved page
 * parameters into arguments for the stored procedure Web_Query_AllotReceive. The procedure returns
 * the page's rows and a totals row. The totals are kept in sumData, which DoSum and
 * AddSummaryItems then read for the row count and the footer. Query must therefore run before
 * either of them.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.ReportModules.Stocks.AllotReceive;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Stocks.AllotReceive
{
    /// <summary>
    /// 调拨单收货验收
    /// </summary>
    [Serializable]
    public class AllotReceiveDataProvider : ReportSpDataSource<AllotReceivePageParam>
    {
        public AllotReceiveDataProvider(AllotReceivePageParam param)
          : base(ConnectionUtils.GetSessionConnectionString,param, true)
        {
        }

        /// <summary>
        /// Replaces the stored query parameters that the next Query call reads.
        /// </summary>
        public override void SetQueryParams(AllotReceivePageParam argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            // AsEmptyIfNull is applied to the text filters. Bill type and receive status are
            // passed as they are.
            var pa = new SqlDbParameters();
            //操作员
            pa.Add("@operatorid", SessionManager.EID);
            pa.Add("@startdate", queryParams.StartDate.AsEmptyIfNull());
            pa.Add("@enddate", queryParams.EndDate.AsEmptyIfNull());
            pa.Add("@koutids",queryParams.KOutID.AsEmptyIfNull());
            pa.Add("@kinids",queryParams.KInID.AsEmptyIfNull());
            pa.Add("@eids", queryParams.EID.AsEmptyIfNull());
            pa.Add("@pids", queryParams.PID.AsEmptyIfNull());
            pa.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            pa.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            pa.Add("@billcode", queryParams.BillCode.AsEmptyIfNull());
            pa.Add("@comment", queryParams.Comment.AsEmptyIfNull());
            pa.Add("@explain", queryParams.Explain.AsEmptyIfNull());
            pa.Add("@billtype", queryParams.BillType);//单据类型
            pa.Add("@receivestatus", queryParams.ReceiveStatus);//收货状态 0 未收货 1已收货
            //部门SID
            pa.Add("@sids", queryParams.SID.AsEmptyIfNull());
            pa.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            // A count of 0 becomes 1 so that the page-number division below cannot divide by zero.
            if (count == 0)
            {
                count = 1;
            }
            // Turns a zero-based start row into a one-based page number. For example, first 20 and
            // count 10 give ceiling(21/10) = 3, and first 0 gives page 1.
            pa.Add("@intPageNo", Math.Ceiling((decimal)(first + decimal.One) / count));
            pa.Add("@intPageSize", count);
            DataTable table;
            DataTable table2;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The first result set is the requested page of rows. The second holds intRowCount
                // and the quantity and total sums.
                var data = db.ExecuteProcedureEx("Web_Query_AllotReceive", pa, null, 120);
                table = data[0];
                table2 = data[1];
            }

            // sumData is cleared before each query, so totals from an earlier query are dropped
            // when the new page is empty.
            sumData.Clear();

            // The totals are copied only when the page has rows. An empty result leaves sumData
            // empty, which DoSum reads as zero rows.
            if (table.Rows.Count > 0)
            {
                sumData.Add("RowCount", Convert.ToInt32(table2.Rows[0]["intRowCount"]));
                sumData.Add("allotqty", table2.Rows[0]["allotqty"]);
                sumData.Add("allottotal", table2.Rows[0]["allottotal"]);
                sumData.Add("allotreceiveqty", table2.Rows[0]["allotreceiveqty"]);
                sumData.Add("allotrefundqty", table2.Rows[0]["allotrefundqty"]);
                sumData.Add("confirmrefundqty", table2.Rows[0]["confirmrefundqty"]);
                SumDataAdd(sumData, table2, true, false, UserConfigSetting.IsUseDefineTextSum);
            }

            // This line reads the second result set's first row even when the page is empty, so
            // the procedure must always return that row.
            SetItemCount(Convert.ToInt32(table2.Rows[0]["intRowCount"]));
            return table;
        }

        /// <summary>
        /// Reports the row count and totals that the last Query stored, with 0 when RowCount is
        /// absent.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = sumData.GetValue<int>("RowCount", 0);
            return sumData;
        }

        /// <summary>
        /// Shows the five stored totals and any extra sums. When sumData is empty, it shows zero
        /// for the same five fields and skips the extra sums.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("allotqty", sumData["allotqty"]);
                items.Add("allottotal", sumData["allottotal"]);
                items.Add("allotreceiveqty", sumData["allotreceiveqty"]);
                items.Add("allotrefundqty", sumData["allotrefundqty"]);
                items.Add("confirmrefundqty", sumData["confirmrefundqty"]);
                AddSummaryItems(items, sumData, true, false, UserConfigSetting.IsUseDefineTextSum);
            }
            else
            {
                items.Add("allotqty", 0);
                items.Add("allottotal", 0);
                items.Add("allotreceiveqty", 0);
                items.Add("allotrefundqty", 0);
                items.Add("confirmrefundqty", 0);
            }
        }

        public override string reportName()
        {
            return "调拨单收货验收";
        }
    }
}
