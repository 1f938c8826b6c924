/*
 * Loads the combined sales detail rows through a stored procedure in a single call. SetQueryParams
 * stores the page parameters and fills in a default bill type list. Query then passes every filter
 * plus fixed paging values, because it receives no offset or count from the caller.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Data;

namespace TelriDor.Web.ReportModules.Sale.CombinedSales
{
    public class CombinedSalesStatisticsDetailDataProvider : MemoryDataProviderBase<CombinedSalesStatisticsDetailPagaParams>
    {
        public CombinedSalesStatisticsDetailDataProvider(CombinedSalesStatisticsDetailPagaParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        public override void SetQueryParams(CombinedSalesStatisticsDetailPagaParams argument)
        {
            queryParams = argument;
            // A null or empty bill type is replaced with the same default list that the detail
            // page sets, so the procedure always receives a bill type filter.
            if (string.IsNullOrEmpty(this.queryParams.BillType))
            {
                this.queryParams.BillType = "11,12,305";
            }
        }
        protected override DataTable Query()
        {
            //参数对象
            var param = new SqlDbParameters();
            param.Add("@OperatorID", queryParams.OperatorID);//工号
            param.Add("@StartDate", queryParams.StartDate);
            param.Add("@EndDate", queryParams.EndDate);
            param.Add("@SID", queryParams.SID.AsEmptyIfNull());
            param.Add("@PID", queryParams.PID.AsEmptyIfNull());
            param.Add("@BID", queryParams.BID.AsEmptyIfNull());
            param.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            param.Add("@EID", queryParams.EID.AsEmptyIfNull());
            param.Add("@KID", queryParams.KID.AsEmptyIfNull());
            param.Add("@AID", queryParams.AID.AsEmptyIfNull());
            param.Add("@DID", queryParams.DID.AsEmptyIfNull());
            param.Add("@BillType", queryParams.BillType.AsEmptyIfNull());
            param.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            param.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            param.Add("@waybillcode", queryParams.waybillcode.AsEmptyIfNull());
            param.Add("@chrFlag", 2);
            param.Add("@ptypeproperty", 0);
            // Paging is fixed to the first page, with the user's default row count as the page
            // size, so how many rows come back depends on that setting and not on the grid's
            // position.
            param.Add("@intPageNo", 1);
            param.Add("@intPageSize", UserInfoSetting.UserDeRowCount);
            param.Add("@PageNo", 1);
            DataTable dt;
            using (var db = base.DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_CombinationStatTypeDetailQuery", param, commandType: CommandType.StoredProcedure);
            }
            return dt;

        }
    }
}
