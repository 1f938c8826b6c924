/*
 * Runs Web_QuerySalePreferStat once with every filter from SalePreferStatPageParams and returns
 * the whole result as one table. No page window is passed to the procedure. AddSummaryItems names
 * the three money columns to be totalled.
 */
using System;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Sale.SalePreferStat
{
    /// <summary>
    /// 内容摘要：销售抹零统计
    /// </summary>
    [Serializable]
    public class SalePreferStatDataProvider : MemoryDataProviderBase<SalePreferStatPageParams>
    {
        public SalePreferStatDataProvider(SalePreferStatPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            
        }

        public override void SetQueryParams(SalePreferStatPageParams argument)
        {
            queryParams = argument;
        }

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters paramItems = new SqlDbParameters();
            paramItems.Add("@OperatorID", SessionManager.EID);
            // Dates are strings here, so null values go as empty strings; @sid comes from
            // queryParams, unlike the unfinished order query, which reads it from user settings.
            paramItems.Add("@startdate", queryParams.StartDate.AsEmptyIfNull());
            paramItems.Add("@enddate", queryParams.EndDate.AsEmptyIfNull());
            paramItems.Add("@sid", queryParams.Sid.AsEmptyIfNull());
            paramItems.Add("@did", queryParams.Did.AsEmptyIfNull());
            paramItems.Add("@eid", queryParams.Eid.AsEmptyIfNull());
            paramItems.Add("@dealbid", queryParams.DealBid.AsEmptyIfNull());
            paramItems.Add("@billtype", queryParams.BillType.AsEmptyIfNull());
            paramItems.Add("@stattype", queryParams.StatType.AsEmptyIfNull());

            // The context is resolved through IocInstance and disposed when the using block ends,
            // after QueryDataTable has already produced the returned table.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.QueryDataTable(
                "Web_QuerySalePreferStat", paramItems);
            }

        }

        /// <summary>
        /// Only column names are given here; unlike the detail provider, no base call with display
        /// flags follows.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("totalmoney");
            items.Add("preferencemoney");
            items.Add("preferencedmoney");
        }

    }
}
