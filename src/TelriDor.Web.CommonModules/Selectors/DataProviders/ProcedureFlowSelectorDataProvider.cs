/*
 * Pages through procedure flows matching a text filter, mode, bill type, SID, PID and flow ID via
 * the Web_SearchProcedureFlow stored procedure, and sets the item count from its output parameter.
 * Later parameter updates change only the filter.
 */
using System.Data;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using System;
using TelriDor.Repository;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [System.Serializable]
    public class ProcedureFlowSelectorDataProvider : SelectorSpDataProviderBase<ProcedureFlowSelecotrPageParam>
    {
        public ProcedureFlowSelectorDataProvider(ProcedureFlowSelecotrPageParam queryParams)
            : base(queryParams)
        { }

        protected override System.Data.DataTable Query(int first, int count)
        {
            using (IDbContext dbContext = this.DbContextFactory.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@OperatorID", SessionManager.EID);
                // A null filter is sent as an empty string.
                param.Add("@Filter", this.queryParams.Filter.AsEmptyIfNull());
                param.Add("@Mode", this.queryParams.Mode);
                param.Add("@BillType", this.queryParams.BillType);
                param.Add("@SID", this.queryParams.SID);
                // Same one-based page conversion: first 30 with count 15 gives ceiling(31/15) = 3.
                param.Add("@intPageNo", Math.Ceiling((first + 1) / (decimal)count));
                param.Add("@intPageSize", count);
                param.Add("@PID", this.queryParams.PID);
                param.Add("@ProcedureFlowID", this.queryParams.ProcedureFlowID);
                param.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                DataTable dt = dbContext.QueryDataTable("Web_SearchProcedureFlow", param, null, null, CommandType.StoredProcedure);

                this.SetItemCount(param.Get<int>("@intRowCount"));
                return dt;
            }
        }

        public override void SetQueryParams(ProcedureFlowSelecotrPageParam queryParams)
        {

            // Only Filter is copied from the new parameters; mode, bill type, SID, PID and flow ID
            // keep the values given at construction.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }
}
