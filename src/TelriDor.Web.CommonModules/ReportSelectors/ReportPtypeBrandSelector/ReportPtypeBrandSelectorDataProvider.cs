/*
 * Provides brand rows to the selector pager through two stored procedures. QueryExactly sends the
 * PtypeBrand match type, the filter and the operator EID to GP_ExactMatchInfoQuery, and keeps the
 * result only when it is a single row. Query pages through Web_SearchPtypeBrand under ParId, with
 * the filter and stop state, and records the total row count. SetQueryParams refreshes ParId and
 * Filter on the shared queryParams.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService;
using JalviTec.ORM;
using Galbenia;
using System.Data.SqlClient;
using TelriDor.Web.BillPublicService.BillPager;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeBrandSelector
{
    [Serializable]
    public class ReportPtypeBrandSelectorDataProvider : Core.DataProviderQuery.SelectorSpDataProviderBase<ReportPtypeBrandPageParam>
    {
        public ReportPtypeBrandSelectorDataProvider(ReportPtypeBrandPageParam queryParams)
            : base(queryParams)
        {

        }
        protected override DataTable QueryExactly()
        {
            // An empty filter skips the database and returns null.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@Flag", (int)ExactMatchQueryType.PtypeBrand);
                p.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                p.Add("@OperatorId", SessionManager.EID);
                DataTable result = null;
                using (var db = base.DbContextFactory.Create())
                {
                    result = db.QueryDataTable("GP_ExactMatchInfoQuery", p,
                        null, null, CommandType.StoredProcedure);
                }
                // Checked after the context is disposed. Only a one-row result is returned;
                // anything else falls through to null.
                if (result.Rows.Count == 1)
                {
                    return result;
                }
            }
            return null;

        }
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intPageSize", count);
            // Zero-based offset to one-based page number: first = 40 with count = 20 gives
            // ceiling(41 / 20) = 3.
            parameters.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
            parameters.Add("@ParId", queryParams.ParId.AsEmptyIfNull());
            parameters.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
            parameters.Add("@IfStop", queryParams.IfStop);
            parameters.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);

            DataTable results = null;
            using (var db = DbContextFactory.Create())
            {
                results = db.QueryDataTable("Web_SearchPtypeBrand", parameters, null, null, CommandType.StoredProcedure);
                SetItemCount(parameters.Get<int>("@intRowCount"));
            }

            return results;
        }


        public override void SetQueryParams(ReportPtypeBrandPageParam queryParams)
        {
            // IfStop is not copied, so Query keeps sending the IfStop value the provider was built
            // with.
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }

    }
}
