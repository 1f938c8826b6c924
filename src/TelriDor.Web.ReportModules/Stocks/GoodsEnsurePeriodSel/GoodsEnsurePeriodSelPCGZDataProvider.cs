/*
 * Memory-backed data source for the goods batch tracking report. Query passes the product, goods
 * number, warehouse, day count, production date, type and valid date from the page parameters to
 * the Web_QueryPTypePCMX stored procedure. AddSummaryItems names the columns to total.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Stocks.GoodsEnsurePeriodSel
{
    /// <summary>
    /// 商品批次跟踪
    /// </summary>
    [Serializable]
    public class GoodsEnsurePeriodSelPCGZDataProvider : MemoryDataProviderBase<GoodsEnsurePeriodSelPCGZPageParam>
    {
        public GoodsEnsurePeriodSelPCGZDataProvider(GoodsEnsurePeriodSelPCGZPageParam pageparam)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
        }

        public override void SetQueryParams(GoodsEnsurePeriodSelPCGZPageParam argument)
        {
        }

        protected override DataTable Query()
        {

            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@OperatorId", SessionManager.EID);
            sqlDbParameters.Add("@Pid", queryParams.Pid);
            sqlDbParameters.Add("@GoodsNumber", queryParams.GoodsNumber);
            sqlDbParameters.Add("@Kid", queryParams.Kid);
            // Rows come back sorted by bill date, newest first, whatever the page settings.
            sqlDbParameters.Add("@SortField", "b.billdate");
            sqlDbParameters.Add("@SortType", "desc");
            // The page's Days value is sent under the procedure's @TS name.
            sqlDbParameters.Add("@TS", queryParams.Days);
            sqlDbParameters.Add("@ProduceDate", queryParams.ProduceDate);
            sqlDbParameters.Add("@nType", queryParams.nType);
            sqlDbParameters.Add("@ValidDate", queryParams.ValidDate);

            // The context is disposed once the procedure's table has been returned.
            using (IDbContext db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_QueryPTypePCMX", sqlDbParameters);
            }
        }

        /// <summary>
        /// qty and ncosttotal are the only summary columns.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("ncosttotal");
        }
    }

}
