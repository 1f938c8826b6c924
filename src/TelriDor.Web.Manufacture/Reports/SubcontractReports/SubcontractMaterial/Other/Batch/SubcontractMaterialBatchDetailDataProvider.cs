/*
 * Supplies the whole batch-detail table in one call. Query passes the current operator and the
 * page filters to the stored procedure Web_SubcontractMaterialBatchDetail. The full result is held
 * in memory rather than fetched page by page. The grid totals the qty, costtotal and floatqty
 * columns.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Other.Batch
{
    [Serializable]
    public class SubcontractMaterialBatchDetailDataProvider : MemoryDataProviderBase<SubcontractMaterialBatchDetailPageParams>
    {
        public SubcontractMaterialBatchDetailDataProvider(SubcontractMaterialBatchDetailPageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        public override void SetQueryParams(SubcontractMaterialBatchDetailPageParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@OperatorId", SessionManager.EID);
            // AsEmptyIfNull sends a missing id filter to the procedure as an empty string rather
            // than null.
            p.Add("@DealBId", queryParams.DealBId.AsEmptyIfNull());
            p.Add("@Pid", queryParams.PId.AsEmptyIfNull());
            p.Add("@SID", queryParams.SId.AsEmptyIfNull());
            // The free-text filters are also trimmed, so " A01 " and "A01" match the same batch.
            p.Add("@ItemID", queryParams.ItemID.AsEmptyTrimIfNull());
            p.Add("@GoodsNumber", queryParams.GoodsNumber.AsEmptyTrimIfNull());
            p.Add("@SearchDate", queryParams.SearchDate.AsEmptyTrimIfNull());
            // Passed as an int flag; the page parameters default it to 1.
            p.Add("@IsShowQtyZero", queryParams.IsShowQtyZero);

            DataTable dt = null;
            using (IDbContext db = this.DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_SubcontractMaterialBatchDetail", p, null, null, CommandType.StoredProcedure, true);
            }
            return dt;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // The collection is cleared first, so only these three columns are summed, whatever
            // the base class added.
            items.Clear();
            items.Add("qty");
            items.Add("costtotal");
            items.Add("floatqty");
        }
    }
}
