/*
 * Supplies rows for the distribution detail page. Query sends a single integer BID, not a BIDS
 * string, along with the other filters to Web_MoneyEtypeXiangDetail. It returns the resulting
 * table directly. SetQueryParams refreshes only the dates, and the summary totals only sum_total.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Web;
namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Distribution
{
    [Serializable]
    public class EmpHkDistributionDetailDataProvider : MemoryDataProviderBase<EmpHkDistributionDetailPageParam>
    {
        public EmpHkDistributionDetailDataProvider(EmpHkDistributionDetailPageParam argument) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }
        protected override DataTable Query()
        {
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@OperatorID", queryParams.OperatorID);
            // BillTypes is sent as received, with null turned into "" and no "-1" default applied.
            sqlDbParameters.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull());
            sqlDbParameters.Add("@CID", queryParams.CID);
            sqlDbParameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            sqlDbParameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            sqlDbParameters.Add("@BID", queryParams.BID);
            sqlDbParameters.Add("@SIDS", queryParams.SIDS.AsEmptyIfNull());
            sqlDbParameters.Add("@EId", queryParams.EID);
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.QueryDataTable("Web_MoneyEtypeXiangDetail", sqlDbParameters, null, null, CommandType.StoredProcedure);
            }
        }
        /// <summary>
        /// EID, BID and the other filters are not copied here, so only the date range follows a new
        /// page argument.
        /// </summary>
        public override void SetQueryParams(EmpHkDistributionDetailPageParam argument)
        {
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();         
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("sum_total");
        }
    }
}
