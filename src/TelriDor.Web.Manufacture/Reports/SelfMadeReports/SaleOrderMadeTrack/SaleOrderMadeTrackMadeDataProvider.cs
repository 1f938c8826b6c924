/*
 * Declares the parameters shared by the detail views of the sales order production tracking
 * report. Also holds a provider that returns one page of production rows for one order line from
 * Web_QuerySaleOrderMadeTrack_SelfMade, with quantity and reached-quantity totals. The purchase
 * and sales detail providers use the same SaleOrderMadeTrackOtherPageParams type. Query fills
 * sumData, and AddSummaryItems and DoSum read it afterwards.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using TelriDor;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SaleOrderMadeTrack
{
    /// <summary>
    /// Selects one order line by BillNumberID, ID and PID. These numeric keys default to 0 when not
    /// set and are sent to the procedure unchanged.
    /// </summary>
    [Serializable]
    public class SaleOrderMadeTrackOtherPageParams : PageBaseParams
    {
        /// <summary>
        /// 销售表主键
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 销售表明细主键
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 产品
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 是否含物流
        /// </summary>
        public bool IncludeWl { get; set; }
    }

    [Serializable]
    public class SaleOrderMadeTrackMadeDataProvider : ReportSpDataSource<SaleOrderMadeTrackOtherPageParams>
    {
        public SaleOrderMadeTrackMadeDataProvider(SaleOrderMadeTrackOtherPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {

        }

        /// <summary>
        /// The zero-based row offset and page size are turned into the procedure's PageNo and
        /// PageSize. The second result set must hold the totals and count in its first row.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters dbParams = new SqlDbParameters();
            DataTable[] tbs;
            using (var ctx = DbContextFactory.Create())
            {
                dbParams.Add("@OperatorID", SessionManager.EID);
                dbParams.Add("@BillNumberID", queryParams.BillNumberID);
                dbParams.Add("@ID", queryParams.ID);
                dbParams.Add("@PID", queryParams.PID);
                dbParams.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
                dbParams.Add("@IncludeWl", queryParams.IncludeWl);
                // A zero page size would make the decimal division throw, so it becomes one.
                if (count == 0)
                {
                    count = 1;
                }
                // For example, first 0 and count 20 give page 1, and first 40 with count 20 gives
                // ceiling(41 / 20) = 3.
                dbParams.Add("@PageNo", Math.Ceiling((((decimal)(first)) + 1) / count));
                dbParams.Add("@PageSize", count);
                tbs = ctx.ExecuteProcedureEx("Web_QuerySaleOrderMadeTrack_SelfMade", dbParams, null, null, System.Data.CommandType.StoredProcedure, true);
            }
            var table = tbs[0];
            var tab2 = tbs[1];
            sumData.Clear();
            #region 数据列统计
            // Only the qty and reachqty totals are copied, and only when the page has rows.
            if (table.Rows.Count > 0)
            {
                sumData.Add("sum_qty", tab2.Rows[0]["sum_qty"]);
                sumData.Add("sum_reachqty", tab2.Rows[0]["sum_reachqty"]);
                base.SumDataAdd(sumData, tab2, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            #endregion
            // Runs even for an empty page, so the totals table must always contain a row with
            // count.
            SetItemCount(Convert.ToInt32(tab2.Rows[0]["count"]));
            return table;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["sum_qty"]);
                items.Add("reachqty", sumData["sum_reachqty"]);
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        public override void SetQueryParams(SaleOrderMadeTrackOtherPageParams arguemnt)
        {
            queryParams = arguemnt;
        }

        public override string reportName()
        {
            return "销售订单生产情况跟踪-生产情况";
        }
    }
}
