/*
 * Supplies rows for the employee distribution report. Query passes every filter to
 * Web_QueryMoneyEtypeXiangQing, with null strings sent as empty and no default for BillTypes. It
 * returns the table without changes. SetQueryParams refreshes the dates and the employee ID from a
 * new page argument. The summary totals sum_total and nsum_total.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Distribution
{
    [Serializable]
    public class EmpHkDistributionDataProvider : MemoryDataProviderBase<EmpHkDistributionPageParam>
    {
        public EmpHkDistributionDataProvider(EmpHkDistributionPageParam argument) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }
        protected override DataTable Query()
        {
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@OperatorID", queryParams.OperatorID);
            // Unlike the detail and tree providers, there is no "-1" substitution here: the value
            // is sent as received, with null sent as "".
            sqlDbParameters.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull());
            sqlDbParameters.Add("@CID", queryParams.CID);
            sqlDbParameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            sqlDbParameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            sqlDbParameters.Add("@BIDS", queryParams.BIDS.AsEmptyIfNull());
            sqlDbParameters.Add("@SIDS", queryParams.SIDS.AsEmptyIfNull());
            sqlDbParameters.Add("@EId", queryParams.EID);
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.QueryDataTable("Web_QueryMoneyEtypeXiangQing", sqlDbParameters, null, null, CommandType.StoredProcedure);
            }
        }
        /// <summary>
        /// EID is copied along with the dates, so a later request for a different employee changes
        /// the query. BillTypes, CID, BIDS and SIDS are not touched.
        /// </summary>
        public override void SetQueryParams(EmpHkDistributionPageParam argument)
        {
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            queryParams.EID = argument.EID;
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("sum_total");
            items.Add("nsum_total");
        }
    }
}
