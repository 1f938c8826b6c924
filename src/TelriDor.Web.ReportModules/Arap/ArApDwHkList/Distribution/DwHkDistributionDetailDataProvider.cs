/*
 * Supplies the distribution detail rows by calling the stored procedure Web_MoneyBtypeXiangDetail
 * with the filters in queryParams. It also declares totals for sum_total and nsum_total. Unlike
 * the other providers here, it filters by a single EID instead of an EIDS string.
 */
using System;
using System.Data;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Distribution
{
    [Serializable]
    public class DwHkDistributionDetailDataProvider : MemoryDataProviderBase<DwHkDistributionDetailPageParam>
    {
        public DwHkDistributionDetailDataProvider(DwHkDistributionDetailPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
		{

		}

		/// <summary>
		/// Builds the parameter set for the stored procedure. Integer IDs are passed as they are
		/// and string filters through AsEmptyIfNull. The data context is disposed once the result
		/// table returns.
		/// </summary>
		protected override DataTable Query()
		{

			var sqlParams = new SqlDbParameters();
            sqlParams.Add("@OperatorID", queryParams.OperatorID);
            sqlParams.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull());
            sqlParams.Add("@CID", queryParams.CID);
            sqlParams.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            sqlParams.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            sqlParams.Add("@BID", queryParams.BID);
          
            sqlParams.Add("@SIDS", queryParams.SIDS.AsEmptyIfNull());
            // EID is a single integer taken from the page parameters, not a string list.
            sqlParams.Add("@EId", queryParams.EID);

            using (var dataContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dataContext.QueryDataTable("Web_MoneyBtypeXiangDetail", sqlParams, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Only StartDate and EndDate are refreshed from the argument; BID, EID, CID and the rest
        /// stay as queryParams already holds them.
        /// </summary>
        public override void SetQueryParams(DwHkDistributionDetailPageParam argument)
        {
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
        }

        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            items.Add("sum_total");
            items.Add("nsum_total");
        }
    }
}
