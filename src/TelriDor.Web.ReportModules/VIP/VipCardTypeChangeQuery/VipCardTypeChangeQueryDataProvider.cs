/*
 * Paged data source for VIP card type changes, backed by the Web_QueryVipCardTypeChange stored
 * procedure. It returns a single table, takes the total row count from an output parameter and
 * produces no summary totals.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core;
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace TelriDor.Web.ReportModules.VIP.VipCardTypeChangeQuery
{
    [Serializable]
    public class VipCardTypeChangeQueryDataProvider : SpDataProviderBase<VipCardTypeChangeQueryPageParams>
    {
        public VipCardTypeChangeQueryDataProvider(VipCardTypeChangeQueryPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
           
           
        }

     

        public override void SetQueryParams(VipCardTypeChangeQueryPageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            // Picks the page. In reporting mode it asks for page 1 of size 99999999, so a single
            // page holds every row. Otherwise, when count is positive, first 0 and count 50 gives
            // page 1 of 50. In all other cases both values are sent as 0.
            decimal pageNo = 0;
            decimal pageSize = 0;

            if (IsReporting)
            {
                pageNo = 1;
                pageSize = 99999999;
            }
            else if (count>0)
            {
                pageNo = Math.Ceiling((first + 1M) / count);
                pageSize = count;
            }

            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", queryParams.OperatorID);
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@VipCardID", queryParams.VipCardID.AsEmptyIfNull());
            parameters.Add("@BID", queryParams.BID.AsEmptyIfNull());
            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());                
            parameters.Add("@OperatStyle", queryParams.OperatStyle.AsEmptyIfNull());                
            parameters.Add("@PageNo",pageNo );
            parameters.Add("@PageSize", pageSize);
            // Filled by the procedure and read after the call to give the total number of matching
            // rows.
            parameters.Add("@RowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);

            DataTable table;
            using (var dc = DbContextFactory.Create())
            {
                table = dc.QueryDataTable("Web_QueryVipCardTypeChange", parameters);
            }
            
            SetItemCount(parameters.Get<int>("@RowCount"));
            return table;
        }
    }
}
