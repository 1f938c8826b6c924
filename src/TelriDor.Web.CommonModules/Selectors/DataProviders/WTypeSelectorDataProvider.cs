/*
 * Serves a paged selector filtered by parent ID, text, bill type, SID, PID, WID and lot fields,
 * with an exact-match shortcut and quantity totals. QueryExactly runs GP_ExactMatchInfoQuery on
 * the typed filter and returns a table only when exactly one row matches; otherwise it returns
 * null. Query calls Web_SearchOneW_Bill for one page and stores the reported row count and the Qty
 * and FloatQty outputs. The totals go into sumData, which DoSum later returns, so DoSum reflects
 * the most recent Query call. SetQueryParams updates only the parent ID, filter, skip flag and
 * ShowZero.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System.Data.SqlClient;
using TelriDor.Repository;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [System.Serializable]
    public class WTypeSelectorDataProvider : SelectorSpDataProviderBase<WTypeSelecotrPageParam>
    {
        public WTypeSelectorDataProvider(WTypeSelecotrPageParam queryParams)
            : base(queryParams)
        { }

        protected override System.Data.DataTable QueryExactly()
        {
            // When the skip flag is set, no exact lookup runs at all.
            if (this.queryParams.IsSkipExactQuery)
            {
                return null;
            }
            // The emptiness check uses the untrimmed filter, so a filter of only spaces still
            // reaches the procedure, as an empty string after Trim.
            if (this.queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters paramEx = new SqlDbParameters();
                paramEx.Add("@Flag", 32);
                paramEx.Add("@filter", this.queryParams.Filter.AsEmptyIfNull().Trim());
                paramEx.Add("@OperatorId", SessionManager.EID);
                paramEx.Add("@showStopk", 0);
                using (IDbContext dbContext = this.DbContextFactory.Create())
                {
                    DataTable dtEx = dbContext.QueryDataTable("GP_ExactMatchInfoQuery", paramEx, null, null, CommandType.StoredProcedure);
                    // Only a single match is returned; zero or several matches give null.
                    if (dtEx.Rows.Count == 1)
                    {
                        return dtEx;
                    }
                }
            }
            return null;
        }

        protected override System.Data.DataTable Query(int first, int count)
        {
            using (IDbContext dbContext = this.DbContextFactory.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@ParId", this.queryParams.ParId.AsEmptyIfNull());
                param.Add("@Filter", this.queryParams.Filter.AsEmptyIfNull().Trim());
                param.Add("@Mode", this.queryParams.Mode);
                param.Add("@BillType", this.queryParams.BillType);
                param.Add("@SID", this.queryParams.SID);
                // One-based page number from the zero-based first row; count must be nonzero.
                param.Add("@intPageNo", Math.Ceiling((first + 1) / (decimal)count));
                param.Add("@intPageSize", count);
                param.Add("@OperatorID", SessionManager.EID);
                param.Add("@Include", this.queryParams.Include);
                param.Add("@PID", this.queryParams.PID);
                param.Add("@WID", this.queryParams.WID);
                param.Add("@ItemID", this.queryParams.ItemID);
                param.Add("@MUID", this.queryParams.MUID);
                param.Add("@ProduceDate", this.queryParams.ProduceDate);
                param.Add("@ValidDate", this.queryParams.ValidDate);
                param.Add("@GoodsNumber", this.queryParams.GoodsNumber);
                param.Add("@ShowZero", this.queryParams.ShowZero);
                param.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                // These decimal outputs, declared with the extra sizing arguments shown, return
                // the overall quantity totals and are read after the call together with the row
                // count.
                param.Add("@Qty", 0, DbType.Decimal, ParameterDirection.Output, 20, 20, 8);
                param.Add("@FloatQty", 0, DbType.Decimal, ParameterDirection.Output, 20, 20, 8);
                DataTable dt = dbContext.QueryDataTable("Web_SearchOneW_Bill", param, null, null, CommandType.StoredProcedure);
                this.SetItemCount(param.Get<int>("@intRowCount"));
                // Cleared before refilling so that sumData holds only the totals from this latest
                // call.
                sumData.Clear();
                sumData.Add("qty", param.Get<Decimal>("@Qty"));
                sumData.Add("floatqty", param.Get<Decimal>("@FloatQty"));
                return dt;
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // qty and floatqty are registered before the base method adds its own items.
            items.Add("qty");
            items.Add("floatqty");
            base.AddSummaryItems(items, sumData);
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The count is read from the base's rowCount object under intRowCount, defaulting to
            // 0, rather than from the value Query passed to SetItemCount.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        public override void SetQueryParams(WTypeSelecotrPageParam queryParams)
        {
            // Only these four fields are copied; a null ParId or Filter becomes an empty string,
            // and Filter is also trimmed.
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull().Trim();
            this.queryParams.IsSkipExactQuery = queryParams.IsSkipExactQuery;
            this.queryParams.ShowZero = queryParams.ShowZero;
        }
    }
}
