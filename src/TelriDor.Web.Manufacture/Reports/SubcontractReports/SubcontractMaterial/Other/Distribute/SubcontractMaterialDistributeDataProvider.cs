/*
 * Supplies the distribution report as a single in-memory table from the stored procedure
 * Web_SubcontractMaterialDistribute. The procedure receives the current operator and the page
 * filters. NType and DisplayStop go through as they are. Id filters become empty strings when
 * null, and the item and goods-number filters are also trimmed. The grid totals the qty and total
 * columns.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Other.Distribute
{
    [Serializable]
    public class SubcontractMaterialDistributeDataProvider : MemoryDataProviderBase<SubcontractMaterialDistributePageParams>
    {
        public SubcontractMaterialDistributeDataProvider(SubcontractMaterialDistributePageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }
        public override void SetQueryParams(SubcontractMaterialDistributePageParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@OperatorId", SessionManager.EID);
            p.Add("@ntype", queryParams.NType);
            p.Add("@ParId", queryParams.ParId.AsEmptyIfNull());
            // Unlike the batch report, SearchDate is neither defaulted to empty nor trimmed here.
            p.Add("@SearchDate", queryParams.SearchDate);
            p.Add("@DealBId", queryParams.DealBId.AsEmptyIfNull());
            p.Add("@SID", queryParams.SId.AsEmptyIfNull());
            p.Add("@DisplayStop", queryParams.DisplayStop);
            p.Add("@ItemID", queryParams.ItemID.AsEmptyTrimIfNull());
            p.Add("@GoodsNumber", queryParams.GoodsNumber.AsEmptyTrimIfNull());

            DataTable dt = null;
            using (IDbContext db = this.DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_SubcontractMaterialDistribute", p, null, null, CommandType.StoredProcedure, true);
            }
            return dt;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // The collection is not cleared first, so these two are added to whatever it already
            // holds.
            items.Add("qty");
            items.Add("total");
        }
    }
}
