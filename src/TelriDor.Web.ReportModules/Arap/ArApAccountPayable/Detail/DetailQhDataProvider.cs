/*
 * Loads the rows for ArApCx_DetailQh by calling the Web_QueryArApWldz_Gsqh_GYS_YH_TY procedure
 * with the page's filters and a few fixed values, and returns the table unchanged. SetQueryParams
 * swaps in the caller's parameter object as a whole, so every field, defaults included, comes from
 * the new request.
 */
using System;
using System.Linq;
using System.Data;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable.Detail
{
    [Serializable]
    public class DetailQhDataProvider : MemoryDataProviderBase<DetailQhPageParam>
    {
        public DetailQhDataProvider(DetailQhPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, true) { }

        protected override DataTable Query()
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@StartDate", this.queryParams.StartDate);
            param.Add("@ENDDate", this.queryParams.EndDate);

            param.Add("@nTYpe", this.queryParams.nType);
            param.Add("@bid", this.queryParams.BId.AsEmptyIfNull());
            param.Add("@sid", this.queryParams.Sid.AsEmptyIfNull());
            param.Add("@showRedWord", this.queryParams.ShowRedWord);
            param.Add("@IncludePre", this.queryParams.Includepre);
            // Did is passed as is; DetailQhPageParam gives it an empty string by default.
            param.Add("@dtypeid", this.queryParams.Did);
            param.Add("@orderby", this.queryParams.OrderBy);
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@showRedWord", this.queryParams.ShowRedWord ?? 1);
            // Currency, visibility and the expense flag are fixed here rather than taken from the
            // parameters.
            param.Add("@CID", 1);
            param.Add("@DtypeIsVisible", 0);
            param.Add("@expensetoar", 0);
            DataTable dataTable = new DataTable();
            using (IDbContext dbContext = this.DbContextFactory.Create())
            {
                dataTable = dbContext.QueryDataTable("Web_QueryArApWldz_Gsqh_GYS_YH_TY", param, commandType: CommandType.StoredProcedure);
            }
            return dataTable;
        }

        public override void SetQueryParams(DetailQhPageParam argument)
        {
            // Unlike the payables provider, which copies fields one by one, this keeps a reference
            // to the argument itself.
            this.queryParams = argument;
        }
    }
}
