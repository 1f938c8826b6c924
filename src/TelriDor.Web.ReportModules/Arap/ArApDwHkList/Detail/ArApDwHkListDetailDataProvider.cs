/*
 * Loads the detail rows for the report by calling the stored procedure Web_QueryMoneyBtypeDetail
 * with the filter values held in queryParams. It also declares which columns get totals and
 * supplies the report name. The controller builds it from its page parameters, and Query reads
 * whatever values queryParams holds when it runs.
 */
using System;
using System.Data;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Detail
{
    [Serializable]
    public class ArApDwHkListDetailDataProvider : ReportMemoryDataSource<ArApDwHkListDetailPageParam>
    {
        /// <summary>
        /// Passes the session connection-string source and the page argument to
        /// ReportMemoryDataSource; the body adds nothing.
        /// </summary>
        public ArApDwHkListDetailDataProvider(ArApDwHkListDetailPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
		{

		}

		/// <summary>
		/// Builds one parameter per filter. Integer IDs go in as they are, and string filters go
		/// through AsEmptyIfNull, so a null string is never passed as-is. The parameter names must
		/// match those the stored procedure declares.
		/// </summary>
		protected override DataTable Query()
		{
			var sqlParams = new SqlDbParameters();
            sqlParams.Add("@OperatorID", queryParams.OperatorID);
            sqlParams.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull());
            sqlParams.Add("@CID", queryParams.CID);
            sqlParams.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            sqlParams.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            sqlParams.Add("@CStartDate", queryParams.CStartDate.AsEmptyIfNull());
            sqlParams.Add("@CEndDate", queryParams.CEndDate.AsEmptyIfNull());
            sqlParams.Add("@EIDS", queryParams.EIDS.AsEmptyIfNull());
            sqlParams.Add("@SIDS", queryParams.SIDS.AsEmptyIfNull());
            sqlParams.Add("@BID", queryParams.BID);
            // The data context is resolved and created per query and disposed after the DataTable
            // comes back, so no connection outlives the call.
            using (var dataContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dataContext.QueryDataTable("Web_QueryMoneyBtypeDetail", sqlParams, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Only the two dates are copied from the argument; every other field of queryParams keeps
        /// the value it already holds.
        /// </summary>
        public override void SetQueryParams(ArApDwHkListDetailPageParam argument)
        {
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
        }

        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            items.Add("sum_total");

            // nsum_total is added unless foreign currency is on and no currency is chosen. For
            // example, with IsForeignCurrency true and CID 0, only sum_total is added here; with
            // CID 3, both are added.
            if (queryParams.CID != 0 || !TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency)
            {
                items.Add("nsum_total");
            }
            AddSummaryItems(items, true, false, Config.UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            return "结算单位回款明细";
        }
    }
}
