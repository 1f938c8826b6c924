/*
 * Supplies the distribution report rows by calling the stored procedure
 * Web_QueryMoneyBtypeXiangQing with the filters in queryParams. It also names the two columns that
 * get totals. The controller creates it from DwHkDistributionPageParam, and SetQueryParams decides
 * which argument fields reach queryParams.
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
    public class DwHkDistributionDataProvider : MemoryDataProviderBase<DwHkDistributionPageParam>
    {
        public DwHkDistributionDataProvider(DwHkDistributionPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
		{

		}

		/// <summary>
		/// Adds one parameter per filter, with strings passed through AsEmptyIfNull. The context is
		/// created for this call only and disposed when the table returns.
		/// </summary>
		protected override DataTable Query()
		{

			var sqlParams = new SqlDbParameters();
            sqlParams.Add("@OperatorID", queryParams.OperatorID);
            sqlParams.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull());
            sqlParams.Add("@CID", queryParams.CID);
            sqlParams.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            sqlParams.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());

            sqlParams.Add("@EIDS", queryParams.EIDS.AsEmptyIfNull());
            sqlParams.Add("@SIDS", queryParams.SIDS.AsEmptyIfNull());
            sqlParams.Add("@BId", queryParams.BID);

            using (var dataContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dataContext.QueryDataTable("Web_QueryMoneyBtypeXiangQing", sqlParams, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Copies the two dates and BID from the argument into queryParams. The other fields, such
        /// as CID, EIDS and SIDS, keep their current values.
        /// </summary>
        public override void SetQueryParams(DwHkDistributionPageParam argument)
        {
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            queryParams.BID = argument.BID;
        }

        /// <summary>
        /// Totals are always requested for both sum_total and nsum_total, whatever the currency
        /// setting.
        /// </summary>
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            items.Add("sum_total");
            items.Add("nsum_total");
        }
    }
}
