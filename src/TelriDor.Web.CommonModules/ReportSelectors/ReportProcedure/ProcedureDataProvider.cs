/*
 * Serves procedure rows to a selector pager. QueryExactly asks GP_ExactMatchInfoQuery, with the
 * Procedure match type, for a match on the trimmed filter, and returns the result only when
 * exactly one row comes back. Query pages through Web_SearchWork with the parent, filter, initial
 * IDs and stop state, and stores the reported row count. SetQueryParams copies ParId, Filter,
 * IfStop and IniIds into the shared queryParams that both queries read.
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

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportProcedure
{
    [Serializable]
    public class ProcedureDataProvider : Core.DataProviderQuery.SelectorSpDataProviderBase<ProcedurePageParam>
    {
        public ProcedureDataProvider(ProcedurePageParam queryParams)
            : base(queryParams)
        {

        }
        protected override DataTable QueryExactly()
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@Flag", (int)ExactMatchQueryType.Procedure);
                p.Add("@filter", queryParams.Filter.AsEmptyIfNull().Trim());
                // IniIds is sent only when IsShowAll is false. With the default of true, the
                // parameter is left out entirely.
                if (!queryParams.IsShowAll)
                {
                    p.Add("@iniids", queryParams.IniIds.AsEmptyIfNull());
                }
                p.Add("@OperatorId", SessionManager.EID);
                using (var db = DbContextFactory.Create())
                {
                    var result = db.QueryDataTable("GP_ExactMatchInfoQuery", p,
                        null, null, CommandType.StoredProcedure);
                    if (result.Rows.Count == 1)
                    {
                        return result;
                    }
                }
            }
            return null;

        }
        protected override DataTable Query(int first, int count)
        {
            using (var db = DbContextFactory.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ParId", queryParams.ParId.AsEmptyIfNull());
                parameters.Add("@Filter", queryParams.Filter.AsEmptyIfNull().Trim());
                // Unlike QueryExactly, this method sends IniIds whatever the value of IsShowAll.
                parameters.Add("@iniids", queryParams.IniIds.AsEmptyIfNull());
                parameters.Add("@flag", 3);
                // One-based page number from the zero-based offset: first = 0 with count = 15
                // gives ceiling(1 / 15) = 1, and first = 15 gives 2.
                parameters.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
                parameters.Add("@intPageSize", count);
                parameters.Add("@IsStop", queryParams.IfStop);

                // Read back after the procedure call and passed to SetItemCount as the pager's
                // total.
                parameters.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);


                var results = db.QueryDataTable("Web_SearchWork", parameters, null, null, CommandType.StoredProcedure);
                SetItemCount(parameters.Get<int>("@intRowCount"));
                return results;
            }

        }
        public override void SetQueryParams(ProcedurePageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            // Filter is trimmed here and again in both query methods, so leading or trailing
            // spaces do not reach either procedure.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull().Trim();
            this.queryParams.IfStop = queryParams.IfStop;
            this.queryParams.IniIds = queryParams.IniIds;
        }
    }
}
