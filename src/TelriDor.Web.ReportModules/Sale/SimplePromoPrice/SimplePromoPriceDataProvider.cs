/*
 * Loads promotion-price rows by calling the Web_RemotePrice stored procedure on the session's
 * connection. Filters come from the query parameters stored by SetQueryParams, plus the current
 * session operator id.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Sale.SimplePromoPrice
{
    /// <summary>
    /// 通用远程价格
    /// </summary>
    [Serializable]
    public class SimplePromoPriceDataProvider : MemoryDataProviderBase<SimplePromoPricePagaParams>
    {
        public SimplePromoPriceDataProvider(SimplePromoPricePagaParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        /// <summary>
        /// Query reads the parameters kept here, so this must be called before a query runs.
        /// </summary>
        public override void SetQueryParams(SimplePromoPricePagaParams argument)
        {
            this.queryParams = argument;
        }

        protected override System.Data.DataTable Query()
        {
            var sqlDbParameters = new SqlDbParameters();    //参数

            sqlDbParameters.Add("@chvOperatorID", SessionManager.EID);

            sqlDbParameters.Add("@chvPid", queryParams.PId);
            sqlDbParameters.Add("@chvBid", queryParams.BId);
            sqlDbParameters.Add("@chvKid", queryParams.KId);
            // Start and end dates go through AsDBNull, while the id and filter values are passed
            // unchanged.
            sqlDbParameters.Add("@startdate", queryParams.StartDate.AsDBNull());
            sqlDbParameters.Add("@enddate", queryParams.EndDate.AsDBNull());


            sqlDbParameters.Add("@filterstatus", queryParams.FilterStatus);
            sqlDbParameters.Add("@entrycode", queryParams.EntryCode);
            sqlDbParameters.Add("@unitsid", queryParams.UId);

            // The context is disposed when the block ends, after the returned table has already
            // been filled by the procedure.
            using (var dbContext = base.DbContextFactory.Create())
            {
                var dt = dbContext.ExecuteProcedure("Web_RemotePrice", sqlDbParameters);
                return dt;
            }

        }
    }


   
}
