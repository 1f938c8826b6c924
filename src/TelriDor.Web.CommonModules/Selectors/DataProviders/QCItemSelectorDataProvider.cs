/*
 * Supplies rows for an item selector backed by stored procedures. QueryExactly first tries a
 * single exact match on the filter. Query loads one page through Web_SearchPQItem_Bill and passes
 * the procedure's total row count to SetItemCount. DoSum reports the count kept in rowCount
 * together with sumData, which Query clears on every page. SetQueryParams changes only the parent
 * id, the filter and the skip flag, so the other parameters stay as they were at construction.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using System;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class QCItemSelectorDataProvider : SelectorSpDataProviderBase<QCItemSelecotrPageParam>
    {
        public QCItemSelectorDataProvider(QCItemSelecotrPageParam queryParams)
            : base(queryParams)
        {
        }

        protected override System.Data.DataTable QueryExactly()
        {
            // When the caller asks to skip the exact lookup, null is returned without touching the
            // database.
            if (base.queryParams.IsSkipExactQuery)
                return null;
            // An empty filter cannot match exactly, so no lookup is made and null is returned.
            if (base.queryParams.Filter.IsNotNullOrEmpty())
            {
                var chvexactQuerysp = "GP_ExactMatchInfoQuery_PQItem";
                var dp = new SqlDbParameters();
                dp.Add("@filter", base.queryParams.Filter.AsEmptyIfNull());//条码
                dp.Add("@Type", base.queryParams.Type);
                dp.Add("@IfStop", 0);
                dp.Add("@OperatorId", SessionManager.EID);

                using (var cn = base.DbContextFactory.Create())
                {
                    var dataTable = cn.QueryDataTable(chvexactQuerysp, dp, null, null, System.Data.CommandType.StoredProcedure, true);
                    // Only a result of exactly one row counts as a match. Zero or several rows
                    // fall through to null.
                    if (dataTable.Rows.Count == 1)
                        return dataTable;
                }
            }
            return null;
        }

        protected override System.Data.DataTable Query(int first, int count)
        {
            using (var cn = base.DbContextFactory.Create())
            {
                var dp = new SqlDbParameters();
                dp.Add("@ParId", base.queryParams.ParId.AsEmptyIfNull());
                dp.Add("@Filter", base.queryParams.Filter.AsEmptyIfNull());
                dp.Add("@Mode", base.queryParams.Mode);
                dp.Add("@BillType", base.queryParams.BillType);
                dp.Add("@Type", base.queryParams.Type);
                dp.Add("@IfStop", 0);
                // first is a zero-based row offset turned into a one-based page number. For
                // example, first=40 and count=20 gives ceil(41/20)=3, the page holding rows 41 to
                // 60, while first=0 gives page 1. A count of 0 makes the decimal division throw.
                dp.Add("@intPageNo", Math.Ceiling(Convert.ToDecimal((first + 1)) / Convert.ToDecimal(count)));
                dp.Add("@intPageSize", count);
                dp.Add("@OperatorID", SessionManager.EID);
                // This output parameter receives the total row count and is read after
                // QueryDataTable returns.
                dp.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                var ret = cn.QueryDataTable("Web_SearchPQItem_Bill", dp, null, null, System.Data.CommandType.StoredProcedure, true);
                this.SetItemCount(dp.Get<int>("@intRowCount"));
                // sumData is emptied on each page load, so DoSum returns no summary values after a
                // Query.
                sumData.Clear();
                return ret;
            }
        }

        /// <summary>
        /// Adds nothing beyond the base summary items.
        /// </summary>
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items, Galbenia.Web.Script.IHashObject sumData)
        {
            base.AddSummaryItems(items, sumData);
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The count is read from rowCount under "intRowCount", with 0 when it is absent, not
            // from the output parameter read in Query.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        public override void SetQueryParams(QCItemSelecotrPageParam queryParams)
        {
            // A null parent id or filter is stored as empty. Mode, BillType and Type keep their
            // constructor values.
            base.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            base.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            base.queryParams.IsSkipExactQuery = queryParams.IsSkipExactQuery;
        }
    }
}
