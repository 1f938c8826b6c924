/*
 * Pages through the detail rows of one procedure flow by calling the Web_SearchProcedureFlowDetail
 * stored procedure for the current operator, then records the total row count it returns.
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
    public class ProcedureFlowDetailSelectorDataProvider : SelectorSpDataProviderBase<ProcedureFlowDetailSelecotrPageParam>
    {
        public ProcedureFlowDetailSelectorDataProvider(ProcedureFlowDetailSelecotrPageParam queryParams)
            : base(queryParams)
        { }

        protected override System.Data.DataTable Query(int first, int count)
        {
            using (IDbContext dbContext = this.DbContextFactory.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@OperatorID", SessionManager.EID);
                // Turns the zero-based first row into a one-based page number. First 0 with count
                // 10 gives 1; first 20 with count 10 gives ceiling(2.1) = 3. A count of 0 throws
                // on the decimal division.
                param.Add("@intPageNo", Math.Ceiling((first + 1) / (decimal)count));
                param.Add("@intPageSize", count);
                param.Add("@ProcedureFlowID", this.queryParams.ProcedureFlowID);
                param.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                DataTable dt = dbContext.QueryDataTable("Web_SearchProcedureFlowDetail", param, null, null, CommandType.StoredProcedure);

                this.SetItemCount(param.Get<int>("@intRowCount"));
                return dt;
            }
        }
    }
}
